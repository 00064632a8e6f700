/*
 * Keeps the credit balance and the free-spin bonus state and hands the display to CBonusGame.
 * SetBonusState writes spin count and bonus win to ObscuredPrefs on every change, so Start can
 * reload them and resume an unfinished bonus through LoadGame. A bonus win adds the bonus game's
 * SpinCount to any spins left, and each free spin takes one away and adds its win. Reaching zero
 * spins shows the panel in its finish mode, and only when that panel reports being hidden is the
 * win added to credits and the state reset to zero.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CSlotMachine : MonoBehaviour
{
    public const string AntiCheatCryptoKey = "SlotMachineCryptoKey";

    public CBonusGame BonusGame;

    public CTournamentGame m_TournamentGame;

    public bool m_IsTournamentActive;

    private int m_Credits;

    private int m_BonusSpinCount;

    private int m_WinSum;

    void Start()
    {
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        m_Credits = ObscuredPrefs.GetInt("Credits");
        m_BonusSpinCount = ObscuredPrefs.GetInt("BonusSpinCount");
        m_WinSum = ObscuredPrefs.GetInt("BonusWinSum");

        BonusGame.Init(this);
        if (m_BonusSpinCount > 0)
        {
            BonusGame.LoadGame();
        }
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    public int GetWinSum()
    {
        return m_WinSum;
    }

    public void OnBonusWon()
    {
        // Taken before the count grows, so ShowPanel learns whether a bonus was already running.
        bool _IsActive = m_BonusSpinCount > 0;
        SetBonusState(m_BonusSpinCount + BonusGame.SpinCount, m_WinSum);
        BonusGame.ShowPanel(_IsActive, false);
    }

    public void OnFreeSpinFinished(int _WinSum)
    {
        SetBonusState(m_BonusSpinCount - 1, m_WinSum + _WinSum);
        BonusGame.SetSpinCountText(m_BonusSpinCount);
        BonusGame.SetWinText(m_WinSum);

        if (m_BonusSpinCount == 0)
        {
            BonusGame.ShowPanel(true, true);
        }
    }

    public void OnHidedBonusPanel(bool _IsActive, bool _IsFinish)
    {
        if (_IsFinish == false)
        {
            return;
        }

        m_Credits += m_WinSum;
        UserManager.Instance.SaveUserStates(m_Credits);
        SetBonusState(0, 0);
    }

    private void SetBonusState(int _SpinCount, int _WinSum)
    {
        m_BonusSpinCount = _SpinCount;
        m_WinSum = _WinSum;
        ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
        ObscuredPrefs.SetInt("BonusWinSum", m_WinSum);
    }
}
