/*
 * Fills the placeable-on-tile tooltip with the icon of the goal's prefab.
 */
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class PlaceableOnTileGoalTooltip : GoalTooltip
	{
		[SerializeField] [NonNull] private Image icon1;

		protected override void _Reload(GoalDefinition goalDefinition)
		{
			icon1.sprite = goalDefinition.Prefab.Icon;
		}
	}
}
