// Stand-in for Unity's GameObject: components in added order, activation, scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only the members shown are here; Unity's GameObject also has Find, CompareTag and
    /// SendMessage.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>The scene of a root object; null for a prefab asset. Children use their root's.</summary>
        internal SceneData ownScene;
        private bool active = true;
        private readonly HashSet<Type> addingTypes = new HashSet<Type>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownScene = SceneManager.NewObjectScene;
            EngineLoop.gameObjects.Add(this);
            AddComponentInternal(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;

        public bool activeInHierarchy => !destroyed && active &&
            (transform.parent == null ? ownScene != null && ownScene.isLoaded : transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(transform.root.gameObject.ownScene);

        public void SetActive(bool value)
        {
            if (active == value) return;
            EngineLoop.ChangeHierarchy(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Required components are added first; two that require each other are added once each.</summary>
        public Component AddComponent(Type componentType)
        {
            addingTypes.Add(componentType);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var required = require.m_Type0;
                if (!addingTypes.Contains(required) && GetComponent(required) == null) AddComponent(required);
            }
            addingTypes.Remove(componentType);
            return AddComponentInternal(componentType);
        }

        private Component AddComponentInternal(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType) && components.Count > 0)
            {
                if (!componentType.IsInstanceOfType(transform)) transform.ReplaceWith((Transform)Activator.CreateInstance(componentType, true));
                return transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            Serialized.FillDefaults(component);
            components.Add(component);
            if (activeInHierarchy) EngineLoop.Activate(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object first, then its children depth first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Subtree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Subtree(bool includeInactive = true)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var g in Subtree().Reverse().ToList())
            {
                var wasActive = g.activeInHierarchy;
                foreach (var component in g.components.ToList()) EngineLoop.Release(component, wasActive);
                g.destroyed = true;
                EngineLoop.gameObjects.Remove(g);
            }
            transform.parent?.children.Remove(transform);
        }
    }
}
