using System.Globalization;
using UnityEngine;

namespace LanteTra.Preferences
{
    /// <summary>
    /// Device preferences kept by UnityEngine.PlayerPrefs as text: flags as "1"/"0", numbers in
    /// invariant form. Every set is saved at once.
    /// </summary>
    public static class Prefs
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return GetString(key, defaultValue ? "1" : "0") == "1";
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, defaultValue) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
