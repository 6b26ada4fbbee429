// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a JSON file (path from
// MINOTIA_PLAYERPREFS, default <local application data>/Minotia/playerprefs.json), loaded lazily.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds preferences in a dictionary that is read from the JSON file on first use and written
    /// back only by Save. If the file fails to parse, the error is logged and the entries read
    /// before the failure are kept.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, object> values;

        internal static string FilePath
        {
            get
            {
                if (path == null)
                {
                    path = Environment.GetEnvironmentVariable("MINOTIA_PLAYERPREFS");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Minotia", "playerprefs.json");
                }
                return path;
            }
            set { path = value; values = null; }
        }

        // File form: {"key": {"int": 3}} / {"float": 1.5} / {"string": "x"}.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var p in doc.RootElement.EnumerateObject())
                        foreach (var v in p.Value.EnumerateObject())
                            values[p.Name] = v.Name == "int" ? v.Value.GetInt32() : v.Name == "float" ? v.Value.GetSingle() : (object)v.Value.GetString();
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs file " + FilePath + " could not be read: " + e.Message); }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var data = new Dictionary<string, Dictionary<string, object>>();
            foreach (var kv in Values)
                data[kv.Key] = new Dictionary<string, object> { [kv.Value is int ? "int" : kv.Value is float ? "float" : "string"] = kv.Value };
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
