/*
 * Toggles a tooltip panel and a shared indicator flag on click. Opening needs Interactable,
 * completes any tutorial step in progress and waits for the next click anywhere to close again; an
 * open panel closes on click whatever Interactable is.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using Lorvezo.Primitives.Variables;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorvezo.Microbiomes
{
    public class PhaseTooltipBehaviour : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] [NonNull] private Panel tooltipPanel;
        [SerializeField] private DynamicBoolean showIndicators;
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;

        public bool Interactable { get; set; }

        /// <summary>
        /// Only the indicator flag is cleared; an open panel stays open.
        /// </summary>
        public void Reset()
        {
            showIndicators.Value = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (tooltipPanel.IsOpen)
            {
                tooltipPanel.Close();
                showIndicators.Value = false;
            }
            else if (Interactable)
            {
                if (tutorialSystem.CurrentStep != TutorialEnums.Step.None)
                {
                    tutorialSystem.CompletedStep();
                }

                tooltipPanel.Open();
                showIndicators.Value = true;
                StartCoroutine(ClickUtils.WaitUntilNextClick(OnClickAnywhere));
            }
        }

        private void OnClickAnywhere()
        {
            tooltipPanel.Close();
            showIndicators.Value = false;
        }
    }
}
