// Stand-in for the Unity engine: scene loading. There is one scene, the one the start gave Engine.Load;
// loading it again (at the end of the frame) destroys every object and builds it anew.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestReload();
        }
    }
}
