/*
 * Drives the end-of-level button: Reload opens its panel and shows the open sprite once the level
 * is decided, and a click reports success or failure through shared events.
 */
using System;
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using Lorvezo.Primitives.Events;
using UnityEngine;
using UnityEngine.UI;
using NonSerializedAttribute = System.NonSerializedAttribute;

namespace Lorvezo.Microbiomes
{
	public class FinishButton : MonoBehaviour
	{
		[SerializeField] [NonNull] private SharedEvent levelFailed;
		[SerializeField] [NonNull] private SharedEvent levelSucceeded;
		[SerializeField] [NonNull] private StateManager stateManager;
		[SerializeField] [NonNull] private Button        button;
		[SerializeField] [NonNull] private Panel         panel;
		[SerializeField] [NonNull] private Sprite        openSprite;
		[SerializeField] [NonNull] private Sprite        closedSprite;
		[SerializeField] [NonNull] private Image         buttonSprite;
		[SerializeField] [NonNull] private FiniteState.FiniteState placement;

		[ContextMenu("Reload")]
		public void Reload()
		{
			// True when the level is decided either way; the panel and sprite follow this, while
			// clicking also needs the placement state active.
			var levelDecided = stateManager.ActiveState.AllGoalsCompleted || stateManager.ActiveState.AnyGoalImpossible;
			panel.SetOpen(levelDecided);
			buttonSprite.sprite = levelDecided ? openSprite: closedSprite;
			button.interactable = placement.IsActive && levelDecided;
		}

		/// <summary>
		/// OnClick is added on enable and removed on disable, so re-enabling never registers it
		/// twice.
		/// </summary>
		private void OnEnable()                                                                            { button.onClick.AddListener(OnClick); }
		private void OnDisable()                                                                           { button.onClick.RemoveListener(OnClick); }
		private void OnClick() {
			// Success needs every goal completed. Any other state, including one where a goal is
			// impossible, reports failure, and if both flags hold, success wins.
			if (stateManager.ActiveState.AllGoalsCompleted) {
				levelSucceeded.Invoke();
			}
			else {
				levelFailed.Invoke();
			}
		}
	}
}
