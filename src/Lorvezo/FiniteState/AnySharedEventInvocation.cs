/*
 * Describes one shared event to raise, and which stored value it carries. The type field picks the
 * value, and the generic Invoke casts the event to SharedEvent<T> of that value's type.
 */
using System;
using Lorvezo.Primitives.Events;
using UnityEngine;

namespace Lorvezo.FiniteState
{
    /// <summary>
    /// One shared event to raise, with the value it carries for the value kinds.
    /// </summary>
    [Serializable]
    public class AnySharedEventInvocation
    {
        [SerializeField]
        private AnySharedEventInvocationType type;
        [SerializeField]
        private SharedEvent sharedEvent;
        [SerializeField]
        private bool booleanValue;
        [SerializeField]
        private float floatValue;
        [SerializeField]
        private int integerValue;
        [SerializeField]
        private string stringValue;

        /// <summary>
        /// The value type the event must carry; null for Empty.
        /// </summary>
        private Type ValueType => type switch {
            AnySharedEventInvocationType.Boolean => typeof(bool),
            AnySharedEventInvocationType.Float => typeof(float),
            AnySharedEventInvocationType.Integer => typeof(int),
            AnySharedEventInvocationType.String => typeof(string),
            _ => null
        };

        /// <summary>
        /// Only logs, and Invoke still runs afterwards. Choosing Float with an event that is a
        /// SharedEvent&lt;int&gt; fails the generic type check and logs the second error.
        /// </summary>
        public void Validate()
        {
            if (sharedEvent == null) {
                Debug.LogError("[Finite State] Shared event invocation missing an assigned event!");
            }
            else if (ValueType != null && !typeof(SharedEvent<>).MakeGenericType(ValueType).IsInstanceOfType(sharedEvent)) {
                Debug.LogError($"[Finite State] Shared event '{sharedEvent.name}' does not carry a {type} value!");
            }
        }

        /// <summary>
        /// Empty, and any undefined enum value, fall to the parameterless Invoke. A missing event
        /// is skipped.
        /// </summary>
        public void Invoke()
        {
            switch (type) {
                case AnySharedEventInvocationType.Boolean: Invoke(booleanValue); break;
                case AnySharedEventInvocationType.Float: Invoke(floatValue); break;
                case AnySharedEventInvocationType.Integer: Invoke(integerValue); break;
                case AnySharedEventInvocationType.String: Invoke(stringValue); break;
                default: sharedEvent?.Invoke(); break;
            }
        }

        /// <summary>
        /// If the event is not a SharedEvent&lt;T&gt; of the chosen value type, the cast gives null
        /// and nothing is raised.
        /// </summary>
        private void Invoke<T>(T value) => (sharedEvent as SharedEvent<T>)?.Invoke(value);
    }
}
