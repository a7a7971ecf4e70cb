using System;
using UnityEngine;

namespace Lorvezo.Primitives.Events
{
    /// <summary>
    /// Asset-level event channel: whoever holds the asset can raise it or listen to it.
    /// </summary>
    [CreateAssetMenu(menuName = "Lorvezo/Primitives/Shared Event", fileName = "NewSharedEvent")]
    public class SharedEvent : ScriptableObject
    {
        private Action listeners;

        public void Invoke() => listeners?.Invoke();

        public void AddListener(Action listener) => listeners += listener;

        public void RemoveListener(Action listener) => listeners -= listener;
    }
}
