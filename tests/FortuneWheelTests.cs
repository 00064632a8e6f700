/*
 * Tests drive the fortune wheel scene frame by frame. Each test sets up the backend stub and saved
 * credits, builds the wheel, and runs simulated time. It then checks the texts, the button states,
 * the saved prefs and the sounds. The wheel reads its starting state when built, so backend values
 * must be set before Open is called.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Program;

public class FortuneWheelTests : SceneTest
{
    /// <summary>
    /// Saves the credits before building the wheel so its start logic reads them, then runs one
    /// frame so that start logic executes.
    /// </summary>
    private CFortuneWheel Open(int _Credits)
    {
        UserManager.Instance.SaveUserStates(_Credits);
        CFortuneWheel _Wheel = BuildWheel().Item1;
        Run(FrameTime);
        return _Wheel;
    }

    /// <summary>
    /// Sends the spin-time event with an empty callback, so the wheel opens as if a spin was
    /// already taken.
    /// </summary>
    private static void RecordSpin()
    {
        new LogEventRequest().SetEventKey("USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME").Send(_Response => { });
    }

    [Fact]
    public void OpenShowsSavedCreditsRewardDayAndCountdown()
    {
        GSBackend.UserDayCount = 2;
        RecordSpin();
        CFortuneWheel _Wheel = Open(700);

        Assert.Equal("700", _Wheel.CreditsText.text);
        // With UserDayCount 2, only the second reward-day marker (index 1) is active.
        Assert.Equal(new[] { false, true, false, false, false }, _Wheel.RewardDays.Select(_Day => _Day.activeSelf));
        Assert.False(_Wheel.SpinButton.gameObject.activeSelf);
        Assert.True(_Wheel.TimeImage.activeSelf);
        // A spin was just recorded, so the countdown starts just under a full day and the spin
        // button stays hidden.
        Assert.Equal("23:59:59", _Wheel.TimeText.text);
    }

    [Fact]
    public void SpinLandsOnDrawnRewardAndSavesCreditsTimesRewardDay()
    {
        GSBackend.UserDayCount = 2;
        // The third tuple item is the sector the wheel is expected to stop on.
        GSBackend.Rewards = new List<(int, int, int)> { (200, 100, 5) };
        CFortuneWheel _Wheel = Open(1000);

        Click(_Wheel.SpinButton, _Wheel.OnSpinButtonClick);
        // Steps frames, capped at 1000, until the credits text first changes; the first visible
        // value is expected to be 1040, not the final total.
        for (int _i = 0; _i < 1000 && _Wheel.CreditsText.text == "1000"; _i++)
        {
            Run(FrameTime);
        }
        Assert.Equal("1040", _Wheel.CreditsText.text);
        Run(2);

        Assert.Equal(5, Sector(_Wheel));
        // Traced: 1000 saved plus 200 times reward day 2 gives 1400.
        Assert.Equal("1400", _Wheel.CreditsText.text);
        Assert.Equal(1400, ObscuredPrefs.GetInt("Credits"));
        Assert.False(_Wheel.SpinButton.gameObject.activeSelf);
        Assert.True(_Wheel.TimeImage.activeSelf);
    }

    [Fact]
    public void StopCutsTheTurnsAndKeepsTheSector()
    {
        GSBackend.Rewards = new List<(int, int, int)> { (200, 100, 11) };
        CFortuneWheel _Wheel = Open(0);

        Click(_Wheel.SpinButton, _Wheel.OnSpinButtonClick);
        Run(0.5f);
        // Stopping half a second into the spin must still end on the drawn sector 11 and save the
        // reward.
        Click(_Wheel.StopButton, _Wheel.OnStopButtonClick);
        Run(6);

        Assert.Equal(11, Sector(_Wheel));
        Assert.Equal(200, ObscuredPrefs.GetInt("Credits"));
    }

    [Fact]
    public void CountdownBringsTheSpinButtonBack()
    {
        GSBackend.FortuneSpinPeriod = 3000;
        RecordSpin();
        CFortuneWheel _Wheel = Open(0);

        Run(1.5f);
        // After 1.5 s of the 3000 period the display shows one second left, and the background
        // text mirrors it.
        Assert.Equal("00:00:01", _Wheel.TimeText.text);
        Assert.Equal("00:00:01", _Wheel.TimeTextBg.text);
        Assert.False(_Wheel.SpinButton.gameObject.activeSelf);
        Run(2);
        Assert.Equal("00:00:00", _Wheel.TimeText.text);
        // Once the countdown reaches zero, the spin button returns and the timer image hides.
        Assert.True(_Wheel.SpinButton.gameObject.activeSelf);
        Assert.False(_Wheel.TimeImage.activeSelf);
    }

    [Fact]
    public void ExitLoadsFreeCreditsAfterTimeout()
    {
        CFortuneWheel _Wheel = Open(0);

        _Wheel.OnExitButtonClick();
        Run(0.5f);
        // The scene has not loaded yet at 0.5 s; by 1 s it has.
        Assert.Null(SceneManager.LoadedScene);
        Run(0.5f);

        Assert.Equal("FreeCredits", SceneManager.LoadedScene);
        Assert.Contains(_Wheel.BackClose, _Wheel.GetComponent<AudioSource>().Played);
    }

    [Fact]
    public void ArrowPlaysOnEachCollision()
    {
        CFortuneWheelArrow _Arrow = BuildWheel().Item2;
        Run(FrameTime);

        _Arrow.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
        _Arrow.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());

        // Each collision adds one Spining entry, so two collisions give two.
        Assert.Equal(new[] { _Arrow.Spining, _Arrow.Spining }, _Arrow.GetComponent<AudioSource>().Played);
    }

    [Fact]
    public void DotsCycle()
    {
        CDotsAnim _Dots = BuildDots();

        // Select is lazy, so each Run happens only while Assert.Equal enumerates, one delay per
        // dot text.
        var _Texts = Enumerable.Range(0, 3).Select(_i => { Run(_Dots.IncDotsDelay); return _Dots.DotsText.text; });

        Assert.Equal(new[] { "..", "...", "." }, _Texts);
    }

    [Fact]
    public void BackendUnavailableStillSpinsOntoSectorEightForHundred()
    {
        // With the backend off, the spin still lands on sector 8 and adds 100 credits, so 50
        // becomes 150.
        GSBackend.Available = false;
        CFortuneWheel _Wheel = Open(50);

        Click(_Wheel.SpinButton, _Wheel.OnSpinButtonClick);
        Run(20);

        Assert.Equal(8, Sector(_Wheel));
        Assert.Equal("150", _Wheel.CreditsText.text);
        Assert.Equal(150, ObscuredPrefs.GetInt("Credits"));
    }
}
