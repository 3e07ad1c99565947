// Stand-in for Unity's API: SceneManager. The scenes are the builders registered with the Player, in
// build-index order; a load happens between frames.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Player.ActiveScene;

        public static void LoadScene(string sceneName) => Player.RequestLoad(Player.IndexOf(sceneName));

        public static void LoadScene(int sceneBuildIndex) => Player.RequestLoad(sceneBuildIndex);
    }
}
