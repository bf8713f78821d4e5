// Engine stand-in: scene loading. A scene is one placeholder root named after it (see EngineLoop).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
        public static void LoadScene(string sceneName) => EngineLoop.RequestScene(sceneName, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineLoop.RequestScene(sceneName, mode == LoadSceneMode.Additive);
        public static bool UnloadScene(string sceneName) => EngineLoop.UnloadScene(sceneName);
    }
}
