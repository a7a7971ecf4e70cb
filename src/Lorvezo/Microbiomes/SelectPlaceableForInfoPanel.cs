/*
 * Shows this button's element in the info panel through a shared value on click, or clears it if
 * it is already shown. Selectable, AdvanceTutorial and Deselectable are set by
 * PlaceableButtonInteractability. They decide whether a click selects, whether it completes the
 * tutorial step, and whether it waits for the next click in order to deselect.
 */
using System;
using Lorvezo.Internal.NonNull;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    public class SelectPlaceableForInfoPanel : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] [NonNull] private AvailableElementButton availableElementButton;
        [SerializeField] [NonNull] private SharedPlaceableObject sharedPlaceableForInfo;
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;
        [SerializeField] [NonNull] private RectTransform panelIfClickedOnToKeepOpen;
        
        public bool Selectable { get; set; }
        public bool Deselectable { get; set; }
        public bool AdvanceTutorial { get; set; }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Cancels any pending next-click wait so repeated clicks never leave two waiters.
            StopAllCoroutines();
            if (sharedPlaceableForInfo.Value == availableElementButton.Content.Prefab)
            {
                Deselect();
            }
            else
            {
                if (Selectable)
                {
                    sharedPlaceableForInfo.Value = availableElementButton.Content.Prefab;
                }

                if (AdvanceTutorial)
                {
                    tutorialSystem.CompletedStep();
                }

                if (Deselectable)
                {
                    StartCoroutine(ClickUtils.WaitUntilNextClick(Deselected));
                }
            }
        }

        /// <summary>
        /// Receives the position of the next click. A click inside the rect of
        /// panelIfClickedOnToKeepOpen keeps the selection and waits for another click; any other
        /// click deselects. Nothing happens if another element has been selected since.
        /// </summary>
        private void Deselected(Vector2 pos)
        {
            if (sharedPlaceableForInfo.Value == availableElementButton.Content.Prefab)
            {
                var localPoint = (Vector2)panelIfClickedOnToKeepOpen.InverseTransformPoint(pos);
                if (panelIfClickedOnToKeepOpen.rect.Contains(localPoint))
                {
                    StartCoroutine(ClickUtils.WaitUntilNextClick(Deselected));
                }
                else
                {
                    Deselect();
                }
            }
        }

        public void Deselect()
        {
            sharedPlaceableForInfo.Value = null;
        }
    }
}
