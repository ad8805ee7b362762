// Stand-in written for this project: plays the part of Unity's scene manager so the game's scripts build and run outside the engine. It is not Unity.

namespace UnityEngine.SceneManagement;

public struct Scene {
    public string name { get; internal set; }
}

public static class SceneManager {
    public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
    public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
}
