// Stand-in for Unity: UnityEngine.SceneManagement. Scenes come from the host's registry; every load
// and unload finishes on the next frame and then raises its event.
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal Engine.SceneData _data;

        public string name { get { return _data?.name; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return Engine._scenes.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene { _data = Engine._scenes[index] }; }

        /// <summary>A path such as "Scenes/Fire.unity" names the scene "Fire". Single unloads every other scene.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = Path.GetFileNameWithoutExtension(sceneName);
            Engine.Queue(() => Engine.Load(name, mode));
        }

        /// <summary>
        /// Returns nothing in this stub, while Unity's LoadSceneAsync returns an AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
        }

        public static void UnloadSceneAsync(string sceneName)
        {
            string name = Path.GetFileNameWithoutExtension(sceneName);
            Engine.Queue(() =>
            {
                Engine.SceneData scene = Engine._scenes.Find(s => s.name == name);
                if (scene == null) Debug.LogError("Scene '" + name + "' to unload is not loaded");
                else Engine.Unload(scene);
            });
        }

        /// <summary>
        /// Always returns true and sets the scene without checking that it is loaded, unlike Unity,
        /// which returns false for a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            Engine._active = scene._data;
            return true;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void RaiseUnloaded(Scene scene) { sceneUnloaded?.Invoke(scene); }

        internal static void Clear()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
