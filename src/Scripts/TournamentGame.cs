/*
 * Shows or hides the tournament UI at once, or, when fading, activates it and plays the fade-in or
 * fade-out animation.
 */
using UnityEngine;

public class CTournamentGame : MonoBehaviour
{
    public GameObject TournamentUIGroup;

    public void SetUIVisible(bool _IsVisible, bool _IsFade)
    {
        if (_IsFade == false)
        {
            TournamentUIGroup.SetActive(_IsVisible);
            return;
        }

        TournamentUIGroup.SetActive(true);
        TournamentUIGroup.GetComponent<Animator>().PlayInFixedTime(_IsVisible ? "TournamentUIAnimFadeIn" : "TournamentUIAnimFadeOut");
    }
}
