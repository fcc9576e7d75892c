// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders
// (Engine.RegisterScene); LoadScene takes effect at the end of the frame.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
        public string path => "Assets/Scenes/" + name + ".unity";
        public GameObject[] GetRootGameObjects()
        {
            string sceneName = name;
            return Engine.LiveObjects().Where(g => g.transform.parent == null && g.sceneName == sceneName).ToArray();
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static void LoadScene(string sceneName) => Engine.LoadScene(Path.GetFileNameWithoutExtension(sceneName));
        /// <summary>
        /// Always reports LoadSceneMode.Single, because this stub offers no additive loading.
        /// </summary>
        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void ClearLoaded() => sceneLoaded = null;
    }
}
