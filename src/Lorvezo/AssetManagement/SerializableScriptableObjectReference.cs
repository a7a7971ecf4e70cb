using System;
using UnityEngine;

namespace Lorvezo.AssetManagement
{
    /// <summary>
    /// A serializable reference to a ScriptableObject asset.
    /// </summary>
    [Serializable]
    public class SerializableScriptableObjectReference<T> where T : ScriptableObject
    {
        [SerializeField]
        private T value;

        public SerializableScriptableObjectReference(T value) => this.value = value;

        public T Value => value;
    }
}
