/*
 * Settings for one tutorial step: the step, its continue button, the panels to open and close, and
 * whether to continue automatically.
 */
using System;
using System.Collections.Generic;
using Lorvezo.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// What LevelTutorialMaskedScreen shows for one tutorial step.
    /// </summary>
    [Serializable]
    public class TutorialMaskedScreenConfiguration
    {
        [SerializeField]
        private TutorialEnums.Step step;
        [SerializeField]
        private Button continueButton;
        /// <summary>
        /// The lists start empty rather than null, so they can be iterated without a null check.
        /// </summary>
        [SerializeField]
        private List<Panel> panelsToOpen = new List<Panel>();
        [SerializeField]
        private List<Panel> panelsToClose = new List<Panel>();
        [SerializeField]
        private bool continueAutomatically;

        /// <summary>
        /// The panels whose completion LevelTutorialMaskedScreen waits for, set while the step runs.
        /// </summary>
        [NonSerialized]
        public Panel panelToOpenWithEvent;
        /// <summary>
        /// NonSerialized keeps these out of the asset, so they start null on each load and hold
        /// only values set at run time.
        /// </summary>
        [NonSerialized]
        public Panel panelToCloseWithEvent;

        public TutorialEnums.Step Step => step;
        public Button ContinueButton => continueButton;
        public List<Panel> PanelsToOpen => panelsToOpen;
        public List<Panel> PanelsToClose => panelsToClose;
        public bool ContinueAutomatically => continueAutomatically;
    }
}
