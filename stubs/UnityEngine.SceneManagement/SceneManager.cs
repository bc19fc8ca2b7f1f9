// Stand-in for UnityEngine.SceneManagement: scenes are built by the host (UnityPlayer.RegisterScene).
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Only the active scene counts as loaded here; in Unity a scene loaded additively reports
        /// isLoaded true even while another scene is active.
        /// </summary>
        public bool isLoaded => name == UnityPlayer.ActiveScene;
        public bool IsValid() { return !string.IsNullOrEmpty(name); }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; }
        internal static void RaiseLoaded(string name, bool additive) { sceneLoaded?.Invoke(new Scene { name = name }, additive ? LoadSceneMode.Additive : LoadSceneMode.Single); }

        public static Scene GetActiveScene() { return new Scene { name = UnityPlayer.ActiveScene }; }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { UnityPlayer.QueueSceneLoad(name, mode == LoadSceneMode.Additive, null); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            UnityPlayer.QueueSceneLoad(name, mode == LoadSceneMode.Additive, op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            UnityPlayer.UnloadScene(name);
            sceneUnloaded?.Invoke(new Scene { name = name });
            var op = new AsyncOperation(); op.Complete(); return op;
        }
    }
}
