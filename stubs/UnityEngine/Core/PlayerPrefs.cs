// Stand-in for Unity's PlayerPrefs: kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        /// <summary>
        /// Writes nothing, unlike Unity, which saves the values to disk.
        /// </summary>
        public static void Save() { }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return s_Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return s_Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return s_Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
    }
}
