// Plain stand-in for Code Stage's Anti-Cheat Toolkit ObscuredPrefs: keeps the values in memory.
using System.Collections.Generic;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();

        /// <summary>
        /// Ignored here; the real class encrypts with it.
        /// </summary>
        public static string CryptoKey;

        public static int GetInt(string _Key)
        {
            return s_Values.TryGetValue(_Key, out int _Value) ? _Value : 0;
        }

        public static void SetInt(string _Key, int _Value)
        {
            s_Values[_Key] = _Value;
        }

        public static void DeleteAll()
        {
            s_Values.Clear();
        }
    }
}
