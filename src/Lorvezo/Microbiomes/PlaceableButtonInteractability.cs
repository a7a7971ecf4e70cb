/*
 * Sets how an element button can be used: clicked, dragged out for placing, or selected for the
 * info panel. Reload gives full interaction while any state in interactableIn is active.
 * Otherwise, during the tutorial, the configurations entry for this button's prefab and the
 * current step decides, and in any other state all interaction is off. AvailableElementButton
 * calls Reload when it reloads and SetFullyNotInteractable when it resets.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    public class PlaceableButtonInteractability : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] [NonNull] private FiniteState.FiniteState tutorialState;
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;
        [SerializeField] [NonNull] private Button button;
        [SerializeField] [NonNull] private AvailableElementButton availableElementButton;
        [SerializeField] [NonNull] private DragPlaceableForPlacing dragPlaceableForPlacing;
        [SerializeField] [NonNull] private SelectPlaceableForInfoPanel selectPlaceableForInfoPanel;

        [Header("Settings")]
        [SerializeField] private List<FiniteState.FiniteState> interactableIn = new List<FiniteState.FiniteState>();
        [SerializeField] private List<PlaceableButtonInteractabilityEntry> configurations = new List<PlaceableButtonInteractabilityEntry>();
        
        public void Reload()
        {
            if (interactableIn.Any(fs => fs.IsActive))
            {
                SetFullyInteractable();
            }
            else if (tutorialState.IsActive)
            {
                ReloadTutorialInteractability();
            }
            else
            {
                SetFullyNotInteractable();
            }
        }

        private void ReloadTutorialInteractability()
        {
            // When any entry names the current step as DeselectAt, the info panel selection is
            // cleared, whatever prefab this button holds.
            if (configurations.Any(c => c.DeselectAt == tutorialSystem.CurrentStep))
            {
                selectPlaceableForInfoPanel.Deselect();
            }
            
            // SingleOrDefault throws if two entries share this prefab and step, so each such pair
            // may appear at most once.
            var interactability = configurations
                .SingleOrDefault(c => c.PlaceableObject == availableElementButton.Content.Prefab && c.Step == tutorialSystem.CurrentStep);
            if (interactability != null)
            {
                button.interactable = true;
                dragPlaceableForPlacing.Dragable = interactability.Draggable;
                selectPlaceableForInfoPanel.Selectable = interactability.Selectable;
                selectPlaceableForInfoPanel.AdvanceTutorial = interactability.Selectable;
                // Deselectable stays false during the tutorial, so selecting never arms the wait
                // for a next click that would deselect.
                selectPlaceableForInfoPanel.Deselectable = false;
            }
            else
            {
                SetFullyNotInteractable();
            }
        }

        public void SetFullyNotInteractable()
        {
            button.interactable = false;
            dragPlaceableForPlacing.Dragable = false;
            selectPlaceableForInfoPanel.Selectable = false;
            selectPlaceableForInfoPanel.Deselectable = false;
            selectPlaceableForInfoPanel.AdvanceTutorial = false;
        }

        /// <summary>
        /// Leaves AdvanceTutorial at its previous value.
        /// </summary>
        private void SetFullyInteractable()
        {
            button.interactable = true;
            dragPlaceableForPlacing.Dragable = true;
            selectPlaceableForInfoPanel.Selectable = true;
            selectPlaceableForInfoPanel.Deselectable = true;
        }
    }
}
