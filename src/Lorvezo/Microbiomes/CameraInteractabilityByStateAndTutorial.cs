/*
 * Decides whether the camera may be dragged or zoomed, based on finite-state transitions and the
 * current tutorial step. States in fullyInteractableIn unlock both actions, but only while no
 * tutorial step is active, and leaving those states locks the camera again. Entering the tutorial
 * state applies the entry for the current step. If that entry allows any action, the component
 * waits for a camera action to end after a drag or zoom and then reports the step completed once.
 * The camera starts locked at Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// One entry per tutorial step; configs should hold at most one entry for each step, because
    /// the lookup uses SingleOrDefault, which throws on duplicates.
    /// </summary>
    [Serializable]
    public class CameraInteractabilityByStateAndTutorialEntry
    {
        [SerializeField]
        private TutorialEnums.Step step;

        [SerializeField]
        private bool draggable;

        [SerializeField]
        private bool zoomable;

        public TutorialEnums.Step Step => step;
        public bool Draggable => draggable;
        public bool Zoomable => zoomable;
    }

    public class CameraInteractabilityByStateAndTutorial : MonoBehaviour
    {
        [SerializeField, NonNull]
        private CameraController cameraController = null!;

        [SerializeField, NonNull]
        private TutorialSystem tutorialSystem = null!;

        [SerializeField]
        private List<FiniteState.FiniteState> fullyInteractableIn = null!;

        [SerializeField]
        private List<CameraInteractabilityByStateAndTutorialEntry> configs = null!;

        [SerializeField, NonNull]
        private FiniteState.FiniteState tutorialStep = null!;

        /// <summary>
        /// Set by camera events at any time and cleared whenever a tutorial step is loaded, so only
        /// actions after the load count.
        /// </summary>
        [NonSerialized] 
        private bool zoomed = false;
        
        [NonSerialized] 
        private bool dragged = false;

        private void Start()
        {
            SetNotInteractable();
        }

        private void OnEnable()
        {
            fullyInteractableIn.ForEach(fs =>
            {
                fs.OnEnterState += SetFullyInteractable;
                fs.OnExitState += SetNotInteractable;
            });

            tutorialStep.OnEnterState += ReloadInTutorialStep;
            tutorialStep.OnExitState += SetNotInteractable;

            cameraController.OnDragged += OnDragged;
            cameraController.OnZoomed += OnZoomed;
        }

        private void OnDragged()
        {
            dragged = true;
        }
        
        private void OnZoomed()
        {
            zoomed = true;
        }

        private void OnDisable()
        {
            fullyInteractableIn.ForEach(fs =>
            {
                fs.OnEnterState -= SetFullyInteractable;
                fs.OnExitState -= SetNotInteractable;
            });

            tutorialStep.OnEnterState -= ReloadInTutorialStep;
            tutorialStep.OnExitState -= SetNotInteractable;
            cameraController.OnDragged -= OnDragged;
            cameraController.OnZoomed -= OnZoomed;
            // Also drops any pending wait for a camera action.
            cameraController.OnCameraActionEnd -= CameraActionEnd;
        }

        private void ReloadInTutorialStep()
        {
            // With no matching entry, the controller's current settings stay as they are and
            // nothing is awaited.
            var entry = configs.SingleOrDefault(c => c.Step == tutorialSystem.CurrentStep);
            if (entry != null)
            {
                cameraController.Zoomable = entry.Zoomable;
                cameraController.Draggable = entry.Draggable;
                zoomed = false;
                dragged = false;
                
                // A step that allows neither action cannot be completed through this component.
                if (entry.Draggable || entry.Zoomable)
                    cameraController.OnCameraActionEnd += CameraActionEnd;
            }
        }

        private void CameraActionEnd()
        {
            // A press released without any drag or zoom leaves the subscription in place, so the
            // wait goes on.
            if (zoomed || dragged)
            {
                // Unsubscribes before completing so the step is completed only once.
                cameraController.OnCameraActionEnd -= CameraActionEnd;
                tutorialSystem.CompletedStep();
            }
        }

        /// <summary>
        /// Also stops waiting for a camera action, so a step left without one is not completed later.
        /// </summary>
        private void SetNotInteractable()
        {
            cameraController.Zoomable = false;
            cameraController.Draggable = false;
            cameraController.OnCameraActionEnd -= CameraActionEnd;
        }

        private void SetFullyInteractable()
        {
            if (tutorialSystem.CurrentStep is TutorialEnums.Step.None)
            {
                cameraController.Zoomable = true;
                cameraController.Draggable = true;
            }
        }
    }
}
