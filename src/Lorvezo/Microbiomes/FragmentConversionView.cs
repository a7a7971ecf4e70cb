/*
 * Lets an element turn eaten fragments into a new one. When the element has eaten a fragment whose
 * prefab is in a configured list, the consumption phase primes its state. The next production
 * phase that gets past the destroyed and out-of-order checks then tries to spawn a configured
 * fragment on the element's own tile. The priming is dropped after that attempt, whether or not
 * the fragment could be placed. PredictState shows or hides the complex-food icon,
 * ShowProductionIndicators creates one ghost fragment that ResetPredictions removes, and
 * ApplyState plays the spawn and hides the icon.
 */
using System;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class FragmentConversionView : ElementComponentView
    {
        [Header("Settings")]
        [SerializeField] [NonNull] private FragmentView fragmentPrefabToDrop;
        /// <summary>
        /// Any eaten fragment whose prefab appears here primes the element; one match is enough.
        /// </summary>
        [SerializeField] [NonNull] private System.Collections.Generic.List<FragmentView> fragmentPrefabsToConvert;
        /// <summary>
        /// Optional. The own tile must hold a not-destroyed fragment of this prefab for production
        /// to run; null disables the check.
        /// </summary>
        [SerializeField] private FragmentView requireFragmentPrefabToWork;
        
        [SerializeField] [NonNull] private Material ghostMaterial;

        /// <summary>
        /// The single ghost created by ShowProductionIndicators; ResetPredictions sets it back to
        /// null.
        /// </summary>
        [NonSerialized] private FragmentView predictedFragmentView;

        /// <summary>
        /// Built once. Adding a Type to a string uses its full name, so the key is the view's full
        /// name followed by the nested state's full name.
        /// </summary>
        private static readonly string ComponentKey =
            typeof(FragmentConversionView) + typeof(FragmentConversionState).ToString();
        
        public override AbstractElementComponentState InitialState()
        {
            return new FragmentConversionState(this);
        }

        public override string GetComponentKey()
        {
            return ComponentKey;
        }

        protected override void ApplyState(ElementView.ElementState elementState,
            AbstractElementComponentState componentState)
        {

            var state = (FragmentConversionState) componentState;
            // Nothing is played unless the last production phase created a fragment.
            if (state.NewFragmentState != null)
            {
                RequireApplication();
                // Only one callback is passed, so hiding the icon, playing sound and particles,
                // applying the spawn and SetApplied all run inside it.
                elementState.ElementView.Animator
                    .Animate(ElementAnimator.AnimatorTrigger.ProduceTrigger,
                        () =>
                        {
                            elementState.ElementView.HealthDisplay.HideWillProduceComplexFoodIcon();
                            elementState.ElementView.Audio
                                .PlayGrowFood();
                            elementState.ElementView.Particles
                                .ShowSpecialProductionParticles();
                            state.NewFragmentState.ApplySpawn();
                            SetApplied();
                        }
                    );
            }
        }

        protected override void PredictState(
            ElementView.ElementState newPredictedElementState,
            AbstractElementComponentState newPredictedComponentState)
        {
            base.PredictState(newPredictedElementState,
                newPredictedComponentState);
            
            var state = (FragmentConversionState) predictedComponentState;

            // The icon follows the predicted state both ways, so an icon from an earlier
            // prediction is removed when no fragment is predicted.
            if (state.NewFragmentState != null)
            {
                predictedElementState.ElementView.HealthDisplay.ShowWillProduceComplexFoodIcon();
            }
            else
            {
                predictedElementState.ElementView.HealthDisplay.HideWillProduceComplexFoodIcon();
            }
        }

        public override void ShowProductionIndicators()
        {
            var state = (FragmentConversionState) predictedComponentState;
            
            // Every step is null-conditional: a missing tile view puts the indicator at
            // Vector3.zero, and a missing prefab gives Quaternion.identity.
            if (state?.NewFragmentState != null)
            {
                var position = state.NewFragmentState?.TileState?.TileView?.transform.position ?? Vector3.zero;
                predictedElementState?.ElementView?.PredictionController?.ShowProduceIndicator(position);
                // Without a prefab no ghost is made, but the indicator above is still shown.
                if (state.NewFragmentState?.FragmentPrefab != null)
                {
                    var predictedFragmentRotation = state.NewFragmentState?.FragmentPrefab?.transform.rotation ?? Quaternion.identity;
                    predictedFragmentView = Instantiate(state.NewFragmentState.FragmentPrefab,
                        position,
                        predictedFragmentRotation);
            
                    predictedFragmentView.GetComponentsInChildren<MeshRenderer>()
                        .ForEach(mr =>
                        {
                            // Ghost preview: every renderer with a material is switched to the
                            // ghost material; the shared one is read, so no copy is made.
                            if (mr.sharedMaterial != null)
                            {
                                mr.material = ghostMaterial;
                            }
                        }); 
                }
            }
        }

        public override void ResetPredictions()
        {
            // Checking for null and clearing the field make repeated resets harmless.
            if (predictedFragmentView != null)
            {
                Destroy(predictedFragmentView.gameObject);
                predictedFragmentView = null;
            }
        }

        private class FragmentConversionState :
            ElementComponentState<FragmentConversionView>,
            IInitializeTurnLogic,
            IConsumptionPhaseLogic,
            IProductionPhaseLogic,
            IOutOfOrder
        {
            /// <summary>
            /// The fragment spawned this turn. It is null at turn start and stays null when nothing
            /// was placed.
            /// </summary>
            private FragmentView.FragmentState newFragmentState;

            public FragmentConversionState(FragmentConversionView fragmentConversionPrefab) :
                base(fragmentConversionPrefab)
            {
            }

            /// <summary>
            /// Copies only the out-of-order flag. newFragmentState starts null, and PrimedToProduce
            /// is carried over only by Clone.
            /// </summary>
            private FragmentConversionState(
                FragmentConversionState fragmentConversionState) :
                base(fragmentConversionState)
            {
                OutOfOrder = fragmentConversionState.OutOfOrder;
            }

            /// <summary>
            /// Set by the consumption phase and cleared by the next production phase that passes
            /// the destroyed and out-of-order checks.
            /// </summary>
            private bool PrimedToProduce { get; set; }
            private bool OutOfOrder { get; set; }

            public FragmentView.FragmentState NewFragmentState =>
                newFragmentState;

            public override AbstractElementComponentState Clone()
            {
                if (newFragmentState != null)
                    throw new InvalidOperationException(
                        "Do not clone State mid-turn!");
                // The object initializer carries the priming into the clone; Reproduce leaves it
                // false.
                return new FragmentConversionState(this)
                {
                    PrimedToProduce = PrimedToProduce
                };
            }

            public override AbstractElementComponentState Reproduce()
            {
                return new FragmentConversionState(this);
            }

            public void ExecuteInitializeTurnLogic(
                ElementView.ElementState elementState)
            {
                newFragmentState = null;
            }

            public void ExecuteConsumptionPhaseLogic(
                ElementView.ElementState elementState)
            {
                if (elementState.IsDestroyed) return;

                // Reads what the element as a whole ate, not what this component ate. Nothing here
                // ever clears the flag.
                if (elementState.EatenFragmentStates.Any(fs =>
                    ComponentPrefab.fragmentPrefabsToConvert.Contains(fs.FragmentPrefab)))
                {
                    PrimedToProduce = true;
                }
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

                // Returning here keeps PrimedToProduce set, so the conversion waits for a later
                // phase in which the element works.
                if (elementState.IsDestroyed || OutOfOrder) return;
                if (PrimedToProduce)
                {
                    // If the own tile cannot take the fragment, nothing spawns, yet the priming is
                    // still dropped below, so that meal is not converted.
                    if (elementState.TileState.CanPlaceFragment(
                        ComponentView.fragmentPrefabToDrop))
                    {
                        newFragmentState =
                            (FragmentView.FragmentState) ComponentPrefab
                                .fragmentPrefabToDrop
                                .SpawnInitialState(elementState.TileState,
                                    SpawnType.Reproduction);
                        SetRequiresApplication();
                    }

                    PrimedToProduce = false;
                }
            }

            public bool IsOutOfOrder()
            {
                return OutOfOrder;
            }
        }
    }
}
