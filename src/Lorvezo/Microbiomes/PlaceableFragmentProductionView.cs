/*
 * Makes an element add one unit to the level's available elements. A production phase sets a flag
 * when the element is not destroyed, any required fragment lies on its own tile, and its tile
 * prefab is allowed. ApplyState then raises the availability of the entry matching the produced
 * fragment's PrefabForInitialState and plays a UI particle effect. The flag is cleared by the
 * turn-initialization logic, Clone refuses to copy a state that has it set, and HasLight reports
 * whether the tile requirement held in the last production phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class PlaceableFragmentProductionView : ElementComponentView
    {
        [Header("Settings")]
        [SerializeField] [NonNull] private FragmentView fragmentToProduce;

        /// <summary>
        /// An empty list allows every own tile.
        /// </summary>
        [SerializeField] [NonNull]
        private List<TileView> tilePrefabsToProduceOn;

        /// <summary>
        /// Optional. The own tile must hold a not-destroyed fragment of this prefab; null disables
        /// the check.
        /// </summary>
        [SerializeField] private FragmentView requireFragmentPrefabToWork;

        public override AbstractElementComponentState InitialState()
        {
            return new PlaceableFragmentProductionState(this);
        }

        public override string GetComponentKey()
        {
            return typeof(PlaceableFragmentProductionView) +
                   typeof(PlaceableFragmentProductionState).ToString();
        }

        protected override void ApplyState(ElementView.ElementState elementState,
            AbstractElementComponentState componentState)
        {
            var state = (PlaceableFragmentProductionState) componentState;
            if (state.ProduceFragment)
            {
                RequireApplication();

                // Single throws unless exactly one AvailableElements entry has a Prefab equal to
                // the fragment's PrefabForInitialState, so the level must list it exactly once.
                var availableElementState = elementState.TileState.LevelState
                    .AvailableElements
                    .Single(aes => aes.Prefab == fragmentToProduce
                        .PrefabForInitialState);
                // The count rises when the state is applied, not during the production logic.
                availableElementState.IncreaseAvailability(1);

                // FindObjectOfType returns null if no UIProductionParticles exists, so one must be
                // in the scene. SetApplied runs as the effect's callback.
                FindObjectOfType<UIProductionParticles>()
                    .Show(
                        elementState.TileState.TileView.transform.position,
                        availableElementState,
                        () => SetApplied());
            }
        }

        public override void ShowProductionIndicators()
        {
            if (((PlaceableFragmentProductionState) predictedComponentState)
                .ProduceFragment)
                predictedElementState.ElementView.PredictionController
                    .ShowProduceIndicator(predictedElementState.TileState
                        .TileView.transform.position);
        }

        private class PlaceableFragmentProductionState : ElementComponentState<
                PlaceableFragmentProductionView>, IProductionPhaseLogic,
            IInitializeTurnLogic, IOutOfOrder, INoLight
        {
            public PlaceableFragmentProductionState(
                PlaceableFragmentProductionView componentPrefab) : base(
                componentPrefab)
            {
            }

            /// <summary>
            /// Copies the out-of-order flag and the tile requirement; ProduceFragment starts false
            /// in the copy.
            /// </summary>
            public PlaceableFragmentProductionState(
                PlaceableFragmentProductionState componentState) : base(
                componentState)
            {
                OutOfOrder = componentState.OutOfOrder;
                TileRequirement = componentState.TileRequirement;
            }

            public bool ProduceFragment { get; private set; }
            private bool OutOfOrder { get; set; }

            /// <summary>
            /// Starts true and is reset to true on skipped phases, so HasLight is false only after
            /// a phase that ran on a tile prefab that is not allowed.
            /// </summary>
            private bool TileRequirement { get; set; } = true;

            public override AbstractElementComponentState Clone()
            {
                // A set flag means the turn is still running.
                if (ProduceFragment)
                    throw new InvalidOperationException(
                        "Do not clone state mid-turn!");
                return new PlaceableFragmentProductionState(this);
            }

            public override AbstractElementComponentState Reproduce()
            {
                return new PlaceableFragmentProductionState(this);
            }

            public void ExecuteProductionPhaseLogic(
                ElementView.ElementState elementState)
            {
                // Updated before the destroyed check, so it reflects the own tile every phase.
                OutOfOrder = ComponentView.requireFragmentPrefabToWork != null
                             && elementState.TileState
                                 .NotDestroyedFragmentStates.None(
                                     fs => fs.FragmentPrefab ==
                                           ComponentView
                                               .requireFragmentPrefabToWork);

                if (elementState.IsDestroyed || OutOfOrder)
                {
                    TileRequirement = true;
                    return;
                }

                TileRequirement =
                    ComponentView.tilePrefabsToProduceOn.None() ||
                    ComponentView.tilePrefabsToProduceOn.Contains(
                        elementState.TileState.TilePrefab);

                if (TileRequirement)
                {
                    // ExecuteInitializeTurnLogic should have reset the flag. If it is still set,
                    // the error is logged with the transform path and production continues anyway.
                    if (ProduceFragment)
                    {
                        Debug.LogError("ExecuteProductionPhaseLogic on " +
                                       ComponentView.transform.GetPath() +
                                       " and should produce, but produce is already true.");
                    }

                    // The flag is a boolean, not a count, so repeated runs in one turn still mean
                    // a single unit.
                    ProduceFragment = true;
                    SetRequiresApplication();
                }
            }

            public void ExecuteInitializeTurnLogic(
                ElementView.ElementState elementState)
            {
                ProduceFragment = false;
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
