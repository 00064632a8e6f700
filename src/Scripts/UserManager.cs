/*
 * Stores the player's credit total in ObscuredPrefs under the key Credits.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class UserManager
{
    public static readonly UserManager Instance = new UserManager();

    public void SaveUserStates(int _Credits)
    {
        ObscuredPrefs.SetInt("Credits", _Credits);
    }
}
