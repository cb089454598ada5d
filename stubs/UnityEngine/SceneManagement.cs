// Stand-in for the Unity engine, not the engine: UnityEngine.SceneManagement. A load takes effect at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        static string s_Pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { s_Pending = sceneName; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { s_Pending = sceneName; return new AsyncOperation(); }

        // Every root not kept by DontDestroyOnLoad is destroyed, then sceneLoaded is raised.
        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            s_Pending = null;
            foreach (GameObject go in Lifecycle.s_Roots.ToArray()) if (!go.m_Keep) Lifecycle.DestroyNow(go);
            Lifecycle.FlushDestroys();
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                    try { h(new Scene(name), LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Clear() { s_Pending = null; }
    }
}

namespace UnityEngine
{
    public class AsyncOperation { }
}
