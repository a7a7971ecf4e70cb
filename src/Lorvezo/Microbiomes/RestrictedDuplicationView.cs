/*
 * Lets an element copy itself into a neighbouring empty tile during the cell-division phase, under
 * configurable conditions. It must be fed or unable to eat, stand on an allowed tile, and meet the
 * optional no-fragment, eaten-fragment and required-fragment rules. The state creates the new
 * element and records it; ApplyState rotates toward it, plays the divide animation and starts the
 * newborn's animation. For predictions a ghost copy with the ghost material is spawned, and
 * ResetPredictions destroys it. The state also reports out-of-order and light status through its
 * interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class RestrictedDuplicationView : ElementComponentView
    {
        /// <summary>
        /// When true, the element's tile must have no live fragments for duplication.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private bool requireNoFragmentsToDuplicate;
        
        /// <summary>
        /// Assigned to every MeshRenderer of the prediction ghost.
        /// </summary>
        [SerializeField,
         NonNull]
        private Material ghostMaterial = null!;

        /// <summary>
        /// Empty means no requirement; otherwise the element must have eaten at least one fragment
        /// of a listed prefab.
        /// </summary>
        [SerializeField] private List<FragmentView> fragmentPrefabsToDuplicateAfter = new();
        /// <summary>
        /// Empty means any tile qualifies; otherwise the element's tile prefab must be listed.
        /// </summary>
        [SerializeField] private List<TileView> tilePrefabsToDuplicateOn = new();
        /// <summary>
        /// When set, the element's tile must hold a live fragment of this prefab, or the component
        /// is out of order.
        /// </summary>
        [SerializeField] private FragmentView? requireFragmentPrefabToWork;

        /// <summary>
        /// Ghost instance created by ShowCellDivisionIndicators and destroyed in ResetPredictions;
        /// it is not serialized.
        /// </summary>
        [NonSerialized] private ElementView? duplicationPredictionView;

        public override AbstractElementComponentState InitialState()
        {
            return new RestrictedDuplicationState(this);
        }

        public override string GetComponentKey()
        {
            return typeof(RestrictedDuplicationView) + typeof(RestrictedDuplicationState).ToString();
        }

        protected override void ApplyState(ElementView.ElementState elementState, AbstractElementComponentState componentState)
        {
            var duplicationState = (RestrictedDuplicationState) componentState;

            if (duplicationState.HasDuplicated)
            {
                RequireApplication();
                
                // HasDuplicated guarantees NewElementState is non-null here. fromDir is computed
                // only for the null check below.
                var toDir = elementState.TileState.GetNeighbourDir(duplicationState.NewElementState!.TileState);
                var fromDir = duplicationState.NewElementState.TileState.GetNeighbourDir(elementState.TileState);

                if (toDir == null || fromDir == null)
                {
                    throw new ArgumentNullException("Could not determine direction of duplication on " + transform.GetPath() + ",");
                }
                
                // Rotates to face the newborn's tile first, then plays the straight or diagonal
                // divide animation. The first callback plays the sound and starts the newborn
                // animation with the diagonal flag; SetApplied is passed as the last callback.
                elementState.ElementView.Animator.RotateUntil(toDir.Value, () =>
                {
                    switch (toDir)
                    {
                        case NeighbourDirection.Direction.ZPos:
                        case NeighbourDirection.Direction.XNeg:
                        case NeighbourDirection.Direction.XPos:
                        case NeighbourDirection.Direction.ZNeg:
                            elementState.ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.DivideTrigger, () =>
                            {
                                elementState.ElementView.Audio.PlayDuplication();
                                duplicationState.NewElementState.ElementView.AnimateNewborn(toDir.Value, false);
                            }, SetApplied);
                            break;
                        case NeighbourDirection.Direction.XPosZPos:
                        case NeighbourDirection.Direction.XNegZPos:
                        case NeighbourDirection.Direction.XPosZNeg:
                        case NeighbourDirection.Direction.XNegZNeg:
                            elementState.ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.DivideDiagonalTrigger,
                                () =>
                                {
                                    elementState.ElementView.Audio.PlayDuplication();
                                    duplicationState.NewElementState.ElementView.AnimateNewborn(toDir.Value, true);
                                }, SetApplied);
                            break;
                        default:
                            // Any direction value outside the eight handled cases.
                            throw new ArgumentOutOfRangeException();
                    }
                });
            }
        }

        public override void ShowCellDivisionIndicators()
        {
            var restrictedDuplicationState = (RestrictedDuplicationState) predictedComponentState;
            if (restrictedDuplicationState.HasDuplicated)
            {
                // Spawns the prefab at the target tile's position with the prefab's own rotation.
                this.duplicationPredictionView = GameObject.Instantiate(restrictedDuplicationState.NewElementState!.ElementPrefab, restrictedDuplicationState.NewElementState.TileState.TileView.transform.position, restrictedDuplicationState.NewElementState.ElementPrefab.transform.rotation); 
                duplicationPredictionView.GetComponentsInChildren<MeshRenderer>().ForEach(mr => mr.material = ghostMaterial);
                duplicationPredictionView.ShowReproduceIndicator();
                // Disables the ElementView component on the ghost; its renderers still draw it.
                duplicationPredictionView.enabled = false;
            }
        }

        public override void ResetPredictions()
        {
            // Unity's overloaded null check also treats an already destroyed object as null.
            if (duplicationPredictionView != null)
            {
                Destroy(duplicationPredictionView.gameObject);
                duplicationPredictionView = null;
            }
        }

        private class RestrictedDuplicationState : ElementComponentState<RestrictedDuplicationView>, 
            ICellDivisionPhaseLogic, IInitializeTurnLogic, IOutOfOrder, INoLight
        {
            public ElementView.ElementState? NewElementState { get; private set; }
            /// <summary>
            /// Kept across Clone and Reproduce, and recomputed at the start of each cell-division
            /// phase.
            /// </summary>
            private bool OutOfOrder { get; set; }
            /// <summary>
            /// Starts true, so HasLight reports true until a cell-division phase has evaluated the
            /// tile.
            /// </summary>
            private bool TileRequirement { get; set; } = true;
            public bool HasDuplicated => NewElementState != null;

            public RestrictedDuplicationState(RestrictedDuplicationView duplicationPrefab) : base(duplicationPrefab)
            {
            }

            /// <summary>
            /// Copies the two status flags but not NewElementState, so a copy has no pending
            /// newborn.
            /// </summary>
            private RestrictedDuplicationState(RestrictedDuplicationState duplicationState) : base(duplicationState)
            {
                OutOfOrder = duplicationState.OutOfOrder;
                TileRequirement = duplicationState.TileRequirement;
            }

            public override AbstractElementComponentState Clone()
            {
                // Cloning is only allowed between turns, before the cell-division phase has set a
                // newborn or a direction.
                if (NewElementState != null || TargetActionDir != null)
                {
                    throw new InvalidOperationException("Do not clone state mid-turn!");
                }
                return new RestrictedDuplicationState(this);
            }

            public override AbstractElementComponentState Reproduce()
            {
                var restrictedDuplicationState = new RestrictedDuplicationState(this);
                // The reproduced state starts without a newborn of its own.
                restrictedDuplicationState.NewElementState = null;
                return restrictedDuplicationState;
            }

            public void ExecuteInitializeTurnLogic(ElementView.ElementState elementState)
            {
                // Clears last turn's newborn so HasDuplicated is false until this phase duplicates
                // again.
                NewElementState = null;
                TargetActionDir = null;
            }

            public void ExecuteCellDivisionPhaseLogic(ElementView.ElementState elementState)
            {
                // Out of order only when a required fragment is set and the tile has no live
                // fragment of that prefab. Example: required prefab A, tile holds only B, so out
                // of order.
                OutOfOrder = ComponentView.requireFragmentPrefabToWork != null && elementState.TileState.NotDestroyedFragmentStates.None(fs => fs.FragmentPrefab == ComponentView.requireFragmentPrefabToWork);
                if (elementState.IsDestroyed || OutOfOrder)
                {
                    // On early exit the tile requirement resets to true, so HasLight reports true
                    // for destroyed or out-of-order elements.
                    TileRequirement = true;
                    return;
                }

                // Elements that cannot consume count as fed.
                var canGetFoodToDuplicate = !elementState.CanConsume || elementState.HasEaten;
                // Also the value that HasLight reports.
                TileRequirement = ComponentPrefab.tilePrefabsToDuplicateOn.None() || ComponentPrefab.tilePrefabsToDuplicateOn.Contains(elementState.TileState.TilePrefab);
                var noFragmentsRequirementMet = !ComponentPrefab.requireNoFragmentsToDuplicate || elementState.TileState.NotDestroyedFragmentStates.None();
                // Example: list {A, B} and eaten fragments {B} meet the rule; eaten {C} does not.
                var fragmentsRequirementMet = ComponentPrefab.fragmentPrefabsToDuplicateAfter.None() ||
                                  elementState.EatenFragmentStates.Select(fs => fs.FragmentPrefab)
                                      .Any(fp => ComponentPrefab.fragmentPrefabsToDuplicateAfter.Contains(fp));
                
                if (canGetFoodToDuplicate && TileRequirement && noFragmentsRequirementMet && fragmentsRequirementMet)
                {
                    // With no empty neighbour found, nothing is recorded and no duplication
                    // happens this turn.
                    var nextEmptyTileState = elementState.TileState.FindNextEmptyNeighbour(false);
                    if (nextEmptyTileState != null)
                    {
                        // The new element's state comes from the element state's Reproduce, placed
                        // on the found tile.
                        NewElementState = elementState.Reproduce(nextEmptyTileState);
                        TargetActionDir = elementState.TileState.GetNeighbourDir(nextEmptyTileState);
                        SetRequiresApplication();
                    }
                }
            }

            public bool IsOutOfOrder()
            {
                return OutOfOrder;
            }

            /// <summary>
            /// Reports whether the tile requirement held at the last evaluation.
            /// </summary>
            public bool HasLight()
            {
                return TileRequirement;
            }
        }
    }
}
