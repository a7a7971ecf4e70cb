/*
 * Builds and drives the simulation state of a level from the goals, available elements and tiles
 * serialized on this component. InitialState creates a LevelState whose tile states are linked as
 * neighbours once all of them exist. The copy constructor clones goals, available elements and
 * tile states, so a copy can be advanced independently of its source. Each turn phase runs over
 * the element states in execution order. Apply and Clear hand tile states back to their TileViews.
 */
using System;
using System.Collections.Generic;
using Lorvezo.Extensions;
using UnityEngine;
using System.Linq;

namespace Lorvezo.Microbiomes
{
    [RequireComponent(typeof(LevelInEditor))]
    public class LevelView : MonoBehaviour
    {
        public class LevelState
        {
            private readonly LevelView levelView;
            private readonly List<TileView.TileState> tiles = new();
            /// <summary>
            /// Elements come from tiles that currently hold one, followed by orphans that AddOrphan
            /// has detached from their tile.
            /// </summary>
            public IEnumerable<ElementView.ElementState> ElementStates => tiles.Where(ts => ts.HasAnyElement).Select(ts => ts.AnyElementState).Concat(orphans);
            public IEnumerable<FragmentView.FragmentState> AllFragmentStates => tiles.SelectMany(ts => ts.AllFragmentStates);
            public IEnumerable<FragmentView.FragmentState> NotDestroyedFragmentStates => tiles.SelectMany(ts => ts.NotDestroyedFragmentStates);
            public IReadOnlyList<TileView.TileState> TileStates => tiles;
            
            /// <summary>
            /// Sorted by IndexAmongElements, with SpawnIndex breaking ties. The sequence is rebuilt
            /// on each access, so every phase sees the current elements.
            /// </summary>
            private IEnumerable<ElementView.ElementState> ElementsInExecutionOrder => ElementStates.OrderBy(es => es.IndexAmongElements).ThenBy(es => es.SpawnIndex);
            /// <summary>
            /// Groups the current element states by the prefab they were spawned from, rebuilt on
            /// each access.
            /// </summary>
            private ILookup<ElementView,ElementView.ElementState> ElementsByPrefab => ElementStates.ToLookup(es => es.ElementPrefab);
            public int TurnCounter { get; private set; }

            private readonly List<GoalDefinition.GoalState> goals = new();
            private readonly List<AvailableElementDefinition.AvailableElementState> availableElements = new();
            private readonly List<ElementView.ElementState> orphans = new();
            public IReadOnlyList<GoalDefinition.GoalState> Goals => goals;
			public IReadOnlyList<AvailableElementDefinition.AvailableElementState> AvailableElements => availableElements;
            public bool AllGoalsCompleted => goals.All(gs => gs.Completed);
            /// <summary>
            /// Each goal judges against this whole state, so impossibility can depend on tiles and
            /// elements as well as on the goal's own progress.
            /// </summary>
            public bool AnyGoalImpossible => goals.Any(gs => gs.IsImpossible(this));
            /// <summary>
            /// True when there are no element states at all, since All over an empty sequence is
            /// true.
            /// </summary>
            public bool Applied => ElementStates.All(es => es.Applied);

            /// <param name="placeablePrefab">PlaceableObjects that include ElementView and FragmentView types</param>
            /// <returns>Integer amount of placeable prefabs </returns>
            public int CountPlaceablesOfPrefab(PlaceableObject placeablePrefab)
            {
                // Fragments are counted only while not destroyed, because includeDestroyed
                // defaults to false. Any other PlaceableObject subtype throws.
                return placeablePrefab switch
                {
                    ElementView ev => AllElementsOfPrefab(ev).Count(),
                    FragmentView fv => AllFragmentsOfPrefab(fv).Count(),
                    _ => throw new ArgumentException("placeablePrefab type not recognised")
                };
            }
            public void AddOrphan(ElementView.ElementState elementState)
            {
                orphans.Add(elementState);
                // Clearing the tile's slot means the element is no longer reached through its
                // tile, yet ElementStates still lists it through orphans.
                elementState.TileState.AnyElementState = null;
            }
            public IEnumerable<ElementView.ElementState> AllElementsOfPrefab(ElementView elementPrefab)
            {
                // Returns an empty array when no element of this prefab exists.
                if (!ElementsByPrefab.Contains(elementPrefab)) return new ElementView.ElementState[]{};
                return ElementsByPrefab[elementPrefab];
            }
            public IEnumerable<FragmentView.FragmentState> AllFragmentsOfPrefab(FragmentView fragmentPrefab, bool includeDestroyed = false)
            {
                return includeDestroyed ? AllFragmentStates.Where(fs => fs.FragmentPrefab == fragmentPrefab) : NotDestroyedFragmentStates.Where(fs => fs.FragmentPrefab == fragmentPrefab);
            }

            public LevelState(LevelView levelView)
            {
                this.levelView = levelView;
                // Goals and available elements take fresh initial states from their definitions.
                // Tile states receive this LevelState as owner.
                goals.AddRange(levelView.goals.Select(gd => gd.InitialState()));
                availableElements.AddRange(levelView.availableElements.Select(aed => aed.InitialState()));
                tiles.AddRange(levelView.tiles.Select(tv => tv.InitialState(this)));
                // Neighbours can only be resolved once every tile state exists, hence a second
                // pass over the full list.
                tiles.ForEach(ts => ts.FindNeighbours(tiles));
                // Only this constructor refreshes fragment visuals. The copy constructor leaves
                // the views untouched.
                tiles.ForEach(ts => ts.TileView.UpdateFragmentVisualisation());
            }
            public LevelState(LevelState state)
            {
                levelView = state.levelView;
                TurnCounter = state.TurnCounter;
                goals.AddRange(state.goals.Select(gs => new GoalDefinition.GoalState(gs)));
                availableElements.AddRange(state.availableElements.Select(aes => new AvailableElementDefinition.AvailableElementState(aes)));
                // Tile states are cloned with this copy as owner. Neighbour links are then
                // resolved against the cloned list.
                tiles.AddRange(state.tiles.Select(ts => new TileView.TileState(ts, this)));
                tiles.ForEach(ts => ts.FindNeighbours(tiles));
            }
            public void Apply()
            {
                // Orphans are only logged; tiles and elements are still applied afterwards.
                if (orphans.Any()) Debug.LogError("There are orphans while trying to apply state. This is not allowed.");
                // Tiles are handed to their views before any element applies.
                TileStates.ForEach(ts => ts.TileView.SetAppliedState(ts));
                ElementsInExecutionOrder.ForEach(es => es.Apply());
            }
            public void Clear()
            {
                tiles.ForEach(ts =>
                {
                    // The view receives the tile state before that state is cleared.
                    ts.TileView.SetAppliedState(ts);
                    ts.Clear();
                });
            }
            public void Predict(LevelState predictedState)
            {
                // Each element state that has a live ElementView is matched to the single
                // predicted element sharing that view. Single throws if there are zero matches or
                // two or more.
                ElementsInExecutionOrder.Where(es => es.ElementView != null).ForEach(es => es.Predict(predictedState.ElementStates.Single(predictedElementState => es.ElementView == predictedElementState.ElementView)));
            }
            public void ExecuteInitializeTurnLogic()
            {
                // The counter increments before elements initialize, so the first turn from a
                // fresh state sees TurnCounter 1.
                ++TurnCounter;
                ElementsInExecutionOrder.ForEach(es => es.ExecuteInitializeTurnLogic());
            }
            public void ExecuteProductionPhaseLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteProductionPhaseLogic());
            public void ExecuteMovementPhaseLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteMovementPhaseLogic());
            public void ExecuteConsumptionPhaseLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteConsumptionPhaseLogic());
            public void ExecuteCellDivisionPhaseLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteCellDivisionPhaseLogic());
            public void ExecuteDeathPhaseLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteDeathPhaseLogic());
            public void ExecuteFinalizeTurnLogic() => ElementsInExecutionOrder.ForEach(es => es.ExecuteFinalizeTurnLogic());
        }

        /// <summary>
        /// Serialized level configuration that the LevelState constructor reads. The tiles list is
        /// hidden from the Inspector.
        /// </summary>
        [SerializeField]
        private List<AvailableElementDefinition> availableElements = new();
        [SerializeField]
        private List<GoalDefinition> goals = new();
        [SerializeField, HideInInspector]
        private List<TileView> tiles = new();

        /// <summary>
        /// Each call builds a new, independent state from the serialized configuration.
        /// </summary>
        public LevelState InitialState() => new(this);
    }
}
