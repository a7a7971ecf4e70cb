/*
 * Keeps this GameObject shown while the listed states are entered and hides it when one of them
 * exits. Awake subscribes to every state and hides the object when none is active. OnDestroy
 * unsubscribes.
 */
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public class MultipleEnableWithFiniteState : MonoBehaviour
    {
        [SerializeField]
        private FiniteState[] states;

        private void OnEnterState() => gameObject.SetActive(true);
        private void OnExitState() => gameObject.SetActive(false);

        private void Awake()
        {
            if(states == null) {
                return;
            }

            for (int i = 0; i < states.Length; i++) {
                FiniteState state = states[i];
                // Adding the enter handler activates the object immediately if this state is
                // already active.
                state.OnEnterState += OnEnterState;
                state.OnExitState += OnExitState;
            }

            // Hides the object unless a listed state is active.
            if (!System.Array.Exists(states, state => state.IsActive)) {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (states == null) {
                return;
            }
            
            for (int i = 0; i < states.Length; i++) {
                FiniteState state = states[i];
                state.OnEnterState -= OnEnterState;
                state.OnExitState -= OnExitState;
            }
        }
    }
}
