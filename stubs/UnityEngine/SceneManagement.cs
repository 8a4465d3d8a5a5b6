// Stand-in for UnityEngine.SceneManagement: a load takes effect at the end of the frame, so
// the active scene's name is still the old one right after the call.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
    }
}
