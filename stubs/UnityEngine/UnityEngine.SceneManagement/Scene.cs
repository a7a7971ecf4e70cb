// Stand-in for Unity's UnityEngine.SceneManagement: a scene is a named container of root objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal bool isLoaded = true;
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        /// <summary>Null for an object that belongs to no scene (a prefab asset).</summary>
        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            var scene = data;
            return EngineLoop.gameObjects.Where(g => g.transform.parent == null && g.ownScene == scene).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene scene && scene.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData ActiveSceneData { get; private set; }

        internal static void Reset()
        {
            scenes.Clear();
            ActiveSceneData = new SceneData { name = "Main" };
            scenes.Add(ActiveSceneData);
        }

        static SceneManager() => Reset();

        public static int sceneCount => scenes.Count;
        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));
    }
}
