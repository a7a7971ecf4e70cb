/*
 * Base for the four goal tooltips. Its visibility members pass through to mainPanel, and Reload
 * picks the timing panel before the subclass fills its own icons and text.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.Panels;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
	public abstract class GoalTooltip : MonoBehaviour
	{
		[SerializeField] [NonNull] private Panel            mainPanel;
		[SerializeField] [NonNull] private Panel            asapPanel;
		[SerializeField] [NonNull] private Panel            afterNPanel;
		[SerializeField] [NonNull] private LocalisedTmpText afterNText;

		public bool IsOpen => mainPanel.IsOpen;
		public void Close() => mainPanel.Close();
		public void Toggle() => mainPanel.Toggle();
		public void Open() => mainPanel.Open();

		public void Reload(GoalDefinition goalDefinition)
		{
			// -1 shows the as-soon-as-possible panel. Any other value, 0 included, shows the
			// after-N panel with that number as its argument, e.g. 3.
			if (goalDefinition.AfterTurns == -1) {
				asapPanel.Open();
				afterNPanel.Close();
			}
			else {
				asapPanel.Close();
				afterNPanel.Open();
				afterNText.SetArgs(goalDefinition.AfterTurns);
			}
			_Reload(goalDefinition);
		}

		protected abstract void _Reload(GoalDefinition goalDefinition);
	}
}
