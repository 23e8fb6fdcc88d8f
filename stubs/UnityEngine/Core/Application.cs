// Stand-in of the Unity engine: Application (real: persistentDataPath and streamingAssetsPath come from the
// environment variables UNITY_PERSISTENT_DATA_PATH and UNITY_STREAMING_ASSETS_PATH, read at each call, else
// folders beside the program; Quit ends StandInLoop; LoadLevel goes to SceneManager. The device is an Android
// player with no internet; OpenURL only logs; the other settings keep what is set).
using System;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        private static int s_TargetFrameRate = -1;
        private static ThreadPriority s_BackgroundLoadingPriority = ThreadPriority.Normal;

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else "persistent" beside the program; the folder is created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Setting("UNITY_PERSISTENT_DATA_PATH", "persistent");
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                }
                return path;
            }
        }

        /// <summary>UNITY_STREAMING_ASSETS_PATH, else "StreamingAssets" beside the program.</summary>
        public static string streamingAssetsPath
        {
            get { return Setting("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); }
        }

        private static string Setting(string variable, string folder)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppContext.BaseDirectory, folder);
            path = path.Replace('\\', '/');
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string identifier
        {
            get { return "com.standin.soccer"; }
        }

        // The language of the machine's culture when the game knows it, else Unknown.
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "es": return SystemLanguage.Spanish;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // No network but the loopback here.
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.NotReachable; }
        }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority
        {
            get { return s_BackgroundLoadingPriority; }
            set { s_BackgroundLoadingPriority = value; }
        }

        public static void Quit()
        {
            StandInLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void LoadLevel(int index)
        {
            SceneManager.LoadScene(index);
        }

        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name);
        }

        public static void LoadLevelAdditive(string name)
        {
            SceneManager.LoadScene(name, LoadSceneMode.Additive);
        }

        internal static void ResetSettings()
        {
            s_TargetFrameRate = -1;
            s_BackgroundLoadingPriority = ThreadPriority.Normal;
            runInBackground = false;
        }
    }
}
