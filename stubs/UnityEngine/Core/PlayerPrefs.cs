// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept in <persistentDataPath>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory until Save writes the JSON file, and nothing here writes it
        /// otherwise, whereas Unity also writes preferences to disk when the application quits.
        /// </summary>
        static Dictionary<string, object> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        try
                        {
                            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                                {
                                    JsonElement v = p.Value;
                                    if (v.ValueKind == JsonValueKind.String) _values[p.Name] = v.GetString();
                                    else if (v.ValueKind == JsonValueKind.Number) _values[p.Name] = v.GetInt32();
                                }
                        }
                        catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
                    }
                }
                return _values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        // Writes the file: ints as numbers, strings as strings.
        public static void Save()
        {
            if (_values == null) return;
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in _values)
                    {
                        if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                        else w.WriteString(kv.Key, (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, ms.ToArray());
            }
        }

        // Forgets the values in memory (the file is read again on next use).
        internal static void Unload() { _values = null; }
    }
}
