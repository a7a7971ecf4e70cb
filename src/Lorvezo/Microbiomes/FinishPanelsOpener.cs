/*
 * Fires levelSucceeded or levelFailed at most once per Reset, the first time Reload sees all goals
 * completed or any goal impossible. Success is checked first, and an undecided level leaves it
 * armed.
 */
using System;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using Lorvezo.Primitives.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class FinishPanelsOpener : MonoBehaviour
	{
		[SerializeField] [NonNull] private SharedEvent levelFailed;
		[SerializeField] [NonNull] private SharedEvent levelSucceeded;
		[SerializeField] [NonNull] private StateManager stateManager;
		/// <summary>
		/// Latch set after either event fires; only Reset clears it.
		/// </summary>
		[NonSerialized] private bool once = false;
		public void Reload()
		{
			if (!once) {
				if (stateManager.ActiveState.AllGoalsCompleted) {
					levelSucceeded.Invoke();
					once = true;
				}else if (stateManager.ActiveState.AnyGoalImpossible) {
					levelFailed.Invoke();
					once = true;
				}
			}
		}

		public void Reset()
		{
			once = false;
		}
	}
}
