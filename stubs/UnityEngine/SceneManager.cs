// Stand-in for UnityEngine.SceneManagement: LoadScene takes effect at the end of the frame (see PlayerLoop.Frame).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string sceneName;
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Any name is accepted here. Unity logs an error for a scene that is not in the build.
        /// </summary>
        public static void LoadScene(string sceneName) { PlayerLoop.pendingScene = sceneName; }
        public static Scene GetActiveScene() { return active; }

        internal static void Loaded(string sceneName)
        {
            active = new Scene { sceneName = sceneName };
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }

        internal static void Reset() { active = new Scene { sceneName = "" }; sceneLoaded = null; }
    }
}
