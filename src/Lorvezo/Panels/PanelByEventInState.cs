/*
 * Opens a panel when any listed shared event fires while one of the listed states is active.
 * Entering a listed state adds OnEvent as a listener to every event, and exiting removes those
 * listeners and closes the panel.
 */
using System.Collections.Generic;
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Events;
using UnityEngine;

using Panel = Lorvezo.Panels.Panel;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Panels
{
    public class PanelByEventInState : MonoBehaviour
    {
        [SerializeField] List<State> states = new List<State>();
        [SerializeField] List<SharedEvent> events = new List<SharedEvent>();
        [SerializeField] [NonNull] Panel panel;

        /// <summary>
        /// Only the state callbacks are hooked here. Event listeners are added on the next entry
        /// into a listed state.
        /// </summary>
        void OnEnable()
        {
            states.ForEach(s => s.OnEnterState += OnEnterState);
            states.ForEach(s => s.OnExitState += OnExitState);
        }

        void OnDisable()
        {
            states.ForEach(s => s.OnEnterState -= OnEnterState);
            states.ForEach(s => s.OnExitState -= OnExitState);
            // Stops listening while disabled; enabling in a listed state listens again at once.
            events.ForEach(e => e.RemoveListener(OnEvent));
        }

        void OnExitState()
        {
            events.ForEach(e => e.RemoveListener(OnEvent));
            panel.Close();
        }

        void OnEnterState()
        {
            events.ForEach(e => e.AddListener(OnEvent));
        }

        void OnEvent()
        {
            panel.Open();
        }
    }
}
