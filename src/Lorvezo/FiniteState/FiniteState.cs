/*
 * A shared asset that records whether a state is active and keeps lists of enter and exit
 * listeners. EnterState and ExitState set the flag and notify the listeners. Locked is only stored
 * here, for others to read.
 */
using System;
using UnityEngine;

namespace Lorvezo.FiniteState
{
    [CreateAssetMenu(menuName = "Lorvezo/Finite State/State", fileName = "NewFiniteState", order = 0)]
    public class FiniteState : ScriptableObject
    {
        /// <summary>
        /// A listener added while the state is active is called immediately, so late subscribers
        /// still see the current state.
        /// </summary>
        public event Action OnEnterState {
            add {
                localEnterState += value;
                if (IsActive) {
                    value();
                }
            }
            remove => localEnterState -= value;
        }
        public event Action OnExitState {
            add => localExitState += value;
            remove => localExitState -= value;
        }

        public bool IsActive {
            get;
            protected set;
        }
        
        public bool Locked {
            get;
            protected set;
        }

        public void Lock() =>
            Locked = true;

        public void Unlock() =>
            Locked = false;

        public void EnterState()
        {
            IsActive = true;
            localEnterState?.Invoke();
        }

        public void ExitState()
        {
            IsActive = false;
            localExitState?.Invoke();
        }

        /// <summary>
        /// Listeners are cleared before ExitState runs, so no exit listener hears this exit.
        /// </summary>
        public void ResetState()
        {
            localEnterState = null;
            localExitState = null;
            ExitState();
        }
        
        /// <summary>
        /// When Unity disables the asset, the listeners and the active flag are cleared.
        /// </summary>
        private void OnDisable() => ResetState();

        private Action localEnterState;
        private Action localExitState;
    }
}
