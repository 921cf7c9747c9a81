// Stand-in for the game engine's scene management: scenes are named builders registered by the host.
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public bool IsValid() => data != null && data.loaded;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.loadedScenes.Count;
        public static Scene GetSceneAt(int index) => new Scene { data = Engine.loadedScenes[index] };
        public static Scene GetActiveScene() => new Scene { data = Engine.activeScene };
        public static Scene GetSceneByName(string name) => new Scene { data = Engine.loadedScenes.FirstOrDefault(s => s.name == name) };

        // The scene is valid and counted at once and built at the start of the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode == LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Single);

        // Its objects are destroyed at the next frame.
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            Engine.UnloadScene(scene.data);
            return new AsyncOperation();
        }
    }
}
