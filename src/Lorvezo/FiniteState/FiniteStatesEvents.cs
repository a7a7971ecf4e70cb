/*
 * Invokes one pair of UnityEvents when any of the listed finite states is entered or exited. Awake
 * subscribes and OnDestroy unsubscribes.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.Events;

namespace Lorvezo.FiniteState
{
	public class FiniteStatesEvents : MonoBehaviour
	{
		[SerializeField, NonNull]
		private FiniteState[] states = new FiniteState[0];
		[SerializeField]
		private UnityEvent onEnterState;
		[SerializeField]
		private UnityEvent onExitState;

		private void Awake()
		{
			for (int i = 0; i < states.Length; i++) {
				// The method group is bound to the same UnityEvent instance, so the matching
				// removal in OnDestroy finds it.
				states[i].OnEnterState += onEnterState.Invoke;
				states[i].OnExitState += onExitState.Invoke;
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < states.Length; i++) {
				states[i].OnEnterState -= onEnterState.Invoke;
				states[i].OnExitState -= onExitState.Invoke;
			}
		}
	}
}
