// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value settings kept in a file in the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        // The game only clears and saves them; the getters and setters are not called.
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
