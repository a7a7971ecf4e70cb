/*
 * Moves an element one tile per movement phase toward the closest tile near something it seeks: a
 * fragment prefab, listed element prefabs, or tiles free of fragments. The nested state does the
 * work in the movement phase. It gathers goal tiles, runs a breadth-first search over unoccupied
 * tiles, updates tile occupancy at once, and records the from/to tiles. The view's ApplyState
 * later turns that record into sound, rotation, a straight or diagonal move animation, and
 * reparenting under the destination tile. Initialize-turn logic clears the record before each
 * turn.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class PlaceableSeekingMovementView : ElementComponentView
    {
        /// <summary>
        /// Radius around each sought tile in which tiles count as goals; OnValidate reports
        /// negative values.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private int range;
        
        /// <summary>
        /// A tile whose live element comes from one of these prefabs is a seed for the goal set.
        /// </summary>
        [SerializeField] private List<ElementView> elementPrefabsToSeek = new();
        /// <summary>
        /// The code compares this only against Empty and Elements: Empty with no fragment prefab
        /// set makes every fragment-free tile a seed.
        /// </summary>
        [SerializeField] private PlaceableTypes placeableTypeToSeek;
        [SerializeField] private FragmentView? fragmentPrefabToSeek;
        /// <summary>
        /// When set, goal tiles and the element's neighbouring first-step tiles must hold a live
        /// fragment of this prefab.
        /// </summary>
        [SerializeField] private FragmentView? requirePrefabOnPath;

        public override AbstractElementComponentState InitialState()
        {
            return new PlaceableSeekingMovementState(this);
        }

        public override string GetComponentKey()
        {
            // Joins both type names into one string that identifies this component kind.
            return typeof(PlaceableSeekingMovementView) + typeof(PlaceableSeekingMovementState).ToString();
        }

        protected override void ApplyState(ElementView.ElementState elementState, AbstractElementComponentState componentState)
        {
            // The cast throws InvalidCastException if a state of another type is passed in.
            var placeableSeekingMovementState = (PlaceableSeekingMovementState) componentState;
            if (placeableSeekingMovementState.Moved)
            {
                // Marks the component pending; SetApplied in the animation callback below ends it,
                // so the move counts as applied only once the animation has finished.
                RequireApplication();
                elementState.ElementView.Audio.PlayMove();
                // To is chosen from From's neighbours, so a direction is expected; null means the
                // two tiles are not neighbours.
                var dir = placeableSeekingMovementState.From.GetNeighbourDir(placeableSeekingMovementState.To);
                if (dir == null)
                {
                    throw new ArgumentNullException("Could not determine direction of move on " + transform.GetPath() + ",");    
                }
                // Rotation comes first; only when it completes does the move animation start,
                // straight for axis directions and diagonal for the four corner directions.
                elementState.ElementView.Animator.RotateUntil(dir.Value, () =>
                {
                    switch (dir)
                    {
                        case NeighbourDirection.Direction.ZPos:
                        case NeighbourDirection.Direction.XNeg:
                        case NeighbourDirection.Direction.XPos:
                        case NeighbourDirection.Direction.ZNeg:
                            elementState.ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.MoveTrigger, () =>
                            {
                                // worldPositionStays is false, so the element keeps its local
                                // transform under the new tile and lands on it.
                                elementState.ElementView.transform.SetParent(placeableSeekingMovementState.To.TileView.transform, false);
                                SetApplied();
                            });
                            break;
                        case NeighbourDirection.Direction.XPosZPos:
                        case NeighbourDirection.Direction.XNegZPos:
                        case NeighbourDirection.Direction.XPosZNeg:
                        case NeighbourDirection.Direction.XNegZNeg:
                            elementState.ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.MoveDiagonalTrigger,
                                () =>
                                {
                                    elementState.ElementView.transform.SetParent(placeableSeekingMovementState.To.TileView.transform, false);
                                    SetApplied();
                                });
                            break;
                        default:
                            // Any direction value outside the eight handled cases.
                            throw new ArgumentOutOfRangeException();
                    }
                });
            }
        }
        
        public override void ShowMovementIndicators()
        {
            // Reads the predicted state, not the applied one, so the indicator shows where the
            // element would move.
            var placeableSeekingMovementState = (PlaceableSeekingMovementState) predictedComponentState;
            if (placeableSeekingMovementState.Moved)
            {
                this.predictedElementState.ElementView.PredictionController.ShowMoveIndicator(placeableSeekingMovementState.To.TileView.transform.position);
            }
        }
        
        private void OnValidate()
        {
            if (range < 0)
            {
                Debug.LogError("Range must be 0 or positive on " + transform.GetPath());    
            }

            // Elements mode with an empty list would never find an element target.
            if (placeableTypeToSeek == PlaceableTypes.Elements && elementPrefabsToSeek.None())
            {
                Debug.LogError("PlaceableTypeToSeek == PlaceableTypes.Elements but ElementPrefabsToSeek.None() on " + transform.GetPath() + "!");    
            }
        }

        private class PlaceableSeekingMovementState : ElementComponentState<PlaceableSeekingMovementView>, 
            IMovementPhaseLogic, IInitializeTurnLogic
        {
            /// <summary>
            /// Both stay null unless a move was found this turn; ExecuteInitializeTurnLogic resets
            /// them.
            /// </summary>
            private TileView.TileState? from;
            private TileView.TileState? to;

            public bool Moved => from != null && to != null;

            /// <summary>
            /// The null-forgiving accessors are only meaningful while Moved is true.
            /// </summary>
            public TileView.TileState From => from!;
            public TileView.TileState To => to!;

            public PlaceableSeekingMovementState(PlaceableSeekingMovementView componentPrefab) : base(componentPrefab)
            {
            }

            /// <summary>
            /// The copy constructor copies no fields of this class, so a copy starts with no
            /// recorded move.
            /// </summary>
            private PlaceableSeekingMovementState(ElementComponentState<PlaceableSeekingMovementView> componentState) : base(componentState)
            {
            }

            public override AbstractElementComponentState Clone()
            {
                // The error is only logged; the copy is still made, without from/to.
                if (from != null || to != null || TargetActionDir != null)
                {
                    Debug.LogError("Do not clone state mid-turn!");    
                }
                return new PlaceableSeekingMovementState(this);
            }

            public override AbstractElementComponentState Reproduce()
            {
                return new PlaceableSeekingMovementState(this);
            }

            public void ExecuteMovementPhaseLogic(ElementView.ElementState elementState)
            {
                // Destroyed elements neither move nor record a move.
                if (elementState.IsDestroyed)
                {
                    return;
                }

                // Seed tiles hold a live fragment of the sought prefab, a live element of a listed
                // prefab, or (Empty mode, no fragment prefab) no live fragments. Each seed expands
                // to its neighbours within range. Distinct drops overlaps. Tiles held by another
                // live element are removed; the element's own tile is kept.
                TileView.TileState[] goalTiles = elementState.TileState.LevelState.TileStates
                    .Where(ts =>
                    {
                        if (ts.NotDestroyedFragmentStates.Any(fs => fs.FragmentPrefab == ComponentPrefab.fragmentPrefabToSeek))
                        {
                            return true;
                        }
                            
                        if (ts.HasNotDestroyedElement && ComponentPrefab.elementPrefabsToSeek.Contains(ts.NotDestroyedElementState.ElementPrefab))
                        {
                            return true;
                        }

                        return ComponentPrefab.placeableTypeToSeek == PlaceableTypes.Empty &&
                               ComponentPrefab.fragmentPrefabToSeek == null &&
                               ts.NotDestroyedFragmentStates.None();
                    })
                    .SelectMany(ts => ts.GetNeighbours(ComponentPrefab.range))
                    .Distinct()
                    .Where(ts => !ts.HasNotDestroyedElement || ts.NotDestroyedElementState == elementState)
                    .ToArray();

                // An element already standing on a goal tile stays put. This check runs before the
                // required-fragment filter below.
                if (goalTiles.Contains(elementState.TileState))
                {
                    return;
                }
                
                // With requirePrefabOnPath set, only goal tiles that hold a live fragment of that
                // prefab remain.
                goalTiles = goalTiles
                    .Where(ts => ComponentPrefab.requirePrefabOnPath == null || ts.NotDestroyedFragmentStates.Any(
                        fs => fs.FragmentPrefab == ComponentPrefab.requirePrefabOnPath)).ToArray();

                if (goalTiles.Any())
                {
                    // The search starts from each free neighbour. Each entry stores the neighbour
                    // it started from as firstStep, so reaching any goal maps back to a single
                    // one-tile move.
                    var frontier = elementState.TileState.Neighbours
                        .Where(ts => !ts.HasNotDestroyedElement && (ComponentPrefab.requirePrefabOnPath == null || ts.NotDestroyedFragmentStates.Any(
                                         fs => fs.FragmentPrefab == ComponentPrefab.requirePrefabOnPath)))
                        .Select(ts => new PathfindingData(ts, ts)).ToList();
                    // Visited list. The element's own tile never enters the search because it
                    // holds a live element.
                    var touched = frontier.Select(pd => pd.lastStep).ToList();
                    while (frontier.Any())
                    {
                        // Taking from the front makes the list a FIFO queue, so tiles come out in
                        // order of step count. Example: a goal reached in two steps through
                        // neighbour A is found before one reached in three through B, and A
                        // becomes To.
                        var current = frontier[0];
                        frontier.RemoveAt(0);

                        if (goalTiles.Contains(current.lastStep))
                        {
                            from = elementState.TileState;
                            to = current.firstStep;

                            // Occupancy is moved on the tile states right away, before any
                            // animation, so later logic reads the new position.
                            elementState.TileState.AnyElementState = null;
                            current.firstStep.AnyElementState = elementState;
                            elementState.TileState = current.firstStep;

                            // Direction of the single step, from the old tile to the new one.
                            TargetActionDir = from.GetNeighbourDir(to);
                            SetRequiresApplication();
                            break;
                        }

                        // Expands to free, unvisited neighbours. Each new entry keeps the original
                        // firstStep, and marking tiles visited when they are added stops
                        // duplicates in the queue.
                        current.lastStep.Neighbours
                            .Where(ts => !ts.HasNotDestroyedElement && !touched.Contains(ts))
                            .ForEach(ts =>
                            {
                                frontier.Add(new PathfindingData(current.firstStep, ts));
                                touched.Add(ts);
                            });
                    }
                }
            }

            public void ExecuteInitializeTurnLogic(ElementView.ElementState elementState)
            {
                // Clears last turn's move so Moved is false until a new move is found.
                from = null;
                to = null;
                TargetActionDir = null;
            }

            /// <summary>
            /// Search node: the neighbour of the start tile that the path began with, plus the tile
            /// the path has reached so far.
            /// </summary>
            private struct PathfindingData
            {
                public TileView.TileState firstStep;
                public TileView.TileState lastStep;

                public PathfindingData(TileView.TileState firstStep, TileView.TileState lastStep)
                {
                    this.firstStep = firstStep;
                    this.lastStep = lastStep;
                }
            }
        }
    }
}
