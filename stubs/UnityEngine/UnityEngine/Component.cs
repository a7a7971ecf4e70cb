// Stand-in for Unity's Component, Behaviour and the RequireComponent attribute.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        /// <summary>
        /// Read-only here, unlike Unity, where Component.tag can also be set and changes the
        /// GameObject's tag.
        /// </summary>
        public string tag => owner.tag;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            EngineLoop.Release(this, owner.activeInHierarchy);
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour && owner.activeInHierarchy) EngineLoop.Activate(behaviour);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && owner.activeInHierarchy;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Unity also has constructors taking two or three types (m_Type1, m_Type2); this stub
        /// takes one.
        /// </summary>
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}
