/*
 * Shows this GameObject while one finite state is active and hides it otherwise. Awake subscribes
 * an activate action and a deactivate action, and OnDestroy removes them.
 */
using System;
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public class EnableWithFiniteState : MonoBehaviour
    {
        public FiniteState state;
        
        /// <summary>
        /// Stored in fields so that the same delegate instances can be removed in OnDestroy.
        /// </summary>
        private Action onEnter;
        private Action onExit;
        
        private void Awake()
        {
            if(state == null) {
                return;
            }

            onEnter = () => gameObject.SetActive(true);
            onExit = () => gameObject.SetActive(false);
            
            state.OnEnterState += onEnter;
            state.OnExitState += onExit;
            
            // Adding the enter handler above already activates the object for an active state, so
            // only the inactive case needs handling here.
            if (!state.IsActive) {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (state == null) {
                return;
            }

            state.OnEnterState -= onEnter;
            state.OnExitState -= onExit;
        }
    }
}
