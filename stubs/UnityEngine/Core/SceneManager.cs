// Stand-in of the Unity engine: SceneManager (real: a load is carried out at the end of the frame it is asked in:
// a Single load destroys every object not kept by DontDestroyOnLoad; the new scene becomes active and sceneLoaded
// is raised. Scenes are not written, so a scene starts empty unless SceneBuilders holds a builder for its name.)
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unity refuses to load a scene by a name that is not in the build settings and logs an error;
    /// a load by name in this stub queues any name and makes a scene of it, and only a load by
    /// build index is checked against ScenesInBuild.
    /// </summary>
    public static class SceneManager
    {
        internal sealed class SceneData
        {
            internal int handle;
            internal string name;
            internal bool loaded;
        }

        private sealed class PendingLoad
        {
            internal string name;
            internal LoadSceneMode mode;
            internal AsyncOperation operation;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        private static readonly SceneData s_DontDestroyOnLoad = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", loaded = true };
        private static readonly List<SceneData> s_Scenes = new List<SceneData>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static int s_NextHandle;
        private static SceneData s_Active;
        private static SceneData s_Building;

        /// <summary>The scene names by build index (index 0 is the first scene, the one the program starts in).</summary>
        public static readonly List<string> ScenesInBuild = new List<string> { "LoadingAssetBundles" };

        /// <summary>Stand-in hook: a builder per scene name, called when that scene loads, to create its objects.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            ResetScenes();
        }

        public static int sceneCount
        {
            get { return s_Scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active.handle);
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Scenes.Count)
                throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Scenes[index].handle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData data in s_Scenes)
                if (data.name == name) return new Scene(data.handle);
            return new Scene(0);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Find(scene.handle);
            if (data == null || data == s_DontDestroyOnLoad || !data.loaded) return false;
            s_Active = data;
            return true;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode });
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= ScenesInBuild.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadScene(ScenesInBuild[sceneBuildIndex], LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
            return op;
        }

        // ---- engine side ----

        // The scene new GameObjects go to: the one being built, else the active one.
        internal static int CreationSceneHandle
        {
            get { return (s_Building ?? s_Active).handle; }
        }

        internal static SceneData Find(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return s_DontDestroyOnLoad;
            foreach (SceneData data in s_Scenes)
                if (data.handle == handle) return data;
            return null;
        }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Building = null;
            sceneLoaded = null;
            s_Active = NewScene(ScenesInBuild.Count > 0 ? ScenesInBuild[0] : "Untitled");
        }

        private static SceneData NewScene(string nameOrPath)
        {
            string name = Path.GetFileNameWithoutExtension(nameOrPath ?? string.Empty);
            SceneData data = new SceneData { handle = ++s_NextHandle, name = name, loaded = true };
            s_Scenes.Add(data);
            return data;
        }

        // Called by StandInLoop at the end of each frame.
        internal static void RunPendingLoads()
        {
            foreach (PendingLoad load in s_Pending.ToArray())
            {
                if (load.operation != null && !load.operation.allowSceneActivation)
                {
                    load.operation.SetProgress(0.9f);
                    continue;
                }
                s_Pending.Remove(load);
                Load(load);
            }
        }

        private static void Load(PendingLoad load)
        {
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.Snapshot())
                    if (Object.IsAlive(go) && go.transform.m_Parent == null && go.m_SceneHandle != DontDestroyOnLoadHandle)
                        Object.DestroyNow(go);
                foreach (SceneData old in s_Scenes) old.loaded = false;
                s_Scenes.Clear();
            }
            SceneData data = NewScene(load.name);
            if (load.mode == LoadSceneMode.Single)
            {
                s_Active = data;
                Time.s_LevelLoadTime = Time.time;
            }
            Action builder;
            if (SceneBuilders.TryGetValue(data.name, out builder) && builder != null)
            {
                s_Building = data;
                try
                {
                    builder();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    s_Building = null;
                }
            }
            if (load.operation != null) load.operation.SetDone();
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(new Scene(data.handle), load.mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
