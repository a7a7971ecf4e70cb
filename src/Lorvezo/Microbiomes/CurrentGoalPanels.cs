/*
 * Shows the active state's first goal in one of four HUD panels and manages the tooltip that
 * explains it. InitializeLevel loads the tooltip for the goal's type and may open it in listed
 * tutorial steps. Reload opens the panel for the goal type, closes the other three and writes the
 * current progress. Clicks toggle the tooltip only in listed tutorial steps. Opening starts a
 * coroutine that closes the tooltip on a later click, and closing can complete the current
 * tutorial step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.Panels;
using Lorvezo.UIUtils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NonSerializedAttribute = System.NonSerializedAttribute;

namespace Lorvezo.Microbiomes
{
	public class CurrentGoalPanels : MonoBehaviour, IPointerClickHandler
	{
		[Header("Settings")]
		[SerializeField] private List<TutorialEnums.Step>   openTooltipIf        = new List<TutorialEnums.Step>();
		[SerializeField] private List<TutorialEnums.Step>   advanceTutorialIfClosed = new List<TutorialEnums.Step>();
		[SerializeField] private List<TutorialEnums.Step>   interactableIn       = new List<TutorialEnums.Step>();
		[Header("References")]
		[SerializeField] [NonNull] private StateManager       stateManager;
		[SerializeField] [NonNull] private TutorialSystem    tutorialSystem;
		[Header("More Than")]
		[SerializeField] [NonNull] private Panel      moreThanPanel;
		[SerializeField] [NonNull] private Image   moreThan1Image;
		[SerializeField] [NonNull] private Image   moreThan2Image;
		[SerializeField] [NonNull] private TMP_Text moreThan1Text;
		[SerializeField] [NonNull] private TMP_Text moreThan2Text;
		[SerializeField] [NonNull] private MoreOfOneThanAnotherGoalTooltip moreOfOneThanAnotherGoalTooltip;
		[Header("Target")]
		[SerializeField] [NonNull] private Panel      targetPanel;
		[SerializeField] [NonNull] private Image   targetImage;
		[SerializeField] [NonNull] private TMP_Text targetText;
		[SerializeField] [NonNull] private PlaceableOnTileGoalTooltip placeableOnTileGoalTooltip;
		[Header("Produce")]
		[SerializeField] [NonNull] private Panel      producePanel;
		[SerializeField] [NonNull] private Image   produceImage;
		[SerializeField] [NonNull] private TMP_Text produceText;
		[SerializeField] [NonNull] private TargetNumberOfPlaceableGoalTooltip targetNumberOfPlaceableGoalTooltip;
		[Header("One Kind")]
		[SerializeField] [NonNull] private Panel oneKindPanel;
		[SerializeField] [NonNull] private Image oneKindImage;
		[SerializeField] [NonNull] private LocalisedTmpText oneKind1Text;
		[SerializeField] [NonNull] private OnlyOneKindOfPlaceableGoalTooltip onlyOneKindOfPlaceableGoalTooltip;
		/// <summary>
		/// Handle of the close-on-click coroutine started by OpenTooltip, kept so CloseTooltip can
		/// stop it.
		/// </summary>
		[NonSerialized] private Coroutine waitUntilNextClick;

		/// <summary>
		/// Goes through CloseTooltip, so a reset during a step listed in advanceTutorialIfClosed
		/// also calls CompletedStep.
		/// </summary>
		public void Reset()
		{
			CloseTooltip();
		}

		// Initialized once per level
		public void InitializeLevel()
		{
			// Zero or several goals only warn here; with zero goals the First call below throws
			// InvalidOperationException.
			if (stateManager.ActiveState.Goals.Count != 1) {
				Debug.LogWarning("There is not exactly one goal, CurrentGoalPanel will display the first.");
			}
			var goal = stateManager.ActiveState.Goals.First();
			// Only the tooltip for this goal's type is reloaded; the other three keep their
			// earlier contents.
			switch (goal.Definition.Type) {
				case GoalType.TargetNumberOfPlaceables: targetNumberOfPlaceableGoalTooltip.Reload(goal.Definition); break;
				case GoalType.OnlyOneKindOfPlaceable:   onlyOneKindOfPlaceableGoalTooltip.Reload(goal.Definition);  break;
				case GoalType.MoreOfOneThanAnother:     moreOfOneThanAnotherGoalTooltip.Reload(goal.Definition);    break;
				case GoalType.PlaceableOnTile:          placeableOnTileGoalTooltip.Reload(goal.Definition);         break;
				default: throw new ArgumentOutOfRangeException();
			}
			if (openTooltipIf.Contains(tutorialSystem.CurrentStep)) {
				OpenTooltip();
			}
		}

		public void Reload()
		{
			// Each branch closes the panels of the other three goal types before opening its own,
			// so only its own panel is left open.
			var goal = stateManager.ActiveState.Goals.First();
			switch (goal.Definition.Type) {
				case GoalType.TargetNumberOfPlaceables:
					moreThanPanel.Close();
					targetPanel.Close();
					oneKindPanel.Close();
					producePanel.Open();
					produceImage.sprite = goal.Definition.Prefab.Icon;
					// Progress reads as current count over target, e.g. 3 placed of a target of 5
					// shows 3/5.
					produceText.text = $"{stateManager.ActiveState.CountPlaceablesOfPrefab(goal.Definition.Prefab)}/{goal.Definition.TargetNumber}";
					break;
				case GoalType.OnlyOneKindOfPlaceable: {
					moreThanPanel.Close();
					targetPanel.Close();
					producePanel.Close();
					oneKindPanel.Open();
					oneKindImage.sprite = goal.Definition.Prefab.Icon;
					// Counts what still breaks the goal: elements, or non-destroyed fragments,
					// whose prefab differs from the goal prefab and is not in PrefabsToIgnore.
					// E.g. four elements, two of the goal prefab, one ignored and one other, gives
					// 1. The prefab's runtime type picks which list is scanned; any other type
					// throws.
					var count = goal.Definition.Prefab switch {
						ElementView ev => stateManager.ActiveState.ElementStates.Count(es => es.ElementPrefab != ev && !goal.Definition.PrefabsToIgnore.Contains(es.ElementPrefab)),
						FragmentView fv => stateManager.ActiveState.NotDestroyedFragmentStates.Count(fs => fs.FragmentPrefab != fv && !goal.Definition.PrefabsToIgnore.Contains(fs.FragmentPrefab)),
						_ => throw new ArgumentException("definition.prefab type not recognised"),
					};
					oneKind1Text.SetArgs(count.ToString());
					break;
				}
				case GoalType.MoreOfOneThanAnother:
					targetPanel.Close();
					producePanel.Close();
					oneKindPanel.Close();
					moreThanPanel.Open();
					moreThan1Image.sprite = goal.Definition.Prefab.Icon;
					moreThan2Image.sprite = goal.Definition.OtherPrefab.Icon;
					// The two raw counts are shown side by side, goal prefab first; no comparison
					// is made here.
					moreThan1Text.text = stateManager.ActiveState.CountPlaceablesOfPrefab(goal.Definition.Prefab).ToString();
					moreThan2Text.text = stateManager.ActiveState.CountPlaceablesOfPrefab(goal.Definition.OtherPrefab).ToString();
					break;
				case GoalType.PlaceableOnTile:
					moreThanPanel.Close();
					producePanel.Close();
					oneKindPanel.Close();
					targetPanel.Open();
					targetImage.sprite = goal.Definition.Prefab.Icon;
					// Count the steps from the tiles holding this prefab to the target tile
					var goalTileStates = stateManager.ActiveState.TileStates.Where(ts =>
							ts.NotDestroyedElementState?.ElementPrefab == goal.Definition.Prefab ||
							ts.NotDestroyedFragmentStates.Any(fs => fs.FragmentPrefab == goal.Definition.Prefab))
						.ToArray();
					// Stays 0 when no tile holds the prefab, or when a holding tile is already the
					// target tile.
					var number = 0;
					if(goalTileStates.Any()) {
						// Seeds the walk with every holding tile at once, so the result is
						// measured from the nearest of them; the set ignores tiles reached twice.
						var walked = new HashSet<TileView.TileState>(goalTileStates);
						// A pass that reaches no new tile ends the walk, as on a board in separate
						// parts.
						var walkedBefore = 0;
						// The loop also ends once every tile has been walked. The condition is
						// tested after a pass, so a pass that reaches the target there still
						// counts, and an unreached target leaves the number of passes made so far.
						do {
							// Checked before each expansion, so number counts the passes needed
							// until some walked tile's TilePrefab equals TargetTile.
							if(walked.Any(_ => _.TilePrefab == goal.Definition.TargetTile)) {
								break;
							}
							walkedBefore = walked.Count;
							// ToArray takes a snapshot because adding to a HashSet while
							// enumerating it throws.
							walked.ToArray().SelectMany(ts => ts.Neighbours).ForEach(ts => walked.Add(ts));
							// Trace: prefab on A, A next to B, B next to target T; the first pass
							// adds B (1), the second adds T (2), and the next check breaks,
							// showing 2.
							number++;
						} while(walked.Count > walkedBefore && walked.Count < stateManager.ActiveState.TileStates.Count);
					}
					targetText.text = number.ToString();
					break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Clicks outside the steps listed in interactableIn are ignored.
			if (interactableIn.Contains(tutorialSystem.CurrentStep)) {
				if (IsTooltipOpen) {
					CloseTooltip();
				}
				else {
					OpenTooltip();
				}
			}
		}

		/// <summary>
		/// True if any of the four tooltips is open, not only the one for the current goal type.
		/// </summary>
		private bool IsTooltipOpen => targetNumberOfPlaceableGoalTooltip.IsOpen || onlyOneKindOfPlaceableGoalTooltip.IsOpen || moreOfOneThanAnotherGoalTooltip.IsOpen || placeableOnTileGoalTooltip.IsOpen;
		/// <summary>
		/// Closes all four tooltips whatever the goal type, may complete the tutorial step, then
		/// stops any pending close-on-click coroutine.
		/// </summary>
		private void CloseTooltip()
		{
			targetNumberOfPlaceableGoalTooltip.Close();
			onlyOneKindOfPlaceableGoalTooltip.Close();
			moreOfOneThanAnotherGoalTooltip.Close();
			placeableOnTileGoalTooltip.Close();
			// Runs on every call, even when no tooltip was open, so each close during a listed
			// step calls CompletedStep.
			if (advanceTutorialIfClosed.Contains(tutorialSystem.CurrentStep)) {
				tutorialSystem.CompletedStep();
			}
			if (waitUntilNextClick != null) {
				StopCoroutine(waitUntilNextClick);
			}
		}

		private void OpenTooltip()
		{
			// The guard stops a second open from starting another coroutine and overwriting the
			// stored handle.
			if (!IsTooltipOpen) {
				// Hands CloseTooltip to ClickUtils.WaitUntilNextClick as its callback before the
				// tooltip opens.
				waitUntilNextClick = StartCoroutine(ClickUtils.WaitUntilNextClick(CloseTooltip));
				switch (stateManager.ActiveState.Goals.First().Definition.Type) {
					case GoalType.TargetNumberOfPlaceables: targetNumberOfPlaceableGoalTooltip.Open(); break;
					case GoalType.OnlyOneKindOfPlaceable:   onlyOneKindOfPlaceableGoalTooltip.Open(); break;
					case GoalType.MoreOfOneThanAnother:    moreOfOneThanAnotherGoalTooltip.Open(); break;
					case GoalType.PlaceableOnTile:    placeableOnTileGoalTooltip.Open(); break;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
