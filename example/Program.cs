// The start: plays Unity's part. It builds each scene's objects in code, with blank placeholders for the
// art and sound, runs frames, delivers clicks, presses and collisions, and prints what a player would see.
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main plays four scenes in one process and calls PlayerLoop.Clear between them, because every
/// MonoBehaviour once added stays registered and would otherwise keep getting Update and coroutine
/// steps; the tests use these builders and helpers through using static Program.
/// </summary>
public static class Program
{
    public const float FrameTime = 0.02f;

    /// <summary>
    /// All fields are filled before any frame runs, since PlayerLoop calls Start only on the next
    /// Run. The arrow is returned beside the wheel because nothing here links the two, and it has
    /// its own AudioSource so Sounds reports its clips apart from the wheel's.
    /// </summary>
    public static (CFortuneWheel, CFortuneWheelArrow) BuildWheel()
    {
        GameObject _Object = new GameObject("FortuneWheel");
        _Object.AddComponent<AudioSource>();
        CFortuneWheel _Wheel = _Object.AddComponent<CFortuneWheel>();
        _Wheel.Wheel = new GameObject("Wheel").transform;
        _Wheel.SpinButton = Add<Button>("SpinButton");
        _Wheel.StopButton = Add<Button>("StopButton");
        _Wheel.TimeImage = new GameObject("TimeImage");
        _Wheel.TimeText = Add<Text>("TimeText");
        _Wheel.TimeTextBg = Add<Text>("TimeTextBg");
        _Wheel.CreditsText = Add<TextMeshProUGUI>("CreditsText");
        _Wheel.RewardDays = Enumerable.Range(1, 5).Select(_Day => new GameObject("RewardDay" + _Day)).ToList();
        _Wheel.BackClose = Clip("BackClose");
        _Wheel.GainedReward = Clip("GainedReward");
        _Wheel.ButtonStartPressed = Clip("ButtonStartPressed");
        _Wheel.ButtonStopPressed = Clip("ButtonStopPressed");

        CFortuneWheelArrow _Arrow = Add<CFortuneWheelArrow>("Arrow", true);
        _Arrow.Spining = Clip("Spining");
        return (_Wheel, _Arrow);
    }

    public static CDotsAnim BuildDots()
    {
        CDotsAnim _Dots = Add<CDotsAnim>("Dots");
        _Dots.DotsText = Add<TextMeshProUGUI>("DotsText");
        return _Dots;
    }

    public static CRiskGame BuildRisk()
    {
        CRiskGame _Game = Add<CRiskGame>("RiskGame");
        _Game.BackSprite = new Sprite { name = "Back" };
        _Game.WinText = Add<TextMeshProUGUI>("WinText");
        // One entry for each of the thirteen ECardType values, each sprite named after its rank so
        // Face prints names such as CT_KING.
        _Game.CardsData = Enum.GetValues<ECardType>().Select(_Type => new CCardData { m_Type = _Type, m_Sprite = new Sprite { name = _Type.ToString() } }).ToList();
        _Game.DealerCard = Card("DealerCard");
        _Game.Cards = Enumerable.Range(1, 4).Select(_i => Card("Card" + _i)).ToList();
        return _Game;
    }

    /// <summary>
    /// Base groups start active and bonus groups inactive; every group carries an AudioSource and
    /// an Animator, whose State string holds the last animation asked of it.
    /// </summary>
    public static CSlotMachine BuildSlotMachine(bool _IsTournamentActive)
    {
        CSlotMachine _Slot = Add<CSlotMachine>("SlotMachine");
        _Slot.m_IsTournamentActive = _IsTournamentActive;
        _Slot.m_TournamentGame = Add<CTournamentGame>("TournamentGame");
        _Slot.m_TournamentGame.TournamentUIGroup = Group("TournamentUIGroup", true);

        CBonusGame _Bonus = _Slot.BonusGame = Add<CBonusGame>("BonusGame", true);
        _Bonus.BaseBackgroundGroup = Group("BaseBackgroundGroup", true);
        _Bonus.BaseUIGroup = Group("BaseUIGroup", true);
        _Bonus.BonusBackgroundGroup = Group("BonusBackgroundGroup", false);
        // Only this group's AudioSource gets a clip; its isPlaying is what Main and the tests
        // report as the bonus music.
        _Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().clip = Clip("BonusMusic");
        _Bonus.BonusUIGroup = Group("BonusUIGroup", false);
        _Bonus.Panel = Group("Panel", false);
        _Bonus.Panel.AddComponent<SpriteRenderer>();
        _Bonus.FreeGamesText = new GameObject("FreeGamesText");
        _Bonus.FreeGamesMultipleText = new GameObject("FreeGamesMultipleText");
        _Bonus.FeatureWinText = new GameObject("FeatureWinText");
        _Bonus.MoreFreeGamesText = new GameObject("MoreFreeGamesText");
        _Bonus.PanelSelect = new Sprite { name = "PanelSelect" };
        _Bonus.PanelEnd = new Sprite { name = "PanelEnd" };
        _Bonus.SpinCountText = Add<TextMeshProUGUI>("SpinCountText");
        _Bonus.WinText = Add<TextMeshProUGUI>("WinText");
        _Bonus.FeatureWinValueText = Add<TextMeshProUGUI>("FeatureWinValueText");
        _Bonus.AnimObjectBonus = Group("AnimObjectBonus", false);
        _Bonus.MovePanel = Clip("MovePanel");
        _Bonus.Finish = Clip("Finish");
        _Bonus.RunBonusSound = Clip("RunBonusSound");
        return _Slot;
    }

    public static void Run(float _Seconds)
    {
        // Rounds to whole frames of FrameTime: 1 s is 50 frames, 9 s is 450, and anything under
        // half a frame runs none.
        for (int _i = (int)Math.Round(_Seconds / FrameTime); _i > 0; _i--)
        {
            PlayerLoop.Run(FrameTime);
        }
    }

    /// <summary>
    /// Stands in for a UI click, as the Button stub has no onClick: the handler runs only if the
    /// button is active and interactable, so a hidden or locked button ignores it.
    /// </summary>
    public static void Click(Button _Button, Action _Handler)
    {
        if (_Button.gameObject.activeSelf && _Button.interactable)
        {
            _Handler();
        }
    }

    /// <summary>
    /// Delivers an OnMouse message only when the target has an enabled BoxCollider2D; with no
    /// collider the null-conditional gives null, which is not equal to true, so nothing is sent.
    /// </summary>
    public static void Mouse(Component _Target, string _Message)
    {
        if (_Target.GetComponent<BoxCollider2D>()?.enabled == true)
        {
            _Target.gameObject.SendMessage(_Message);
        }
    }

    /// <summary>
    /// Sector under the arrow from the negated z rotation: with 16 rewards each sector spans 22.5
    /// degrees, so z = -50 gives 50 / 22.5 = 2.2, truncated to 2, and z = -410 wraps through % 360
    /// to the same sector.
    /// </summary>
    public static int Sector(CFortuneWheel _Wheel)
    {
        return (int)(-_Wheel.Wheel.localEulerAngles.z % 360 / (360f / _Wheel.RewardsCount));
    }

    public static string Face(CCard _Card)
    {
        return _Card.GetComponent<SpriteRenderer>().sprite?.name;
    }

    private static T Add<T>(string _Name, bool _WithAudio = false) where T : Component, new()
    {
        GameObject _Object = new GameObject(_Name);
        if (_WithAudio)
        {
            _Object.AddComponent<AudioSource>();
        }
        return _Object.AddComponent<T>();
    }

    private static GameObject Group(string _Name, bool _IsActive)
    {
        GameObject _Group = Add<Animator>(_Name, true).gameObject;
        _Group.SetActive(_IsActive);
        return _Group;
    }

    /// <summary>
    /// Each card gets the CardFlip clip, a SpriteRenderer whose sprite Face reads, and a
    /// BoxCollider2D so Mouse reaches it.
    /// </summary>
    private static CCard Card(string _Name)
    {
        CCard _Card = Add<CCard>(_Name, true);
        _Card.GetComponent<AudioSource>().clip = Clip("CardFlip");
        _Card.gameObject.AddComponent<SpriteRenderer>();
        _Card.gameObject.AddComponent<BoxCollider2D>();
        return _Card;
    }

    private static AudioClip Clip(string _Name)
    {
        return new AudioClip { name = _Name };
    }

    /// <summary>
    /// Reads and then clears the recorded clips, so each printed state lists only sounds since the
    /// previous call.
    /// </summary>
    private static string Sounds(Component _Source)
    {
        AudioSource _Audio = _Source.GetComponent<AudioSource>();
        string _Names = string.Join(" ", _Audio.Played.Select(_Clip => _Clip.name));
        _Audio.Played.Clear();
        return _Names;
    }

    private static void Watch(int _Seconds, Func<string> _State)
    {
        for (int _i = 1; _i <= _Seconds; _i++)
        {
            Run(1);
            Console.WriteLine($"  {_i}s: {_State()}");
        }
    }

    public static void Main()
    {
        Console.WriteLine("== Fortune wheel: 1000 credits saved, reward day 3, spin period 5 s ==");
        // Credits and backend values go in before BuildWheel and the first frame; 5000 ms makes a
        // 5 s spin period.
        UserManager.Instance.SaveUserStates(1000);
        GSBackend.UserDayCount = 3;
        GSBackend.FortuneSpinPeriod = 5000;
        var (_Wheel, _Arrow) = BuildWheel();
        Func<string> _WheelState = () => $"credits {_Wheel.CreditsText.text}, sector {Sector(_Wheel)}, spin button {_Wheel.SpinButton.gameObject.activeSelf}, time {_Wheel.TimeText.text} / {_Wheel.TimeTextBg.text}, sounds [{Sounds(_Wheel)}]";
        Run(FrameTime);
        Console.WriteLine($"Opened: {_WheelState()}, reward day marker {_Wheel.RewardDays.FindIndex(_Day => _Day.activeSelf) + 1}");
        Click(_Wheel.SpinButton, _Wheel.OnSpinButtonClick);
        Console.WriteLine("Spin");
        Watch(1, _WheelState);
        Click(_Wheel.StopButton, _Wheel.OnStopButtonClick);
        Console.WriteLine("Stop");
        Watch(12, _WheelState);
        Console.WriteLine($"Saved credits: {ObscuredPrefs.GetInt("Credits")}");
        _Wheel.OnExitButtonClick();
        Run(_Wheel.ExitTimeout);
        Console.WriteLine($"Exit: sounds [{Sounds(_Wheel)}], scene loaded {SceneManager.LoadedScene}");
        // SendMessage passes the Collision2D to a handler that declares a parameter and calls one
        // without parameters with none.
        _Arrow.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
        Console.WriteLine($"Arrow hit by a peg: sounds [{Sounds(_Arrow)}]");

        Console.WriteLine("== Loading dots ==");
        // Drops the wheel's objects, their waiting coroutines and LoadedScene, so nothing from the
        // previous scene runs on.
        PlayerLoop.Clear();
        CDotsAnim _Dots = BuildDots();
        for (int _i = 1; _i <= 4; _i++)
        {
            Run(0.5f);
            Console.WriteLine($"  {_i * 0.5f}s: {_Dots.DotsText.text}");
        }

        Console.WriteLine("== Risk game ==");
        PlayerLoop.Clear();
        CRiskGame _Risk = BuildRisk();
        // One frame first, so Start has passed the back sprite to the dealer and the four cards
        // before the first deal.
        Run(FrameTime);
        for (int _Round = 1; _Round <= 2; _Round++)
        {
            _Risk.StartGame(100);
            Run(1);
            Console.WriteLine($"Round {_Round}: {_Risk.WinText.text} at risk, dealer {Face(_Risk.DealerCard)}, cards {string.Join(" ", _Risk.Cards.Select(Face))}");
            // Round 1 picks the second card and round 2 the third, hence the printed index adds
            // one.
            CCard _Picked = _Risk.Cards[_Round];
            Mouse(_Picked, "OnMouseDown");
            Console.WriteLine($"  pressed card {_Round + 1}: scale {_Picked.transform.localScale.x}");
            Mouse(_Picked, "OnMouseUp");
            Run(2);
            Console.WriteLine($"  picked {Face(_Picked)} against {Face(_Risk.DealerCard)}: win {_Risk.WinText.text}; cards {string.Join(" ", _Risk.Cards.Select(Face))}");
        }

        Console.WriteLine("== Slot machine: bonus game, tournament active ==");
        PlayerLoop.Clear();
        CSlotMachine _Slot = BuildSlotMachine(true);
        CBonusGame _Bonus = _Slot.BonusGame;
        Func<string> _BonusState = () => $"panel y {_Bonus.Panel.transform.position.y:F2} {_Bonus.Panel.GetComponent<SpriteRenderer>().sprite?.name}"
            + $" [{string.Join(" ", new[] { _Bonus.FreeGamesText, _Bonus.MoreFreeGamesText, _Bonus.FeatureWinText, _Bonus.FeatureWinValueText.gameObject }.Where(_Text => _Bonus.Panel.activeSelf && _Text.activeSelf).Select(_Text => _Text.name))}]"
            + $" feature win {_Bonus.FeatureWinValueText.text}, spins {_Bonus.SpinCountText.text}, win {_Bonus.WinText.text},"
            + $" animators {string.Join(" ", new[] { _Bonus.BaseUIGroup, _Bonus.BonusBackgroundGroup, _Bonus.BonusUIGroup, _Bonus.AnimObjectBonus, _Slot.m_TournamentGame.TournamentUIGroup }.Select(_Group => _Group.GetComponent<Animator>().State))},"
            + $" bonus UI {_Bonus.BonusUIGroup.activeSelf}, music {_Bonus.BonusBackgroundGroup.GetComponent<AudioSource>().isPlaying}, sounds [{Sounds(_Bonus)}], credits {ObscuredPrefs.GetInt("Credits")}";
        Run(FrameTime);
        Console.WriteLine("Bonus won");
        // With the 15 spins the tests expect per win, the three free spins below print spins 14,
        // 13, 12 and wins 10, 10, 35.
        _Slot.OnBonusWon();
        Watch(9, _BonusState);
        foreach (int _Win in new[] { 10, 0, 25 })
        {
            _Slot.OnFreeSpinFinished(_Win);
            Console.WriteLine($"Free spin won {_Win}: spins {_Bonus.SpinCountText.text}, win {_Bonus.WinText.text}");
        }
        Console.WriteLine("Bonus won again");
        // A second win during the bonus adds 15 to the 12 spins left, making 27.
        _Slot.OnBonusWon();
        Watch(5, _BonusState);
        // Each spin adds 5, so the win reaches 35 + 27 × 5 = 170; the call that reaches zero spins
        // shows the finish panel, and in the tests' timings the 9 s after it let that panel close
        // and move 170 into credits.
        while (_Slot.GetBonusSpinCount() > 0)
        {
            _Slot.OnFreeSpinFinished(5);
        }
        Console.WriteLine("Free spins over");
        Watch(9, _BonusState);
        Console.WriteLine("Bonus won, one free spin played, the game closed");
        // Fifteen new spins, then one winning 40 leaves 14 spins and a win of 40 saved when the
        // scene is cleared.
        _Slot.OnBonusWon();
        Run(9);
        _Slot.OnFreeSpinFinished(40);
        PlayerLoop.Clear();
        // The rebuilt machine's Start finds 14 saved spins and calls LoadGame, so the bonus
        // resumes with 14 spins and a win of 40, now without the tournament.
        _Slot = BuildSlotMachine(false);
        _Bonus = _Slot.BonusGame;
        Run(FrameTime);
        Console.WriteLine($"Resumed: {_BonusState()}");
    }
}
