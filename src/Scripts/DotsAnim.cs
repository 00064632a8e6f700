/*
 * Cycles a text between one and MaxDots dots, adding one dot every IncDotsDelay seconds.
 */
using UnityEngine;
using TMPro;

public class CDotsAnim : MonoBehaviour
{
    public TextMeshProUGUI DotsText;

    public int MaxDots = 3;

    public float IncDotsDelay = 0.5f;

    private int CurrentDots;

    private float IncDotsCurrent;

    void Start()
    {
        IncDotsCurrent = 0;
        CurrentDots = 1;
    }

    void Update()
    {
        IncDotsCurrent += Time.deltaTime;
        if (IncDotsCurrent >= IncDotsDelay)
        {
            IncDotsCurrent = 0;
            // The first write after Start shows two dots; with MaxDots 3 the text then cycles
            // three, one, two.
            CurrentDots++;

            if (CurrentDots > MaxDots)
            {
                CurrentDots = 1;
            }

            string _Text = string.Empty;
            for (int i = 0; i < CurrentDots; i++)
            {
                _Text += ".";
            }

            if (DotsText != null)
            {
                DotsText.text = _Text;
            }
        }
    }
}
