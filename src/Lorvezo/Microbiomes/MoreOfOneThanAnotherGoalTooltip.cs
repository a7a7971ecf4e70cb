/*
 * Fills the more-of-one-than-another tooltip with two icons, Prefab first and OtherPrefab second.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class MoreOfOneThanAnotherGoalTooltip : GoalTooltip
	{
		[SerializeField] [NonNull] private Image icon1;
		[SerializeField] [NonNull] private Image icon2;

		protected override void _Reload(GoalDefinition goalDefinition)
		{
			icon1.sprite = goalDefinition.Prefab.Icon;
			icon2.sprite = goalDefinition.OtherPrefab.Icon;
		}
	}
}
