// Part of the stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in <Folder>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>Set by the host; the file is playerprefs.json in it.</summary>
        public static string Folder;

        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string s_LoadedFrom;

        internal static string FolderPath
        {
            get { return string.IsNullOrEmpty(Folder) ? Path.Combine(Path.GetTempPath(), "unity-standin-prefs") : Folder; }
        }
        static string FilePath { get { return Path.Combine(FolderPath, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                // A changed Folder makes the next access load the new file and drop values not yet
                // saved; Unity's PlayerPrefs has no such setting.
                if (s_Store != null && s_LoadedFrom == FilePath) return s_Store;
                s_LoadedFrom = FilePath;
                s_Store = null;
                if (File.Exists(s_LoadedFrom))
                {
                    try { s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(s_LoadedFrom)); }
                    catch (Exception e) { EngineHost.Log("[error] PlayerPrefs file unreadable: " + e.Message); }
                }
                if (s_Store == null) s_Store = new Store();
                return s_Store;
            }
        }

        public static void SetInt(string key, int value) { Store d = Data; Remove(d, key); d.ints[key] = value; }
        public static void SetFloat(string key, float value) { Store d = Data; Remove(d, key); d.floats[key] = value; }
        public static void SetString(string key, string value) { Store d = Data; Remove(d, key); d.strings[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }

        public static bool HasKey(string key)
        {
            Store d = Data;
            return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key);
        }
        public static void DeleteKey(string key) { Remove(Data, key); }

        static void Remove(Store d, string key) { d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }

        public static void Save()
        {
            if (s_Store == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
            File.WriteAllText(s_LoadedFrom, JsonSerializer.Serialize(s_Store, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
