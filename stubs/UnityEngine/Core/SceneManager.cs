// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not available here).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
