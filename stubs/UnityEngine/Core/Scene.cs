// Stand-in for Unity's scenes: SceneManager loads what the host's scene table says a scene holds at
// its root. A single-mode load destroys every object not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        internal string m_Name;
        internal int m_BuildIndex;
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        /// <summary>
        /// This stays true for a stale Scene value after another scene replaces it; Unity reports
        /// false once that scene is unloaded.
        /// </summary>
        public bool isLoaded { get { return handle != 0; } }
        public bool IsValid() { return handle != 0; }
        internal bool IsValidScene { get { return handle != 0; } }
        internal static readonly Scene None = new Scene();
        internal static readonly Scene DontDestroyOnLoad = new Scene { handle = -1, m_Name = "DontDestroyOnLoad", m_BuildIndex = -1 };
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.Roots()) if (g.m_Scene.handle == handle) list.Add(g);
            return list.ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    /// <summary>The scene table: each scene's name, its build index and what its root holds.</summary>
    public static class SceneTable
    {
        internal static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Adds a scene; its build index is its place in the table.</summary>
        public static void Add(string name, Action build) { s_Scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static void Clear() { s_Scenes.Clear(); }
        internal static int IndexOf(string name) { return s_Scenes.FindIndex(s => s.Key == name); }
    }

}

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        static int s_NextHandle = 1;
        internal static Scene s_ActiveScene = new Scene { handle = s_NextHandle++, m_Name = "", m_BuildIndex = -1 };
        static readonly List<KeyValuePair<int, AsyncOperation>> s_Pending = new List<KeyValuePair<int, AsyncOperation>>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            s_Pending.Clear();
            s_ActiveScene = new Scene { handle = s_NextHandle++, m_Name = "", m_BuildIndex = -1 };
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() { return s_ActiveScene; }
        public static int sceneCountInBuildSettings { get { return SceneTable.s_Scenes.Count; } }

        static int Index(string name)
        {
            int i = SceneTable.IndexOf(name);
            // An unknown name throws here; Unity logs an error instead.
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        /// <summary>The scene is loaded at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { LoadScene(Index(sceneName)); }
        /// <summary>
        /// The mode is ignored here and in every overload that takes one, so Additive also unloads
        /// the current objects, unlike Unity.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(Index(sceneName)); }
        public static void LoadScene(int sceneBuildIndex)
        {
            var op = new AsyncOperation { progress = 0.9f };
            s_Pending.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(sceneBuildIndex); }

        /// <summary>Completes over a few frames; with allowSceneActivation off it holds at 0.9.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(Index(sceneName)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(Index(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
            op.progress = 0f;
            return op;
        }

        internal static void ProcessLoads()
        {
            foreach (var kv in s_Pending.ToArray())
            {
                AsyncOperation op = kv.Value;
                // Progress rises by a fixed 0.45 per call, so it reaches 0.9 on the second call;
                // Unity's progress follows the real loading work.
                if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.45f); if (op.progress < 0.9f) continue; }
                if (!op.allowSceneActivation) continue;
                s_Pending.Remove(kv);
                Load(kv.Key);
                op.Complete();
            }
        }

        static void Load(int index)
        {
            if (index < 0 || index >= SceneTable.s_Scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return;
            }
            var entry = SceneTable.s_Scenes[index];
            Engine.UnloadSceneObjects();
            s_ActiveScene = new Scene { handle = s_NextHandle++, m_Name = entry.Key, m_BuildIndex = index };
            Debug.Log("Scene loaded: " + entry.Key);
            entry.Value?.Invoke();
            sceneLoaded?.Invoke(s_ActiveScene, LoadSceneMode.Single);
        }

        /// <summary>Loads the first scene at once, as the player does at launch.</summary>
        public static void LoadFirstScene(string sceneName)
        {
            Load(Index(sceneName));
        }
    }
}
