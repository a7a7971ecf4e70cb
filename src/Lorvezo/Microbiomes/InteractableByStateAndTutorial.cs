/*
 * Enables a button while any listed state is active, or while the tutorial state is active and the
 * tutorial's current step is listed. OnEnable hooks Reload and Reset to the enter and exit events
 * of the tutorial state and of every listed state, and OnDisable unhooks them. Leaving any of
 * those states disables the button until the next enter event runs Reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    public class InteractableByStateAndTutorial : MonoBehaviour
    {
        [SerializeField] [NonNull] private List<FiniteState.FiniteState> interactableInStates = new List<FiniteState.FiniteState>();
        [SerializeField] [NonNull] private List<TutorialEnums.Step> interactableInTutorial = new List<TutorialEnums.Step>();
        
        [SerializeField] [NonNull] private FiniteState.FiniteState tutorialState;
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;
        [SerializeField] [NonNull] private Button button;

        private void OnEnable()
        {
            tutorialState.OnEnterState += Reload;
            tutorialState.OnExitState += Reset;
            interactableInStates.ForEach(fs =>
            {
                fs.OnEnterState += Reload;
                fs.OnExitState += Reset;
            });
        }

        private void OnDisable()
        {
            tutorialState.OnEnterState -= Reload;
            tutorialState.OnExitState -= Reset;
            interactableInStates.ForEach(fs =>
            {
                fs.OnEnterState -= Reload;
                fs.OnExitState -= Reset;
            });
        }

        private void Reset()
        {
            button.interactable = false;
            button.onClick.RemoveListener(OnClickInTutorial);
        }
        
        /// <summary>
        /// Also runnable from the inspector's context menu.
        /// </summary>
        [ContextMenu("Reload")]
        private void Reload()
        {
            var interactableBecauseOfTutorial = tutorialState.IsActive && interactableInTutorial.Contains(tutorialSystem.CurrentStep);
            button.interactable = interactableInStates.Any(s => s.IsActive) || interactableBecauseOfTutorial;
            // In the tutorial case a click also completes the current tutorial step; Reset removes
            // that listener again.
            if (interactableBecauseOfTutorial)
            {
                button.onClick.AddListener(OnClickInTutorial);
            }
        }
        
        private void OnClickInTutorial()
        {
            tutorialSystem.CompletedStep();
        }
    }
}
