// Stand-in for Unity's PlayerPrefs: kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static bool s_Dirty;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_Values;
            }
        }
        internal static void Reload() { s_Values = null; s_Dirty = false; }
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); s_Dirty = true; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            if (!Values.TryGetValue(key, out JsonElement e)) return defaultValue;
            return e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            if (!Values.TryGetValue(key, out JsonElement e)) return defaultValue;
            return e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            if (!Values.TryGetValue(key, out JsonElement e)) return defaultValue;
            return e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { Values.Clear(); s_Dirty = true; }
        public static void Save()
        {
            if (s_Values == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
            s_Dirty = false;
        }
        internal static void FlushIfDirty() { if (s_Dirty) Save(); }
    }
}
