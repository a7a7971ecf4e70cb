// Stand-in for Unity's UnityEngine.SceneManagement: a scene is a named container of root objects,
// built by what the host registers for its name (stand-in only, since scene files are not written).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal bool isLoaded = true;
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        /// <summary>Null for an object that belongs to no scene (a prefab asset).</summary>
        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene scene && scene.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneUtility
    {
        /// <summary>The registered scenes, in registration order, as paths of scene files.</summary>
        public static string GetScenePathByBuildIndex(int buildIndex) => $"Assets/Scenes/{SceneManager.BuildScenes[buildIndex]}.unity";
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Action> pendingOperations = new List<Action>();
        private static SceneData activeScene;
        private static SceneData loadingScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>Where a new GameObject lands: the scene being built, else the active one.</summary>
        internal static SceneData NewObjectScene => loadingScene ?? activeScene;

        static SceneManager() => Reset();

        internal static void Reset()
        {
            scenes.Clear();
            builders.Clear();
            pendingOperations.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeScene = new SceneData { name = "Main" };
            scenes.Add(activeScene);
        }

        /// <summary>Stand-in only: what loading the named scene builds, as its scene file would. It is then part of the build.</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        internal static List<string> BuildScenes => builders.Keys.ToList();

        public static int sceneCount => scenes.Count;
        public static int sceneCountInBuildSettings => builders.Count;
        public static Scene GetActiveScene() => new Scene(activeScene);
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));

        internal static IEnumerable<GameObject> Roots(SceneData scene) =>
            EngineLoop.gameObjects.Where(g => g.transform.parent == null && g.ownScene == scene).ToList();

        /// <summary>
        /// Loads at once, building the scene, unloading the others in Single mode and raising
        /// sceneLoaded before returning, whereas Unity's LoadScene completes the load in the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

        /// <summary>Loads during the next frame, then completes.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (builders.ContainsKey(sceneName)) return Enqueue(() => Load(sceneName, mode));
            Load(sceneName, mode);
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        /// <summary>Unloads during the next frame; null when the scene is not loaded or is the last one.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var data = scenes.FirstOrDefault(s => scene == new Scene(s));
            if (data == null || scenes.Count == 1)
            {
                Debug.LogWarning($"Scene '{scene.name}' can't be unloaded: it is not loaded or is the last loaded scene.");
                return null;
            }
            return Enqueue(() => Unload(data));
        }

        private static AsyncOperation Enqueue(Action operation)
        {
            var asyncOperation = new AsyncOperation();
            pendingOperations.Add(() =>
            {
                operation();
                asyncOperation.Complete();
            });
            return asyncOperation;
        }

        internal static void RunPendingOperations()
        {
            var operations = pendingOperations.ToList();
            pendingOperations.Clear();
            operations.ForEach(o => o());
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            var scene = new SceneData { name = sceneName, isLoaded = false };
            scenes.Add(scene);
            loadingScene = scene;
            try
            {
                build();
            }
            finally
            {
                loadingScene = null;
            }
            if (mode == LoadSceneMode.Single)
            {
                scenes.Where(s => s != scene).ToList().ForEach(Unload);
                activeScene = scene;
            }
            EngineLoop.ChangeHierarchy(Roots(scene), () => scene.isLoaded = true);
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        private static void Unload(SceneData scene)
        {
            if (!scenes.Contains(scene)) return;
            var roots = Roots(scene);
            EngineLoop.ChangeHierarchy(roots, () => scene.isLoaded = false);
            foreach (var root in roots) Object.DestroyImmediate(root);
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.First();
            sceneUnloaded?.Invoke(new Scene(scene));
        }
    }
}
