/*
 * Ties one tile to the tutorial steps. On each Reload the tile is interactable only in the listed
 * steps, and selecting it completes the current step. In the listed deselect steps the tile is
 * also deselected. Reset makes the tile interactable again.
 */
using System;
using System.Collections.Generic;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
  public class TileViewInTutorialStep : MonoBehaviour
  {
    #region SERIALIZABLE_FIELDS

    [Header("References")]
    [SerializeField]
    [NonNull]
    private TileView tileView;

    [SerializeField]
    [NonNull]
    private TutorialSystem tutorialSystem;

    [Header("Settings")]
    [SerializeField]
    private List<TutorialEnums.Step> interactableIn = new List<TutorialEnums.Step>();

    [SerializeField]
    private List<TutorialEnums.Step> deselectedIn = new List<TutorialEnums.Step>();

    #endregion
    #region MUTUAL_APIS_METHODS

    /// <summary>
    /// Subscribes only when the tile is interactable, after dropping a subscription from an
    /// earlier step. OnSelected unsubscribes itself, so one selection completes the step once.
    /// </summary>
    public void Reload()
    {
      tileView.Interactable = interactableIn.Contains(tutorialSystem.CurrentStep);
      tileView.OnSelectedE -= OnSelected;
      if (tileView.Interactable)
      {
        tileView.OnSelectedE += OnSelected;
      }

      // Deselection does not depend on interactability, so a step can both lock the tile and clear
      // its selection.
      if (deselectedIn.Contains(tutorialSystem.CurrentStep))
      {
        tileView.Deselected();
      }
    }

    public void Reset()
    {
      // Reload attaches OnSelected only when the tile is interactable, so this guard matches that
      // rule.
      if (tileView.Interactable)
      {
        tileView.OnSelectedE -= OnSelected;
      }

      // After Reset the tile stays selectable with no step handler attached.
      tileView.Interactable = true;
    }

    #endregion
    #region PRIVATE_METHODS

    private void OnSelected()
    {
      Debug.Log("TileViewInTutorialStep.OnSelected: tutorialSystem.CompletedStep()");
      tileView.OnSelectedE -= OnSelected;
      tutorialSystem.CompletedStep();
    }

    #endregion
  }
}
