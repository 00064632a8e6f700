// Plain stand-in for the GameSparks client and for the game's backend (GSBackend), which answers on
// this machine at once, with no network.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSData
    {
        private readonly Dictionary<string, object> m_Data;

        public GSData(Dictionary<string, object> _Data)
        {
            m_Data = _Data;
        }

        public GSData GetGSData(string _Key) => (GSData)m_Data[_Key];

        public List<GSData> GetGSDataList(string _Key) => (List<GSData>)m_Data[_Key];

        public int? GetInt(string _Key) => m_Data.TryGetValue(_Key, out object _Value) ? Convert.ToInt32(_Value) : null;

        public long? GetLong(string _Key) => m_Data.TryGetValue(_Key, out object _Value) ? Convert.ToInt64(_Value) : null;
    }

    public static class GSBackend
    {
        public static bool Available;
        public static long FortuneSpinPeriod;
        public static int UserDayCount;
        public static List<(int Value, int Percent, int WheelPos)> Rewards;
        private static DateTime? s_SpinTime;

        static GSBackend()
        {
            Reset();
        }

        public static void Reset()
        {
            Available = true;
            FortuneSpinPeriod = 24 * 60 * 60 * 1000;
            UserDayCount = 1;
            Rewards = Enumerable.Range(0, 16).Select(_i => ((_i % 4 + 1) * 50, 20 - _i, (_i * 5) % 16)).ToList();
            s_SpinTime = null;
        }

        internal static GSData GetProperty(string _ShortCode)
        {
            if (!Available || _ShortCode != "FreeCredits")
            {
                return null;
            }
            List<GSData> _Rewards = Rewards.Select(_r => Data(("Value", _r.Value), ("Percent", _r.Percent), ("WheelPos", _r.WheelPos))).ToList();
            return Data(("FortuneWheel", Data(("Rewards", _Rewards))));
        }

        internal static GSData LogEvent(string _EventKey)
        {
            if (!Available)
            {
                return null;
            }
            switch (_EventKey)
            {
                case "USER_FREE_CREDITS_FORTUNE_SET_SPIN_TIME":
                    s_SpinTime = DateTime.UtcNow;
                    return Data();
                case "USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME":
                    long _Delta = s_SpinTime == null ? long.MaxValue : (long)(DateTime.UtcNow - s_SpinTime.Value).TotalMilliseconds;
                    return Data(("FortuneSpinPeriod", FortuneSpinPeriod), ("FortuneSpinDeltaTime", _Delta));
                case "USER_ENTRY_GET_TIME":
                    return Data(("UserDayCount", UserDayCount));
                default:
                    return null;
            }
        }

        private static GSData Data(params (string, object)[] _Pairs)
        {
            return new GSData(_Pairs.ToDictionary(_p => _p.Item1, _p => _p.Item2));
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class GetPropertyResponse
    {
        public bool HasErrors;
        public GSData Property;
    }

    public class LogEventResponse
    {
        public bool HasErrors;
        public GSData ScriptData;
    }
}

namespace GameSparks.Api.Requests
{
    public class GetPropertyRequest
    {
        private string m_ShortCode;

        public GetPropertyRequest SetPropertyShortCode(string _ShortCode)
        {
            m_ShortCode = _ShortCode;
            return this;
        }

        /// <summary>
        /// The callback runs before Send returns; the real GameSparks client answers later, from
        /// the network.
        /// </summary>
        public void Send(Action<GetPropertyResponse> _Callback)
        {
            GSData _Property = GSBackend.GetProperty(m_ShortCode);
            _Callback(new GetPropertyResponse { HasErrors = _Property == null, Property = _Property });
        }
    }

    public class LogEventRequest
    {
        private string m_EventKey;

        public LogEventRequest SetEventKey(string _EventKey)
        {
            m_EventKey = _EventKey;
            return this;
        }

        public void Send(Action<LogEventResponse> _Callback)
        {
            GSData _ScriptData = GSBackend.LogEvent(m_EventKey);
            _Callback(new LogEventResponse { HasErrors = _ScriptData == null, ScriptData = _ScriptData });
        }
    }
}
