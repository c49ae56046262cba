// Stand-in for Unity's engine (UnityEngine.SceneManagement): SceneManager, and Application's
// LoadLevel calls. A load destroys the objects not kept by DontDestroyOnLoad and hands the scene
// name to EngineHost.SceneLoader, which builds the scene's objects.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.LoadScene(sceneName); }
    }
}

namespace UnityEngine
{
    public static partial class Application
    {
        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.LoadScene(levelName); }
    }
}
