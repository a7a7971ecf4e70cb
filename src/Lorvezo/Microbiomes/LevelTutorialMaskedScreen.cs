/*
 * Drives a masked tutorial screen, one configuration per tutorial step. Reload finds the
 * configuration whose Step matches tutorialSystem.CurrentStep, and LoadConfig opens the tutorial
 * panel, opens and closes the configured panels and wires the continue button. Progress is driven
 * by events: only the last panel in each list is watched, and its open or close completion (or a
 * button click followed by the opened panels closing) ends in tutorialSystem.CompletedStep().
 * currentConfig is the state that loading and the handlers share. Each path that completes the
 * step sets it back to null, and any handler that finds it null logs a warning and stops.
 */
using System;
using System.Linq;
using Lorvezo.Internal.NonNull;
using Lorvezo.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Lorvezo.Microbiomes
{
  /// <summary>
  /// Scriptable screen for tutorial level.
  /// </summary>
  public class LevelTutorialMaskedScreen : MonoBehaviour
  {
    #region SERIALIZABLE_FIELDS

    [Header("References")]
    [SerializeField]
    [NonNull]
    private TutorialSystem tutorialSystem;

    [SerializeField]
    [NonNull]
    private Panels.Panel tutorialPanelScreen;

    [Header("Settings")]
    [SerializeField]
    private System.Collections.Generic.List<TutorialMaskedScreenConfiguration> configurations
      = new System.Collections.Generic.List<TutorialMaskedScreenConfiguration>();

    #endregion
    #region UNSERIALIZED_FIELDS

    [NonSerialized]
    private TutorialMaskedScreenConfiguration currentConfig;

    #endregion
    #region PUBLIC_APIS_METHODS

    public void Reload()
    {
      // SingleOrDefault throws InvalidOperationException if two configurations share the current
      // step. With no match, nothing is loaded and currentConfig keeps its previous value.
      TutorialMaskedScreenConfiguration config
        = configurations.SingleOrDefault(c => c.Step == tutorialSystem.CurrentStep);
      if (config != null)
      {
        LoadConfig(config);
      }
    }

    #endregion
    #region PRIVATE_METHODS

    private void LoadConfig(TutorialMaskedScreenConfiguration configuration)
    {
      tutorialPanelScreen.Open();
      // Stored before any handler is attached or any panel opened, because every handler reads
      // currentConfig and stops with a warning when it is null.
      currentConfig = configuration;
      if (configuration.ContinueButton != null)
      {
        currentConfig.ContinueButton.interactable = false;
        // RemoveAllListeners drops listeners added at runtime, so reloading the same step does not
        // attach OnContinueButtonClicked twice. The button stays disabled until OnOpenCompleted
        // enables it.
        currentConfig.ContinueButton.onClick.RemoveAllListeners();
        configuration.ContinueButton.onClick.AddListener(
          OnContinueButtonClicked
        );
      }

      if (configuration.PanelsToOpen.Any()
        )
      {
        // Only the last panel to open is watched, and its open completion stands for the whole
        // list. The handler is attached before Open is called so the completion is not missed.
        configuration.panelToOpenWithEvent = configuration.PanelsToOpen.Last();
        configuration.panelToOpenWithEvent.ResetOnOpenCompleteE();
        configuration.panelToOpenWithEvent.OnOpenCompleteE += OnOpenCompleted;

        configuration.PanelsToOpen
          .ForEach(p => p.Open());
      }

      if (configuration.PanelsToClose.Any()
        )
      {
        // As with the opened panels, only the last closed panel's completion is watched; a handler
        // from an earlier load is removed first.
        configuration.panelToCloseWithEvent = configuration.PanelsToClose.Last();
        configuration.panelToCloseWithEvent.OnCloseCompleteE -= OnCloseCompletedFromList;
        configuration.panelToCloseWithEvent.OnCloseCompleteE += OnCloseCompletedFromList;

        configuration.PanelsToClose
          .ForEach(p => p.Close());
      }

      // With neither list there is no completion event to wait for, so a ContinueAutomatically
      // step completes here at once.
      if (configuration.PanelsToClose.None()
        && configuration.PanelsToOpen.None()
        && configuration.ContinueAutomatically)
      {
        tutorialSystem.CompletedStep();
        currentConfig = null;
      }
    }

    #endregion
    #region EVENT_HANDLERS

    private void OnContinueButtonClicked()
    {
      // Clicks while this component is inactive or disabled are ignored and leave the listener
      // attached.
      if (!isActiveAndEnabled)
      {
        return;
      }

      if (currentConfig == null)
      {
        Debug.LogWarning("LevelTutorialMaskedScreen.OnContinueButtonClicked: currentConfig == null");
        return;
      }

      if (currentConfig.ContinueButton != null)
      {
        currentConfig.ContinueButton.onClick.RemoveListener(OnContinueButtonClicked);
        currentConfig.ContinueButton.interactable = false;
      }

      // The step completes only after the opened panels finish closing. The handler goes on the
      // watched last panel before the closes start.
      if (currentConfig.panelToOpenWithEvent != null)
      {
        currentConfig.panelToOpenWithEvent.OnCloseCompleteE += OnCloseCompletedByButton;
      }

      currentConfig.PanelsToOpen
        .ForEach(p => p.Close());
    }

    private void OnCloseCompletedFromList()
    {
      if (currentConfig == null)
      {
        Debug.LogWarning("LevelTutorialMaskedScreen.OnCloseCompletedFromList: currentConfig == null");
        return;
      }

      currentConfig.panelToCloseWithEvent.OnCloseCompleteE -= OnCloseCompletedFromList;

      // Without ContinueAutomatically, closing the listed panels completes nothing by itself.
      if (currentConfig.ContinueAutomatically)
      {
        Debug.Log("LevelTutorialMaskedScreen.OnCloseCompletedFromList: tutorialSystem.CompletedStep()");
        tutorialSystem.CompletedStep();
        currentConfig = null;
      }
    }

    private void OnCloseCompletedByButton()
    {
      if (currentConfig == null)
      {
        Debug.LogWarning("LevelTutorialMaskedScreen.OnCloseCompletedByButton: currentConfig == null");
        return;
      }

      currentConfig.panelToOpenWithEvent.OnCloseCompleteE -= OnCloseCompletedByButton;
      Debug.Log("LevelTutorialMaskedScreen.OnCloseCompletedByButton: tutorialSystem.CompletedStep()");
      tutorialSystem.CompletedStep();
      currentConfig = null;
    }

    private void OnOpenCompleted()
    {
      if (currentConfig == null)
      {
        Debug.LogWarning("LevelTutorialMaskedScreen.OnOpenCompleted: currentConfig == null");
        return;
      }

      currentConfig.panelToOpenWithEvent.OnOpenCompleteE -= OnOpenCompleted;

      // A button takes precedence: it is enabled now, and completion waits for its click. Only
      // when there is no button does ContinueAutomatically finish the step here.
      if (currentConfig.ContinueButton != null)
      {
        currentConfig.ContinueButton.interactable = true;
      }
      else if (currentConfig.ContinueAutomatically)
      {
        Debug.Log("LevelTutorialMaskedScreen.OnOpenCompleted: tutorialSystem.CompletedStep()");
        tutorialSystem.CompletedStep();
        currentConfig = null;
      }
    }

    #endregion
    #region UTILITIES

    [ContextMenu("OnValidate")]
    private void OnValidate()
    {
      // Flags a None step, and any configuration with no panels and no automatic continue, since
      // LoadConfig would then never reach CompletedStep.
      if (configurations.Any(c => c.Step == TutorialEnums.Step.None)
        || configurations.Any(c
          => c.PanelsToOpen.None()
            && c.PanelsToClose.None()
            && !c.ContinueAutomatically))
      {
        Debug.LogError(
          $"Configurations on LevelTutorialScreen on {transform.GetPath()} " +
          $"must not contain TutorialEnums.Step.None or empty panels list."
        );
      }

      configurations.ForEach(c =>
      {
        if (c.ContinueAutomatically && c.ContinueButton != null)
        {
          Debug.LogError("Both ContinueAutomatically and ContinueButton != null, this will lead to errors.");
        }

        // The button is enabled only in OnOpenCompleted, which is attached only when PanelsToOpen
        // has entries. Without them the button stays non-interactable.
        if (c.PanelsToOpen.Count == 0 && c.ContinueButton != null)
        {
          Debug.LogError("Both PanelsToOpen.Count == 0 && ContinueButton != null, this will lead to errors.");
        }

        if (c.ContinueAutomatically && c.PanelsToClose.Any() && c.PanelsToOpen.Any())
        {
          Debug.LogError(
            "c.ContinueAutomatically && c.PanelsToClose.Any() && c.PanelsToOpen.Any(), " +
            "this will lead to errors."
          );
        }
      });
    }

    #endregion
  }
}
