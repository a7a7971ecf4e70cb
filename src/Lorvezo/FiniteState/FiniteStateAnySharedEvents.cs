/*
 * Raises configured shared events when one finite state is entered or exited. OnEnable validates
 * each entry and subscribes its Invoke, OnDisable removes those subscriptions, and Start validates
 * the entries again.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.FiniteState
{
    public class FiniteStateAnySharedEvents : MonoBehaviour
    {
        [SerializeField, NonNull]
        private FiniteState state;
        
        [SerializeField]
        private AnySharedEventInvocation[] onEnterState = new AnySharedEventInvocation[0];
        [SerializeField]
        private AnySharedEventInvocation[] onExitState = new AnySharedEventInvocation[0];
    
        private void Start()
        {
            for (int i = 0; i < onEnterState.Length; i++) {
                onEnterState[i].Validate();
            }
            
            for (int i = 0; i < onExitState.Length; i++) {
                onExitState[i].Validate();
            }
        }

        private void OnEnable()
        {
            for (int i = 0; i < onEnterState.Length; i++) {
                onEnterState[i].Validate();
                // Each method group makes a new delegate, but delegate removal compares target and
                // method, so OnDisable still removes these. If the state is active, the enter
                // events fire here at once.
                state.OnEnterState += onEnterState[i].Invoke;
            }

            for (int i = 0; i < onExitState.Length; i++) {
                onExitState[i].Validate();
                state.OnExitState += onExitState[i].Invoke;
            }
        }

        private void OnDisable()
        {
            for(int i = 0;  i < onEnterState.Length; i++) {
                state.OnEnterState -= onEnterState[i].Invoke;
            }

            for (int i = 0; i < onExitState.Length; i++) {
                state.OnExitState -= onExitState[i].Invoke;
            }
        }
    }
}
