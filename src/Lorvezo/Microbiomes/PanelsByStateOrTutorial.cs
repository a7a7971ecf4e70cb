/*
 * Opens and closes a fixed set of panels as finite states change. Entering any listed state opens
 * every panel and leaving it closes them all. Entering the tutorial state opens them only when the
 * tutorial's current step is listed, and leaving it closes them. Subscriptions are added in
 * OnEnable and removed one for one in OnDisable.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
  public class PanelsByStateOrTutorial : MonoBehaviour
  {
    #region SERIALIZABLE_FIELDS

    [SerializeField]
    private System.Collections.Generic.List<Panels.Panel> panels = new System.Collections.Generic.List<Panels.Panel>();

    [SerializeField]
    [NonNull]
    private FiniteState.FiniteState tutorialState;

    [SerializeField]
    private System.Collections.Generic.List<FiniteState.FiniteState> openOnStates = new System.Collections.Generic.List<FiniteState.FiniteState>();

    [SerializeField]
    [NonNull]
    private TutorialSystem tutorialSystem;

    [SerializeField]
    private System.Collections.Generic.List<TutorialEnums.Step> openOnSteps = new System.Collections.Generic.List<TutorialEnums.Step>();

    #endregion
    #region USED_APIS_METHODS

    void OnValidate()
    {
      panels.ValidateNonEmpty();
      panels.ValidateNoNullEntries();

      openOnStates.ValidateNoNullEntries();
      openOnSteps.ValidateNoNullEntries();

      // Without listed states or steps nothing ever calls OpenPanels, so the panels stay as the
      // scene left them.
      if (openOnStates.None() && openOnSteps.None())
      {
        Debug.LogError($"{nameof(PanelsByStateOrTutorial)} on {transform.GetPath()} never opens its panels.");
      }
    }

    #endregion
    #region PRIVATE_METHODS

    private void OpenPanels()
    {
      panels.ForEach(p => p.Open());
    }

    private void ClosePanels()
    {
      panels.ForEach(p => p.Close());
    }

    #endregion
    #region EVENT_HANDLERS

    private void OnEnable()
    {
      foreach (FiniteState.FiniteState state in openOnStates)
      {
        state.OnEnterState += OpenPanels;
        state.OnExitState += ClosePanels;
      }

      tutorialState.OnEnterState += ReloadTutorialState;
      // Leaving the tutorial state closes every panel whatever the step, including panels a listed
      // state opened.
      tutorialState.OnExitState += ClosePanels;
    }

    private void ReloadTutorialState()
    {
      // The step is checked only when the tutorial state is entered. A step change while inside
      // that state opens nothing.
      if (openOnSteps.Contains(tutorialSystem.CurrentStep))
      {
        OpenPanels();
      }
    }

    private void OnDisable()
    {
      foreach (FiniteState.FiniteState state in openOnStates)
      {
        state.OnEnterState -= OpenPanels;
        state.OnExitState -= ClosePanels;
      }

      tutorialState.OnEnterState -= ReloadTutorialState;
      tutorialState.OnExitState -= ClosePanels;
    }

    #endregion
  }
}
