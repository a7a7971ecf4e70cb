// Stand-in for the Unity player loop: the host drives frames through EngineLoop (stand-in-only API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine: the host (the example and the tests) runs frames with Frame.
    /// Script messages are found by name on the most derived declaring type and called as Unity does.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Forgets every object and scene and starts time again: a fresh player.</summary>
        public static void Reset()
        {
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            assets.Clear();
            pendingDestroys.Clear();
            Time.Reset();
            SceneManager.Reset();
            Application.isEditor = Application.isMobilePlatform = Application.isConsolePlatform = Application.hasQuit = false;
            InputSystem.InputUpdate.Reset();
        }

        /// <summary>Runs one frame: pending Starts, Update, coroutines, LateUpdate, then deferred Destroys.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            InputSystem.InputUpdate.Frame();
            SceneManager.RunPendingOperations();
            RunStarts();
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled) Send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList()) coroutine.Resume();
            foreach (var animator in Object.FindObjectsOfType<Animator>())
            {
                if (animator.enabled) animator.Advance(Time.deltaTime);
            }
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled) Send(behaviour, "LateUpdate");
            }
            var destroys = pendingDestroys.ToList();
            pendingDestroys.Clear();
            destroys.ForEach(Object.DestroyImmediate);
        }

        /// <summary>Runs frames until the condition holds; returns how many ran. Throws past maxFrames.</summary>
        public static int FramesUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            var frames = 0;
            for (; !condition(); frames++)
            {
                if (frames >= maxFrames) throw new TimeoutException($"Condition not met within {maxFrames} frames.");
                Frame(deltaTime);
            }
            return frames;
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (var i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>
        /// An asset as the player loads it: what the editor authored and saved (author) is in place
        /// before Awake and OnEnable run.
        /// </summary>
        public static T LoadAsset<T>(Action<T> author) where T : ScriptableObject =>
            (T)ScriptableObject.Create(typeof(T), asset => author((T)asset));

        /// <summary>A GameObject that belongs to no scene: a prefab asset. Its scripts get no messages.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.ownScene = null;
            return prefab;
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = behaviours.Where(b => !b.started && b.isActiveAndEnabled).ToList()).Count > 0)
            {
                foreach (var behaviour in pending)
                {
                    if (behaviour.started || !behaviour.isActiveAndEnabled) continue;
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        internal static void DeferDestroy(Object obj)
        {
            if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        /// <summary>Applies a change to a hierarchy, then sends the messages of each object whose activity changed.</summary>
        internal static void ChangeHierarchy(GameObject root, Action change) => ChangeHierarchy(new[] { root }, change);

        internal static void ChangeHierarchy(IEnumerable<GameObject> roots, Action change)
        {
            var before = roots.SelectMany(r => r.Subtree()).Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (g, wasActive) in before)
            {
                if (!g.destroyed && g.activeInHierarchy != wasActive) g.components.ToList().ForEach(Activate);
            }
        }

        /// <summary>Brings a script's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Activate(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.destroyed) return;
            if (!behaviour.gameObject.activeInHierarchy)
            {
                coroutines.FindAll(c => c.owner == behaviour).ForEach(c => c.Stop());
                if (!behaviour.onEnabled) return;
                behaviour.onEnabled = false;
                Send(behaviour, "OnDisable");
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            var shouldBeEnabled = behaviour.isActiveAndEnabled;
            if (shouldBeEnabled == behaviour.onEnabled) return;
            behaviour.onEnabled = shouldBeEnabled;
            if (shouldBeEnabled && !behaviours.Contains(behaviour)) behaviours.Add(behaviour);
            Send(behaviour, shouldBeEnabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>Sends OnDisable and OnDestroy as a component is destroyed.</summary>
        internal static void Release(Component component, bool wasActive)
        {
            component.destroyed = true;
            if (!(component is MonoBehaviour behaviour)) return;
            coroutines.FindAll(c => c.owner == behaviour).ForEach(c => c.Stop());
            behaviours.Remove(behaviour);
            if (behaviour.onEnabled && wasActive) Send(behaviour, "OnDisable");
            behaviour.onEnabled = false;
            if (behaviour.awoken) Send(behaviour, "OnDestroy");
        }

        /// <summary>
        /// Calls a parameterless message declared on the most derived type that has one; exceptions
        /// are logged. A message that returns an IEnumerator (Start) runs as a coroutine.
        /// </summary>
        internal static void Send(Object target, string message)
        {
            var method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                if (method.Invoke(target, null) is System.Collections.IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return messages[(type, message)] = found;
        }
    }
}
