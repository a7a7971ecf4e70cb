/*
 * Sets PhaseTooltipBehaviour.Interactable by the same rule InteractableByStateAndTutorial applies
 * to a button: true while any listed state is active, or while the tutorial state is active and
 * the current tutorial step is listed. Reload and Reset follow the enter and exit events of those
 * states; OnEnable subscribes them and OnDisable removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class PhaseTooltipBehaviourByStateAndTutorial : MonoBehaviour
    {
        [SerializeField] [NonNull] private List<FiniteState.FiniteState> interactableInStates = new List<FiniteState.FiniteState>();
        [SerializeField] [NonNull] private List<TutorialEnums.Step> interactableInTutorial = new List<TutorialEnums.Step>();
        [SerializeField] [NonNull] private FiniteState.FiniteState tutorialState;
        [SerializeField] [NonNull] private TutorialSystem tutorialSystem;
        [SerializeField] [NonNull] private PhaseTooltipBehaviour phaseTooltipBehaviour;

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

        /// <summary>
        /// Runs on exit of any watched state, even if another listed state is still active, and
        /// holds until the next enter event calls Reload.
        /// </summary>
        private void Reset()
        {
            phaseTooltipBehaviour.Interactable = false;
        }
        
        [ContextMenu("Reload")]
        private void Reload()
        {
            phaseTooltipBehaviour.Interactable =
                interactableInStates.Any(s => s.IsActive)
                || (tutorialState.IsActive && interactableInTutorial.Contains(tutorialSystem.CurrentStep));
        }
    }
}
