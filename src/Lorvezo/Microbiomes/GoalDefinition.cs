/*
 * Describes one level goal as serialized settings and evaluates it against a LevelView.LevelState
 * through the nested GoalState. Each GoalType uses its own subset of fields: a target count, an
 * ignore list, a second prefab or a target tile, and OnValidate logs when other fields are set.
 * InitialState creates an uncompleted GoalState, and SetCompleted re-evaluates it until it first
 * becomes true. IsImpossible reports a goal still open after its turn limit, and an AfterTurns of
 * -1 means there is no limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes {
	[Serializable]
	public class GoalDefinition {

		/// <summary>
		/// Last turn on which the goal can still be met; IsImpossible and SetCompleted both treat
		/// -1 as no limit.
		/// </summary>
		[SerializeField] [NonEmpty]
		private int afterTurns = default;
		
		[SerializeField] [NonNull]
		private PlaceableObject prefab = default!;

		[SerializeField]
		private GoalType type = default;

		[SerializeField]
		private int targetNumber = default;

		[SerializeField]
		private PlaceableObject otherPrefab = default!;
		
		[SerializeField]
		private List<PlaceableObject> prefabsToIgnore = new List<PlaceableObject>();

		[SerializeField]
		private TileView targetTile = default!;
		
		public GoalType Type => type;
		public int AfterTurns => afterTurns;
		public PlaceableObject Prefab => prefab;
		public int TargetNumber => targetNumber;
		public PlaceableObject OtherPrefab => otherPrefab;
		public List<PlaceableObject> PrefabsToIgnore => prefabsToIgnore;
		public TileView TargetTile => targetTile;

		/// <summary>
		/// Only logs warnings and errors, so a mismatched setting does not block the asset; a type
		/// outside the four cases throws ArgumentOutOfRangeException.
		/// </summary>
		public void OnValidate() {
			switch (type) {
				case GoalType.TargetNumberOfPlaceables:
					if (targetNumber == 0) {
						Debug.LogWarning("Set Goal Type to TargetNumberOfElements and targetNumber is 0 - be sure this is what you want.");
					}
					if (prefabsToIgnore.Any() || otherPrefab != null || targetTile != null) {
						Debug.LogError("Set Goal Type to TargetNumberOfElements but settings other than targetNumber are set.");
						return;
					}
					break;
				case GoalType.OnlyOneKindOfPlaceable:
					if (targetNumber != 0 || otherPrefab != null || targetTile != null) {
						Debug.LogError("Set Goal Type to OnlyOneKindOfElement but settings other than prefabsToIgnore are set.");
						return;
					}
					break;
				case GoalType.MoreOfOneThanAnother:
					// Both prefabs must have the same runtime type, for example two ElementView
					// prefabs or two FragmentView prefabs.
					if (otherPrefab == null || otherPrefab.GetType() != prefab.GetType()) {
						Debug.LogError("Set Goal Type to MoreOfOneThanAnother but otherPrefab is null or does not share type with prefab.");
					}
					if (prefabsToIgnore.Any() || targetNumber != 0 || targetTile != null) {
						Debug.LogError("Set Goal Type to MoreOfOneThanAnother but settings other than otherPrefab are set.");
						return;
					}
					break;
				case GoalType.PlaceableOnTile:
					if (targetTile == null) {
						Debug.LogError("Set Goal Type to ElementOnTile but targetTile is null.");
					}
					if (prefabsToIgnore.Any() || targetNumber != 0 || otherPrefab != null) {
						Debug.LogError("Set Goal Type to ElementOnTile but settings other than targetTile are set.");
						return;
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		public GoalState InitialState() {
			return new GoalState(this);
		}
		
		/// <summary>
		/// Represents a goal and whether it is completed in a particular game state.
		/// </summary>
		public class GoalState {
			private bool completed;
			/// <summary>
			/// The copy constructor shares this definition reference rather than cloning it.
			/// </summary>
			private readonly GoalDefinition definition;

			public bool Completed => completed;

			public GoalDefinition Definition => definition;

			/// <summary>
			/// Example: with AfterTurns 5 and TurnCounter 6 an unfinished goal is impossible; with
			/// AfterTurns -1 it never is.
			/// </summary>
			public bool IsImpossible(LevelView.LevelState state) {
				return !completed && definition.AfterTurns != -1 && definition.AfterTurns < state.TurnCounter;
			}
			
			public GoalState(GoalDefinition goalDefinition) {
				definition = goalDefinition;
			}
			
			public GoalState(GoalState goalState) {
				completed = goalState.completed;
				definition = goalState.definition;
			}

			public void SetCompleted(LevelView.LevelState state) {
				// Once completed is true this block is skipped, so a goal stays met even if the
				// level state changes later.
				if (!completed) {
					// Starts from the turn check: with AfterTurns 5 this is true for TurnCounter
					// up to 5 and false at 6, and each case below can only narrow it with &=.
					completed = definition.AfterTurns == -1 || (definition.AfterTurns != -1 && definition.AfterTurns >= state.TurnCounter);
					switch (definition.Type) {
						case GoalType.TargetNumberOfPlaceables:
							// A positive target is a minimum, so target 3 with 4 placed passes; a
							// target of 0 or below needs an exact match, so target 0 means none of
							// the prefab may be placed.
							completed &= (definition.TargetNumber > 0 && state.CountPlaceablesOfPrefab(definition.Prefab) >= definition.TargetNumber)
								|| definition.TargetNumber == state.CountPlaceablesOfPrefab(definition.Prefab);
							break;
						case GoalType.OnlyOneKindOfPlaceable:
							// Every live element or fragment must be the goal prefab or on the
							// ignore list, and at least one must exist; that Any check also counts
							// ignored ones. Any other prefab type throws ArgumentException.
							completed &= definition.Prefab switch {
								              ElementView ev =>
                                                  state.ElementStates.All(es =>
                                                      definition.PrefabsToIgnore.Contains(es.ElementPrefab) ||
                                                      es.ElementPrefab == ev) && state.ElementStates.Any(),
								              FragmentView fv =>
									              state.NotDestroyedFragmentStates.All(fs =>
										              definition.PrefabsToIgnore.Contains(fs.FragmentPrefab) ||
										              fs.FragmentPrefab == fv) &&
									              state.NotDestroyedFragmentStates.Any(),
												_ => throw new ArgumentException("definition.prefab type not recognised")
					              };
							break;
						case GoalType.MoreOfOneThanAnother:
							// Strictly more: equal counts such as 2 vs 2 leave the goal open.
							completed &= state.CountPlaceablesOfPrefab(definition.Prefab) > state.CountPlaceablesOfPrefab(definition.OtherPrefab);
							break;
						case GoalType.PlaceableOnTile:
							// An element matches through the single not-destroyed element of a
							// target tile; a fragment matches if any not-destroyed fragment on
							// such a tile has the prefab.
							completed &= definition.Prefab switch {
								ElementView ev => state.TileStates.Any(ts => ts.TilePrefab == definition.TargetTile && ts.HasNotDestroyedElement && ts.NotDestroyedElementState.ElementPrefab == ev),
								FragmentView fv => state.TileStates.Any(ts =>
									ts.TilePrefab == definition.TargetTile &&
									ts.NotDestroyedFragmentStates.Any(fs => fs.FragmentPrefab == fv)),
								_ => throw new ArgumentException("definition.prefab type not recognised")
							};
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}

			public string GetShortDescription(LevelView.LevelState state) {
				switch (definition.Type) {
					case GoalType.TargetNumberOfPlaceables:
						// Current count against target, for example 2/5.
						return $"{state.CountPlaceablesOfPrefab(definition.Prefab)}/{definition.TargetNumber}";
					case GoalType.OnlyOneKindOfPlaceable:
                        // Counts live placeables that break the goal, those neither the prefab nor
                        // ignored, so 0! means none remain.
                        int count = definition.Prefab switch {
                            ElementView ev => state.ElementStates.Count(es =>
                                es.ElementPrefab != ev && !definition.PrefabsToIgnore.Contains(es.ElementPrefab)),
                            FragmentView fv => state.NotDestroyedFragmentStates.Count(fs =>
                                fs.FragmentPrefab != fv && !definition.PrefabsToIgnore.Contains(fs.FragmentPrefab)),
                            _ => throw new ArgumentException("definition.prefab type not recognised")
                        };
						return count.ToString() + "!";
					case GoalType.MoreOfOneThanAnother:
						return $"{state.CountPlaceablesOfPrefab(definition.Prefab)} vs {state.CountPlaceablesOfPrefab(definition.OtherPrefab)}";
					// PlaceableOnTile has no short description and throws here like any unknown
					// type.
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
