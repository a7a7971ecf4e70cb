/*
 * Pairs several finite states with their own enter and exit UnityEvents through serialized
 * Listener entries. OnEnable subscribes each entry and OnDisable unsubscribes it. Each entry's
 * Active flag decides whether its events are invoked.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Lorvezo.FiniteState
{
    public class MultipleFiniteStateEvents : MonoBehaviour
    {
        /// <summary>
        /// One state with its own pair of events. It subscribes its private handlers so they can be
        /// removed again by Unsubscribe.
        /// </summary>
        [Serializable]
        protected class Listener {
            /// <summary>
            /// Set by the owning component from activeInHierarchy; while false, both handlers
            /// return without invoking.
            /// </summary>
            public bool Active;
            
            [SerializeField]
            private FiniteState state;
            [SerializeField]
            private UnityEvent onEnterState;
            [SerializeField]
            private UnityEvent onExitState;

            public void Subscribe()
            {
                if (state == null) {
                    return;
                }

                state.OnEnterState += OnEnterState;
                state.OnExitState += OnExitState;
            }

            public void Unsubscribe()
            {
                if (state == null) {
                    return;
                }

                state.OnEnterState -= OnEnterState;
                state.OnExitState -= OnExitState;
            }

            private void OnEnterState()
            {
                // The UnityEvent fields may be unassigned, so each is null-checked before use.
                if (!Active || onEnterState == null) {
                    return;
                }
                onEnterState.Invoke();
            }

            private void OnExitState()
            {
                if (!Active || onExitState == null) {
                    return;
                }
                onExitState.Invoke();
            }
        }

        [SerializeField]
        private Listener[] listeners;

        private void OnEnable()
        {
            // Every entry is subscribed and its Active flag refreshed in the same pass.
            for (int i = 0; i < listeners.Length; i++) {
                listeners[i].Subscribe();
                // Set after Subscribe. The immediate call that the enter accessor makes for an
                // active state sees the flag's previous value.
                listeners[i].Active = gameObject.activeInHierarchy;
            }
        }

        private void OnDisable()
        {
            // Handlers are removed first, so any later state change no longer reaches this entry.
            for (int i = 0; i < listeners.Length; i++) {
                listeners[i].Unsubscribe();
                listeners[i].Active = gameObject.activeInHierarchy;
            }
        }
    }
}
