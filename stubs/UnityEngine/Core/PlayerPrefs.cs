// Stand-in of the Unity engine: PlayerPrefs (real: int, float and string values by key, kept in the JSON file
// PlayerPrefs.json in Application.persistentDataPath; every change is written at once; the file is read again
// when the path changes or the file changed on disk).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which keeps these values in platform storage such as the Windows registry or
    /// Android shared preferences and writes them to disk on Save or when the application quits,
    /// this stub writes its JSON file after every set or delete.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private const string FileName = "PlayerPrefs.json";

        private static Store s_Store;
        private static string s_Path;
        private static DateTime s_Stamp;

        public static int GetInt(string key)
        {
            int value;
            return Load().ints.TryGetValue(key ?? string.Empty, out value) ? value : 0;
        }

        public static float GetFloat(string key)
        {
            float value;
            return Load().floats.TryGetValue(key ?? string.Empty, out value) ? value : 0f;
        }

        public static string GetString(string key)
        {
            string value;
            return Load().strings.TryGetValue(key ?? string.Empty, out value) ? value : string.Empty;
        }

        public static void SetInt(string key, int value)
        {
            Store store = Remove(key);
            store.ints[key ?? string.Empty] = value;
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            Store store = Remove(key);
            store.floats[key ?? string.Empty] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Store store = Remove(key);
            store.strings[key ?? string.Empty] = value ?? string.Empty;
            Write();
        }

        public static bool HasKey(string key)
        {
            Store store = Load();
            key = key ?? string.Empty;
            return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
            s_Path = FilePath();
            Write();
        }

        // Drops what is held in memory (StandInLoop.Reset); the file stays.
        internal static void Forget()
        {
            s_Store = null;
            s_Path = null;
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        private static Store Remove(string key)
        {
            Store store = Load();
            key = key ?? string.Empty;
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
            return store;
        }

        private static Store Load()
        {
            string path = FilePath();
            DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (s_Store != null && path == s_Path && stamp == s_Stamp) return s_Store;
            Store store = null;
            if (stamp != DateTime.MinValue)
            {
                try
                {
                    store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                }
            }
            s_Store = store ?? new Store();
            if (s_Store.ints == null) s_Store.ints = new Dictionary<string, int>();
            if (s_Store.floats == null) s_Store.floats = new Dictionary<string, float>();
            if (s_Store.strings == null) s_Store.strings = new Dictionary<string, string>();
            s_Path = path;
            s_Stamp = stamp;
            return s_Store;
        }

        private static void Write()
        {
            string path = s_Path ?? FilePath();
            try
            {
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(s_Store, Formatting.Indented));
                File.Move(tmp, path, true);
                s_Stamp = File.GetLastWriteTimeUtc(path);
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not write " + path + ": " + e.Message);
            }
        }
    }
}
