/*
 * Runs a timed reward wheel. It loads reward sectors from a GameSparks property, asks the server
 * how long until the next spin and counts that down. A spin picks a sector by rolling each
 * reward's percent, then Update accelerates the wheel to SpeedMax and slows it so it stops on a
 * precomputed angle several turns ahead; the stop button shortens the remaining distance but keeps
 * the same sector. The reward, multiplied by the server's day count, is added to credits, saved
 * and counted up on screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// One reward sector: its credit value, its percent chance in the roll, and its sector index on the
/// wheel.
/// </summary>
public class CWheelData
{
    public int Reward;
    public int Percent;
    public int Index;
    public CWheelData(int _Reward, int _Percent, int _Index)
    {
        Reward = _Reward;
        Percent = _Percent;
        Index = _Index;
    }
}

public class CFortuneWheel : MonoBehaviour
{
    public Transform Wheel;

    public Button SpinButton;

    public Button StopButton;

    public GameObject TimeImage;

    public Text TimeText;

    public Text TimeTextBg;

    public TMPro.TextMeshProUGUI CreditsText;

    public List<GameObject> RewardDays;
    enum EWheelState
    {
        STATE_Idle = 0,
        STATE_Acceleration,
        STATE_Deceleration
    }

    /// <summary>
    /// Number of equal sectors; 360 divided by this gives the sector angle, 22.5 degrees for 16.
    /// </summary>
    public int RewardsCount = 16;

    public int TurnsCount = 3;

    public float SpeedMax = 200;

    /// <summary>
    /// Degrees over which the wheel goes from rest to SpeedMax.
    /// </summary>
    public float AccelerationDistance = 10;

    public float GainCreditsTime = 0.1f;

    /// <summary>
    /// A credit gain is shown in steps of the gain divided by this, rounded up.
    /// </summary>
    public float CreditsDeltaFactor = 10;

    public float ExitTimeout = 1.0f;

    public AudioClip BackClose;

    public AudioClip GainedReward;

    public AudioClip ButtonStartPressed;

    public AudioClip ButtonStopPressed;

    private AudioSource m_Audio;

    /// <summary>
    /// Multiplies the spin reward; set from the server's UserDayCount, which also picks the
    /// RewardDays item shown.
    /// </summary>
    private int m_RewardDay = 1;

    private float FullAngle = 360;
    private int m_RewardValue = 100;
    private int MsecInSec = 1000;
    private long DebugFortuneWheelPeriod = 10000;

    private float m_Time;

    private float m_SectorAngle;

    private EWheelState m_State;

    private float m_Acceleration;

    private float m_Speed;

    private float m_SpeedMax;

    private float m_Angle;

    private float m_AngleTarget;

    private int m_Index;

    private int m_TargetIndex;

    private List<CWheelData> m_WheelData;

    private int m_Credits;

    private float m_FortuneWheelTime;

    private int m_FortuneWheelReward;

    private bool m_IsInitialized = false;

    void Start()
    {
        m_Audio = GetComponent<AudioSource>();

        // The same key has to be set before any obscured prefs read.
        ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;
        m_Credits = ObscuredPrefs.GetInt("Credits");
        SetCreditsText(m_Credits);

        m_WheelData = new List<CWheelData>();

        Init();
    }

    /// <summary>
    /// Reward data arrives asynchronously, and the list is filled and the button state queried only
    /// in the callback. The random starting pose is set at once.
    /// </summary>
    private void Init()
    {
        new GetPropertyRequest()
            .SetPropertyShortCode("FreeCredits")
            .Send((PropertyResponse) =>
            {
                if (PropertyResponse.HasErrors == true)
                {
                    return;
                }

                GSData _Property = PropertyResponse.Property;
                GSData _FortuneWheelData = _Property.GetGSData("FortuneWheel");
                List<GSData> _RewardsData = _FortuneWheelData.GetGSDataList("Rewards");

                foreach (var _Reward in _RewardsData)
                {
                    m_WheelData.Add(new CWheelData(_Reward.GetInt("Value").Value, _Reward.GetInt("Percent").Value, _Reward.GetInt("WheelPos").Value));
                }

                // Highest-percent entries are rolled first in OnSpinButtonClick.
                m_WheelData = m_WheelData.OrderByDescending(x => x.Percent).ToList();

                UpdateFortuneWheelButtonState();
            });

        m_Index = UnityEngine.Random.Range(0, RewardsCount);
        m_SectorAngle = FullAngle / RewardsCount;
        float _Offset = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
        // Takes a random sector's centre plus up to a third of a sector either way, so the pointer
        // never sits on an edge. With 16 sectors, index 3 gives 67.5 + 11.25 = 78.75 degrees, give
        // or take 7.5.
        m_Angle = m_Index * m_SectorAngle + m_SectorAngle / 2 + _Offset;
        RotateWheel(m_Angle);        
    }

    void Update()
    {
        // Spin cooldown in seconds; reaching zero re-enables the spin button.
        if (m_FortuneWheelTime > 0)
        {
            m_FortuneWheelTime -= Time.deltaTime;
            SetTimeText(m_FortuneWheelTime);
            if (m_FortuneWheelTime <= 0)
            {
                SetWheelButtonActive(true);
            }
        }

        float _DeltaTime = Time.deltaTime;
        switch (m_State)
        {
            case EWheelState.STATE_Idle:
                return;
            case EWheelState.STATE_Acceleration:
                // Speed rises to SpeedMax. On the frame it gets there, acceleration is recomputed
                // so slowing stops the wheel over the remaining angle.
                if (m_Speed < m_SpeedMax)
                {
                    m_Speed += _DeltaTime * m_Acceleration;
                }
                else
                {
                    m_State = EWheelState.STATE_Deceleration;
                    m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);
                }
                break;
            case EWheelState.STATE_Deceleration:
                // Slowing stops once five frames' decrement would exceed the speed, so the speed
                // stays positive and the wheel keeps moving until it reaches the target.
                if (_DeltaTime * m_Acceleration * 5 < m_Speed)
                {
                    m_Speed -= _DeltaTime * m_Acceleration;
                }
                break;
            default:
                break;
        }

        m_Angle += (_DeltaTime * m_Speed);
        RotateWheel(m_Angle);

        // Snaps to the exact target and brings the angle back under 360, so the next absolute
        // target lies at least TurnsCount turns ahead.
        if (m_Angle >= m_AngleTarget)
        {
            RotateWheel(m_AngleTarget);
            m_Index = m_TargetIndex;
            m_Angle = m_AngleTarget % FullAngle;
            m_State = EWheelState.STATE_Idle;
            OnSpinFinished();
        }
    }

    /// <summary>
    /// Each entry, from highest percent down, rolls Random.Range(0,100) and wins when the roll is
    /// at most its Percent; the first winner sets the reward and sector. If none wins, the fixed
    /// index and value above are used. Percent 30 wins on rolls 0 to 30, so 31 of 100.
    /// </summary>
    public void OnSpinButtonClick()
    {
        m_TargetIndex = 8;
        m_RewardValue = 100;
        foreach (var _WheelData in m_WheelData)
        {
            int _RandomPercent = Random.Range(0, 100);
            if (_RandomPercent > _WheelData.Percent)
            {
                continue;
            }

            m_RewardValue = _WheelData.Reward;
            m_TargetIndex = _WheelData.Index;
            break;
        }

        float _Offset = UnityEngine.Random.Range(-m_SectorAngle / 3, m_SectorAngle / 3);
        // Sector 5 with 16 sectors and 3 turns gives 112.5 + 1080 + 11.25 = 1203.75, plus or minus
        // 7.5.
        m_AngleTarget = m_TargetIndex * m_SectorAngle + TurnsCount * FullAngle + m_SectorAngle / 2 + _Offset;
        m_State = EWheelState.STATE_Acceleration;
        m_Speed = 0;
        m_SpeedMax = SpeedMax;
        // With SpeedMax 200 over 10 degrees, 200 squared over 20 gives 2000 degrees per second
        // squared, reaching full speed in a tenth of a second.
        m_Acceleration = CalculateAcceleration(m_SpeedMax, AccelerationDistance);
        new LogEventRequest()
            .SetEventKey("USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME")            
            .Send((response) => { });

        SpinButton.gameObject.SetActive(false);
        m_Audio.PlayOneShot(ButtonStartPressed);
    }

    /// <summary>
    /// Removes whole turns from the remaining distance while it exceeds 540 degrees, keeping the
    /// same end sector, then sets a slowdown from the current speed over what remains. A remaining
    /// 1000 becomes 640, then 280.
    /// </summary>
    public void OnStopButtonClick()
    {
        m_State = EWheelState.STATE_Deceleration;
        float _AngleDelta = m_AngleTarget - m_Angle;

        for (; _AngleDelta > FullAngle * 1.5f; _AngleDelta -= FullAngle);
        m_AngleTarget = _AngleDelta + m_Angle;
        m_Acceleration = CalculateAcceleration(m_Speed, m_AngleTarget - m_Angle);

        StopButton.interactable = false;
        m_Audio.PlayOneShot(ButtonStopPressed);
    }

    private void OnSpinFinished()
    {
        m_Audio.PlayOneShot(GainedReward);
        int _RewardValue = m_RewardValue * m_RewardDay;
        AddCredits(_RewardValue);
        UpdateFortuneWheelButtonState();
    }

    public void OnExitButtonClick()
    {
        m_Audio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    /// <summary>
    /// Uses v squared over 2d, both to reach a speed from rest and to stop from it, over d degrees
    /// rounded up to a whole number.
    /// </summary>
    private float CalculateAcceleration(float _Speed, float _Distance)
    {
        _Distance = Mathf.Ceil(_Distance);

        return _Speed * _Speed / (2 * _Distance);
    }

    private void RotateWheel(float _Angle)
    {
        Wheel.transform.localEulerAngles = Vector3.back * _Angle;
    }

    /// <summary>
    /// Saves the new total at once while the display counts up; a gain of 250 with factor 10 shows
    /// 25 more every GainCreditsTime.
    /// </summary>
    private void AddCredits(int _Credits)
    {
        int _BeginCredits = m_Credits;

        m_Credits += _Credits;

        int _CreditsDelta = Mathf.CeilToInt(_Credits / CreditsDeltaFactor);

        ShowGainCreditsText(_BeginCredits, _CreditsDelta);

        UserManager.Instance.SaveUserStates(m_Credits);
    }

    private void SetCreditsText(int _Credits)
    {
        CreditsText.text = _Credits.ToString();
    }

    /// <summary>
    /// Shows the running value and reschedules itself until the value passes the saved total, then
    /// shows the total. Going from 1000 to 1250 by 25 shows 1000, 1025 and so on to 1250; 1275 is
    /// over, so 1250 is shown.
    /// </summary>
    private void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
    {
        if (_IncreaseCredits > m_Credits)
        {
            SetCreditsText(m_Credits);
            return;
        }

        SetCreditsText(_IncreaseCredits);
        StartCoroutine(DelayAction(GainCreditsTime, () =>
        {
            ShowGainCreditsText(_IncreaseCredits += _CreditsDelta, _CreditsDelta);
        }));
    }

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    /// <summary>
    /// Formats as HH:MM:SS from the span's hour, minute and second parts; negative values show as
    /// zero.
    /// </summary>
    private void SetTimeText(float _TimeInSec)
    {
        if (_TimeInSec < 0)
        {
            _TimeInSec = 0;
        }

        System.TimeSpan _TimeSpan = System.TimeSpan.FromSeconds(_TimeInSec);
        string _TimeString = string.Format("{0:D2}:{1:D2}:{2:D2}", _TimeSpan.Hours, _TimeSpan.Minutes, _TimeSpan.Seconds);
        TimeText.text = _TimeString;
        TimeTextBg.text = _TimeString;
    }

    /// <summary>
    /// Sends two independent events: one returns the spin period and the time since the last spin
    /// in milliseconds, the other the day count.
    /// </summary>
    private void UpdateFortuneWheelButtonState()
    {
        new LogEventRequest()
            .SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME")            
            .Send((response) =>
            {
                if (response.HasErrors == true)
                {
                    return;
                }

                GSData _ScriptData = response.ScriptData;
                long _FortuneSpinTimePeriod = _ScriptData.GetLong("FortuneSpinPeriod").Value;
                long _FortuneSpinTimeDelta = _ScriptData.GetLong("FortuneSpinDeltaTime").Value;
                // If the period has elapsed, a spin is allowed. Otherwise the remaining
                // milliseconds become seconds: 86,400,000 - 3,600,000 gives 82,800 s, shown as
                // 23:00:00.
                if (_FortuneSpinTimeDelta > _FortuneSpinTimePeriod)
                {
                    m_FortuneWheelTime = 0;
                    SetWheelButtonActive(true);
                }
                else
                {
                    m_FortuneWheelTime = (float)(_FortuneSpinTimePeriod - _FortuneSpinTimeDelta) / MsecInSec;
                    SetWheelButtonActive(false);
                }

                SetTimeText(m_FortuneWheelTime);
            });

        new LogEventRequest()
            .SetEventKey("USER_ENTRY_GET_TIME")            
            .Send((response) =>
            {
                if (response.HasErrors == true)
                {
                    return;
                }

                m_RewardDay = response.ScriptData.GetInt("UserDayCount").Value;
                SetActiveRewardDay(m_RewardDay);
            });       
    }

    /// <summary>
    /// The spin button and the cooldown image are never shown together.
    /// </summary>
    private void SetWheelButtonActive(bool _IsActive)
    {
        TimeImage.SetActive(!_IsActive);
        SpinButton.gameObject.SetActive(_IsActive);
        SpinButton.interactable = _IsActive;
        StopButton.interactable = _IsActive;
    }

    /// <summary>
    /// Only the item at position day - 1 is activated; a day past the list's end shows the last
    /// item, and a day below 1 shows none.
    /// </summary>
    private void SetActiveRewardDay(int _Day)
    {
        _Day = Mathf.Min(_Day, RewardDays.Count);
        for (int _i = 0; _i < RewardDays.Count; ++_i)
        {
            RewardDays[_i].SetActive((_i + 1) == _Day);
        }
    }
}
