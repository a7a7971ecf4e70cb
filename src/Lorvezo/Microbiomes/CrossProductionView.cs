/*
 * Gives an element a production behaviour. In each production phase its state may spawn a
 * configured fragment on the neighbouring tiles at every second direction index, and it flips that
 * parity each time its tile requirement holds. To produce, the element must not be destroyed, any
 * required fragment must lie on its own tile, and its own tile prefab must be in the allowed list;
 * HasLight reports that last check. The spawned fragment states are collected in a list that
 * ApplyState animates and spawns. PredictState and ShowProductionIndicators draw indicators and
 * ghost copies of the predicted fragments, and ResetPredictions removes the ghosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class CrossProductionView : ElementComponentView
    {
        [SerializeField] [NonNull] private FragmentView fragmentToProduce;

        /// <summary>
        /// An empty list lets the element produce on any own tile.
        /// </summary>
        [SerializeField] [NonNull]
        private List<TileView> tilePrefabsToProduceOn;

        [Header("Settings")]
        [SerializeField] private bool firstProductionCycleDirXPos = true;
        /// <summary>
        /// Optional. Only the element's own tile is searched for a not-destroyed fragment of this
        /// prefab; null disables the check.
        /// </summary>
        [SerializeField] private FragmentView requireFragmentPrefabToWork;

        [SerializeField] [NonNull] private Material ghostMaterial;

        /// <summary>
        /// Ghost fragments created by ShowProductionIndicators. They exist only at runtime, so
        /// ResetPredictions can destroy them.
        /// </summary>
        [NonSerialized]
        private readonly List<FragmentView> predictedFragmentViews =
            new List<FragmentView>();

        public override AbstractElementComponentState InitialState()
        {
            return new CrossProductionState(this);
        }

        public override string GetComponentKey()
        {
            return typeof(CrossProductionView) + typeof(CrossProductionState).ToString();
        }

        protected override void ApplyState(ElementView.ElementState elementState,
            AbstractElementComponentState componentState)
        {
            var state = (CrossProductionState) componentState;
            if (state.ProducedFragments.Any())
            {
                RequireApplication();
                // The grow sound starts before the animation rather than inside its callback.
                elementState.ElementView.Audio
                    .PlayGrowFood();
                elementState.ElementView.Animator
                    .Animate(ElementAnimator.AnimatorTrigger.ProduceTrigger,
                        () =>
                        {
                            // For every produced fragment, particles are shown at its tile and the
                            // spawn recorded in the logic phase is applied; the second callback
                            // marks the component applied.
                            state.ProducedFragments
                                .ForEach(fs =>
                                {
                                    elementState.ElementView.Particles
                                        .ShowProductionParticles(
                                            fs.TileState.TileView.transform
                                                .position);
                                    fs.ApplySpawn();
                                });
                        },
                        () => SetApplied()
                    );
            }
        }

        protected override void PredictState(
            ElementView.ElementState newPredictedElementState,
            AbstractElementComponentState newPredictedComponentState)
        {
            // The base call runs first; the code below reads the predictedComponentState and
            // predictedElementState fields, not the parameters.
            base.PredictState(newPredictedElementState,
                newPredictedComponentState);
            var state = (CrossProductionState) predictedComponentState;
            // Old sugar indicators are cleared before one is drawn for each predicted fragment, so
            // an earlier prediction leaves nothing behind.
            predictedElementState.ElementView.PredictionController
                .ResetProduceSugarIndicators();
            state.ProducedFragments
                .ForEach(fs
                    => predictedElementState.ElementView.PredictionController
                        .ShowProduceSugarIndicator(
                            fs.TileState.TileView.transform.position));
        }

        public override void ShowProductionIndicators()
        {
            ((CrossProductionState) predictedComponentState)
                .ProducedFragments
                .ForEach(fs =>
                {
                    predictedElementState.ElementView.PredictionController
                        .ShowProduceIndicator(fs.TileState.TileView.transform
                            .position);
                    // Each ghost is a fresh prefab instance placed at the target tile with the
                    // prefab's rotation. Assigning material on every child MeshRenderer gives it
                    // the ghost look. A second call before a reset adds another set of ghosts to
                    // the list.
                    var predictedFragment = Instantiate(fs.FragmentPrefab,
                        fs.TileState.TileView.transform.position,
                        fs.FragmentPrefab.transform.rotation);
                    predictedFragment.GetComponentsInChildren<MeshRenderer>()
                        .ForEach(mr => { mr.material = ghostMaterial; });
                    predictedFragmentViews.Add(predictedFragment);
                });
        }

        public override void ResetPredictions()
        {
            // Destroys every tracked ghost and empties the list, so a repeated call does nothing.
            predictedFragmentViews.ForEach(fv => Destroy(fv.gameObject));
            predictedFragmentViews.Clear();
        }

        private class CrossProductionState :
            ElementComponentState<CrossProductionView>,
            IProductionPhaseLogic,
            IInitializeTurnLogic,
            IOutOfOrder,
            INoLight
        {
            /// <summary>
            /// Fragment states spawned this turn. The production phase fills it, turn start empties
            /// it, and the copy constructor never carries it over.
            /// </summary>
            private readonly List<FragmentView.FragmentState>
                producedFragments = new List<FragmentView.FragmentState>();

            private bool nextProductionCycleDirXPos = true;

            public CrossProductionState(
                CrossProductionView crossProductionPrefab) :
                base(crossProductionPrefab)
            {
                nextProductionCycleDirXPos =
                    crossProductionPrefab.firstProductionCycleDirXPos;
            }

            /// <summary>
            /// Copies the parity, the out-of-order flag and the tile requirement; the copy's
            /// produced list starts empty.
            /// </summary>
            private CrossProductionState(
                CrossProductionState crossProductionState) :
                base(crossProductionState)
            {
                nextProductionCycleDirXPos =
                    crossProductionState.nextProductionCycleDirXPos;
                OutOfOrder = crossProductionState.OutOfOrder;
                TileRequirement = crossProductionState.TileRequirement;
            }

            private bool OutOfOrder { get; set; }

            public IReadOnlyList<FragmentView.FragmentState>
                ProducedFragments => producedFragments;

            /// <summary>
            /// Starts true and is set back to true on skipped phases, so HasLight is false only
            /// after a phase that ran on a tile prefab that is not allowed.
            /// </summary>
            private bool TileRequirement { get; set; } = true;

            public override AbstractElementComponentState Clone()
            {
                // Produced entries mean the turn is still running, so Clone throws; Reproduce
                // copies without the check.
                if (producedFragments.Count > 0)
                    throw new InvalidOperationException(
                        "Do not clone state mid-turn!");
                return new CrossProductionState(this);
            }

            public override AbstractElementComponentState Reproduce()
            {
                return new CrossProductionState(this);
            }

            public void ExecuteProductionPhaseLogic(
                ElementView.ElementState elementState)
            {
                OutOfOrder = ComponentView.requireFragmentPrefabToWork != null
                             && elementState.TileState
                                 .NotDestroyedFragmentStates.None(
                                     fs => fs.FragmentPrefab ==
                                           ComponentView
                                               .requireFragmentPrefabToWork);

                if (elementState.IsDestroyed || OutOfOrder)
                {
                    // A skipped phase resets the requirement, so a destroyed or out-of-order
                    // element does not report missing light.
                    TileRequirement = true;
                    return;
                }

                // Example: with the list empty, None() is true and every tile qualifies; with one
                // prefab listed, only an own tile of that prefab qualifies.
                TileRequirement =
                    ComponentView.tilePrefabsToProduceOn.None() ||
                    ComponentView.tilePrefabsToProduceOn.Contains(
                        elementState.TileState.TilePrefab);

                if (TileRequirement)
                {
                    // Uses the same parity filter as consumption. Each selected neighbour that
                    // exists and accepts the fragment gets a new state spawned as Reproduction,
                    // and SetRequiresApplication is called once per spawn.
                    NeighbourDirection.DirectionsInOrder
                        .Where((dir, i)
                            => nextProductionCycleDirXPos
                                ? i % 2 == 0
                                : (i + 1) % 2 == 0)
                        .ForEach(dir =>
                        {
                            var neighbourTileState =
                                elementState.TileState.GetNeighbour(dir);
                            if (neighbourTileState != null
                                && neighbourTileState.CanPlaceFragment(
                                    ComponentView.fragmentToProduce))
                            {
                                producedFragments.Add((FragmentView.FragmentState) ComponentPrefab
                                    .fragmentToProduce
                                    .SpawnInitialState(neighbourTileState,
                                        SpawnType.Reproduction));
                                SetRequiresApplication();
                            }
                        });

                    // Flipped even when no neighbour accepted a fragment, and no setting keeps the
                    // parity fixed.
                    nextProductionCycleDirXPos = !nextProductionCycleDirXPos;
                }
            }

            public void ExecuteInitializeTurnLogic(
                ElementView.ElementState elementState)
            {
                producedFragments.Clear();
            }

            public bool IsOutOfOrder()
            {
                return OutOfOrder;
            }

            public bool HasLight()
            {
                return TileRequirement;
            }
        }
    }
}
