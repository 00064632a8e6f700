/*
 * Checks the slot machine's bonus flow frame by frame with Program's builders, reading panel
 * position and sprite, visible texts, spin and win texts, Animator states, sounds, music and saved
 * credits at set times. StartBonus runs Start, wins a bonus and runs 9 s, by which the first test
 * shows the opening panel back at y 4.5, so the other tests begin inside a running bonus.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static Program;

public class BonusGameTests : SceneTest
{
    private static CSlotMachine StartBonus(bool _IsTournamentActive)
    {
        CSlotMachine _Slot = BuildSlotMachine(_IsTournamentActive);
        Run(FrameTime);
        _Slot.OnBonusWon();
        Run(9);
        return _Slot;
    }

    private static string State(GameObject _Group)
    {
        return _Group.GetComponent<Animator>().State;
    }

    /// <summary>
    /// At 1.5 s the select panel sits at y 0 with the free-games texts, 15 spins and every fade
    /// started, but the music waits; by 9 s the panel is at 4.5 and the music plays.
    /// </summary>
    [Fact]
    public void BonusWonShowsPanelRunsAnimationThenPlaysMusic()
    {
        CSlotMachine _Slot = BuildSlotMachine(false);
        CBonusGame _Bonus = _Slot.BonusGame;
        Run(FrameTime);

        _Slot.OnBonusWon();
        Run(1.5f);
        Assert.Equal(0, _Bonus.Panel.transform.position.y);
        Assert.Equal(_Bonus.PanelSelect, _Bonus.Panel.GetComponent<SpriteRenderer>().sprite);
        Assert.True(_Bonus.FreeGamesText.activeSelf && _Bonus.FreeGamesMultipleText.activeSelf);
        Assert.False(_Bonus.MoreFreeGamesText.activeSelf || _Bonus.FeatureWinText.activeSelf);
        Assert.Equal("15", _Bonus.SpinCountText.text);
        Assert.Equal("BaseUIAnimFadeOut", State(_Bonus.BaseUIGroup));
        Assert.Equal("BackgroungFadeIn", State(_Bonus.BonusBackgroundGroup));
        Assert.Equal("BonusUIAnimFadeIn", State(_Bonus.BonusUIGroup));
        Assert.Equal("RunAnim", State(_Bonus.AnimObjectBonus));
        Assert.Contains(_Bonus.RunBonusSound, _Bonus.GetComponent<AudioSource>().Played);
        Assert.False(_Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().isPlaying);

        Run(7.5f);
        Assert.Equal(4.5f, _Bonus.Panel.transform.position.y);
        Assert.True(_Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>
    /// A win while spins remain shows the end sprite with the more-free-games text and 15 + 15 = 30
    /// spins, and the panel is gone 5.5 s later.
    /// </summary>
    [Fact]
    public void MoreFreeGamesHoldsPanelThenHidesIt()
    {
        CSlotMachine _Slot = StartBonus(false);
        CBonusGame _Bonus = _Slot.BonusGame;

        _Slot.OnBonusWon();
        Run(3);
        Assert.Equal(0, _Bonus.Panel.transform.position.y);
        Assert.Equal(_Bonus.PanelEnd, _Bonus.Panel.GetComponent<SpriteRenderer>().sprite);
        Assert.True(_Bonus.MoreFreeGamesText.activeSelf);
        Assert.False(_Bonus.FreeGamesText.activeSelf);
        Assert.Equal("30", _Bonus.SpinCountText.text);
        Run(2.5f);
        Assert.Equal(4.5f, _Bonus.Panel.transform.position.y);
    }

    /// <summary>
    /// The music stops with the last spin; at 5 s the feature win shows 30 and the tournament UI
    /// has faded in only when active, yet credits are still 100. By 9 s OnHidedBonusPanel has made
    /// them 100 + 30 = 130 and reset the win sum.
    /// </summary>
    [Theory]
    [InlineData(true, "TournamentUIAnimFadeIn")]
    [InlineData(false, null)]
    public void FinishShowsFeatureWinThenAddsItToCredits(bool _IsTournamentActive, string _TournamentState)
    {
        UserManager.Instance.SaveUserStates(100);
        CSlotMachine _Slot = StartBonus(_IsTournamentActive);
        CBonusGame _Bonus = _Slot.BonusGame;

        _Slot.OnFreeSpinFinished(30);
        while (_Slot.GetBonusSpinCount() > 0)
        {
            _Slot.OnFreeSpinFinished(0);
        }
        Assert.False(_Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().isPlaying);
        Run(5);
        Assert.True(_Bonus.FeatureWinText.activeSelf);
        Assert.Equal("30", _Bonus.FeatureWinValueText.text);
        Assert.Equal("BaseUIAnimFadeIn", State(_Bonus.BaseUIGroup));
        Assert.Equal(_TournamentState, State(_Slot.m_TournamentGame.TournamentUIGroup));
        Assert.Equal(100, ObscuredPrefs.GetInt("Credits"));

        Run(4);
        Assert.Equal(4.5f, _Bonus.Panel.transform.position.y);
        Assert.False(_Bonus.BonusUIGroup.activeSelf);
        Assert.Equal(130, ObscuredPrefs.GetInt("Credits"));
        Assert.Equal(0, _Slot.GetWinSum());
    }

    /// <summary>
    /// One spin of 55 leaves 14 spins and 55 stored; after Clear the new machine's Start reloads
    /// them and resumes with the bonus UI shown, the base UI invisible and the music on.
    /// </summary>
    [Fact]
    public void StartResumesSavedFreeSpins()
    {
        Assert.False(BuildSlotMachine(false).BonusGame.BonusUIGroup.activeSelf);
        CSlotMachine _Slot = StartBonus(false);
        _Slot.OnFreeSpinFinished(55);
        PlayerLoop.Clear();

        CBonusGame _Bonus = BuildSlotMachine(false).BonusGame;
        Run(FrameTime);

        Assert.True(_Bonus.BonusBackgroundGroup.activeSelf && _Bonus.BonusUIGroup.activeSelf);
        Assert.Equal("BaseUIAnimInvisible", State(_Bonus.BaseUIGroup));
        Assert.Equal("14", _Bonus.SpinCountText.text);
        Assert.Equal("55", _Bonus.WinText.text);
        Assert.True(_Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void FreeSpinsSetSpinCountAndWinTexts()
    {
        CSlotMachine _Slot = StartBonus(false);

        _Slot.OnFreeSpinFinished(10);
        _Slot.OnFreeSpinFinished(5);

        // 15 spins less two gives 13, and 10 + 5 gives a win of 15.
        Assert.Equal("13", _Slot.BonusGame.SpinCountText.text);
        Assert.Equal("15", _Slot.BonusGame.WinText.text);
    }
}
