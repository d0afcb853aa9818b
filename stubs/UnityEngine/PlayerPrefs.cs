// Stand-in for Unity's PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json in persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static string s_LoadedFrom;
        static Dictionary<string, int> s_Ints = new Dictionary<string, int>();
        static Dictionary<string, float> s_Floats = new Dictionary<string, float>();
        static Dictionary<string, string> s_Strings = new Dictionary<string, string>();

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        /// <summary>The file in use; loads it again when persistentDataPath has changed (tests point it elsewhere).</summary>
        internal static string FilePath
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (path != s_LoadedFrom) Load(path);
                return path;
            }
        }

        static void Load(string path)
        {
            s_LoadedFrom = path;
            s_Ints = new Dictionary<string, int>();
            s_Floats = new Dictionary<string, float>();
            s_Strings = new Dictionary<string, string>();
            if (!File.Exists(path)) return;
            try
            {
                Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json);
                if (store == null) return;
                if (store.ints != null) s_Ints = store.ints;
                if (store.floats != null) s_Floats = store.floats;
                if (store.strings != null) s_Strings = store.strings;
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        static void Touch() { string unused = FilePath; }

        public static void SetString(string key, string value)
        {
            Touch();
            s_Ints.Remove(key); s_Floats.Remove(key);
            s_Strings[key] = value ?? "";
            // SetString writes the file at once here, through Save; Unity keeps changes in memory
            // and writes them to disk only on Save or when the application quits.
            Save();
        }
        public static string GetString(string key, string defaultValue)
        {
            Touch();
            string v;
            return s_Strings.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static bool HasKey(string key)
        {
            Touch();
            return s_Ints.ContainsKey(key) || s_Floats.ContainsKey(key) || s_Strings.ContainsKey(key);
        }
        public static void Save()
        {
            string path = FilePath;
            Store store = new Store { ints = s_Ints, floats = s_Floats, strings = s_Strings };
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(store, s_Json));
            File.Move(tmp, path, true);
        }
    }
}
