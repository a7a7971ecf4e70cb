/*
 * Fills the target-number tooltip with the goal prefab's icon and passes TargetNumber as the
 * text's argument, e.g. 5 for a goal of five.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class TargetNumberOfPlaceableGoalTooltip : GoalTooltip
	{
		[SerializeField] [NonNull] private Image            icon1;
		[SerializeField] [NonNull] private LocalisedTmpText text;

		protected override void _Reload(GoalDefinition goalDefinition)
		{
			icon1.sprite = goalDefinition.Prefab.Icon;
			text.SetArgs(goalDefinition.TargetNumber);
		}
	}
}
