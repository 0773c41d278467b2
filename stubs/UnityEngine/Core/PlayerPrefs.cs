// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value settings kept in a file in the save folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        // Values as "i:", "f:" or "s:" followed by the text of the value.
        private static Dictionary<string, string> s_Values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    string file = FilePath;
                    if (File.Exists(file))
                    {
                        try
                        {
                            s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
                        }
                    }
                }
                return s_Values;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string stored;
            int value;
            if (Values.TryGetValue(key, out stored) && stored.StartsWith("i:") && int.TryParse(stored.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string stored;
            float value;
            if (Values.TryGetValue(key, out stored) && stored.StartsWith("f:") && float.TryParse(stored.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string stored;
            if (Values.TryGetValue(key, out stored) && stored.StartsWith("s:"))
            {
                return stored.Substring(2);
            }
            return defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // On quit the engine writes what was read or changed.
        internal static void SaveIfUsed()
        {
            if (s_Values != null)
            {
                Save();
            }
        }

        // Engine.Reset: the next use reads the file again (the save folder may have changed).
        internal static void Reset()
        {
            s_Values = null;
        }
    }
}
