/*
 * Gives an element a consumption behaviour. In each consumption phase its nested state eats a
 * fragment of a configured prefab from half of the neighbouring tiles and from the element's own
 * tile. The neighbours are chosen by the parity of their index in
 * NeighbourDirection.DirectionsInOrder, and that parity can flip after each phase, so the two
 * halves take turns. Eaten fragments are marked destroyed at once and collected in a list, and
 * ApplyState later animates and applies each destruction. The list is emptied by the
 * turn-initialization logic, and Clone refuses to copy a state whose list is not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class CrossConsumptionView : ElementComponentView
    {
        /// <summary>
        /// Fragment prefab that is looked up on each gathered tile and eaten.
        /// </summary>
        [SerializeField] [NonNull] private FragmentView fragmentPrefabToEat;
        /// <summary>
        /// When cycleConsumptionDirs is off, the parity taken at construction is kept for every
        /// turn.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private bool cycleConsumptionDirs = true;
        /// <summary>
        /// Parity of the first consumption phase: true selects even direction indices, false odd
        /// ones.
        /// </summary>
        [SerializeField] private bool firstConsumptionCycleDirXPos = true;
        /// <summary>
        /// Optional. When set, the element works only if one of the gathered tiles still holds a
        /// not-destroyed fragment of this prefab; null switches the check off.
        /// </summary>
        [SerializeField] private FragmentView requireFragmentPrefabToWork;

        public override AbstractElementComponentState InitialState()
        {
            return new CrossConsumptionState(this);
        }

        public override string GetComponentKey()
        {
            // Adding a Type to a string uses Type.ToString, so the key is the view's full type
            // name followed by the nested state's name, e.g.
            // Lorvezo.Microbiomes.CrossConsumptionView+CrossConsumptionState.
            return typeof(CrossConsumptionView) + typeof(CrossConsumptionState).ToString();
        }

        protected override void ApplyState(ElementView.ElementState elementState,
            AbstractElementComponentState componentState)
        {
            var state = (CrossConsumptionState) componentState;
            // When nothing was eaten, nothing is played and RequireApplication is not called.
            if (state.GetHasEaten())
            {
                RequireApplication();
                // The first callback plays the sound once, then for each eaten fragment shows
                // particles at its tile and applies the destruction recorded during the logic
                // phase; the second callback marks the component applied.
                elementState.ElementView.Animator
                    .Animate(ElementAnimator.AnimatorTrigger.EatTrigger,
                        () =>
                        {
                            elementState.ElementView.Audio
                                .PlayEatFood();
                            state.GetEatenFragmentStates()
                                .ForEach(efs =>
                                {
                                    elementState.ElementView.Particles
                                        .ShowEatParticles(
                                            efs.TileState.TileView.transform
                                                .position);
                                    efs.ApplyDestruction();
                                });
                        },
                        () => SetApplied()
                    );
            }
        }

        public override void ShowConsumptionIndicators()
        {
            if (((CrossConsumptionState) predictedComponentState).GetHasEaten())
                predictedElementState.ElementView.PredictionController
                    .ShowConsumeIndicator();
        }

        private class CrossConsumptionState :
            ElementComponentState<CrossConsumptionView>,
            IConsumptionPhaseLogic,
            IInitializeTurnLogic,
            IConsumer,
            IOutOfOrder
        {
            /// <summary>
            /// Fragments eaten in the current turn. The consumption phase fills it, turn start
            /// empties it, and the copy constructor never carries it over.
            /// </summary>
            private readonly List<FragmentView.FragmentState>
                eatenFragmentStates = new List<FragmentView.FragmentState>();

            private bool nextConsumptionCycleDirXPos = true;

            public CrossConsumptionState(CrossConsumptionView crossConsumptionPrefab) :
                base(crossConsumptionPrefab)
            {
                nextConsumptionCycleDirXPos =
                    crossConsumptionPrefab.firstConsumptionCycleDirXPos;
            }

            /// <summary>
            /// Copies the parity and the out-of-order flag; the new state's eaten list starts
            /// empty.
            /// </summary>
            public CrossConsumptionState(
                CrossConsumptionState crossConsumptionState) :
                base(crossConsumptionState)
            {
                nextConsumptionCycleDirXPos =
                    crossConsumptionState.nextConsumptionCycleDirXPos;
                OutOfOrder = crossConsumptionState.OutOfOrder;
            }

            private bool OutOfOrder { get; set; }

            public override AbstractElementComponentState Clone()
            {
                // A state that holds eaten fragments is mid-turn, so cloning it throws. Reproduce
                // below has no such check.
                if (eatenFragmentStates.Any())
                    throw new InvalidOperationException(
                        "Do not clone state mid-turn!");
                return new CrossConsumptionState(this);
            }

            public override AbstractElementComponentState Reproduce()
            {
                return new CrossConsumptionState(this);
            }

            public void ExecuteConsumptionPhaseLogic(
                ElementView.ElementState elementState)
            {

                // Example: if DirectionsInOrder had four entries, parity true keeps indices 0 and
                // 2, and false keeps 1 and 3 through (i + 1) % 2 == 0. The own tile is appended,
                // and null neighbours are dropped afterwards.
                var tileStatesToSuckFrom = NeighbourDirection
                    .DirectionsInOrder
                    .Where((dir, i) =>
                        nextConsumptionCycleDirXPos
                            ? i % 2 == 0
                            : (i + 1) % 2 == 0)
                    .Select(dir => elementState.TileState.GetNeighbour(dir))
                    .Concat(new[] {elementState.TileState})
                    .Where(ts => ts != null)
                    .ToList();

                // Computed before the destroyed check, so the flag is refreshed every phase. If no
                // tiles were gathered, All returns true and the element counts as out of order
                // whenever a required prefab is set.
                OutOfOrder = ComponentView.requireFragmentPrefabToWork != null
                             && tileStatesToSuckFrom.All(ts =>
                                 ts.NotDestroyedFragmentStates.None(
                                     fs => fs.FragmentPrefab ==
                                           ComponentView
                                               .requireFragmentPrefabToWork));

                // Returning here also skips the parity flip, so a destroyed or out-of-order
                // element keeps its direction.
                if (elementState.IsDestroyed || OutOfOrder) return;

                // Tiles without the eaten prefab give null and are skipped. Each found fragment is
                // recorded and destroyed as consumption, so SetRequiresApplication runs once per
                // fragment.
                tileStatesToSuckFrom
                    .Select(ts =>
                        ts.GetFragmentStateOfPrefab(
                            ComponentPrefab.fragmentPrefabToEat))
                    .Where(fs => fs != null)
                    .ForEach(fs =>
                    {
                        eatenFragmentStates.Add(fs);
                        fs.Destroy(DestructionType.Consumption);
                        SetRequiresApplication();
                    });

                // The flip happens even when nothing was eaten, so the sides alternate by turn.
                if (ComponentPrefab.cycleConsumptionDirs)
                    nextConsumptionCycleDirXPos = !nextConsumptionCycleDirXPos;
            }

            public void ExecuteInitializeTurnLogic(
                ElementView.ElementState elementState)
            {
                // Once emptied, GetHasEaten is false and Clone is allowed again.
                eatenFragmentStates.Clear();
            }

            public bool GetHasEaten()
            {
                return eatenFragmentStates.Any();
            }

            public IEnumerable<FragmentView.FragmentState>
                GetEatenFragmentStates()
            {
                return eatenFragmentStates;
            }

            public IEnumerable<ElementView.ElementState>
                GetEatenElementStates()
            {
                // Only fragments are eaten, never elements.
                return Array.Empty<ElementView.ElementState>();
            }

            public bool IsOutOfOrder()
            {
                return OutOfOrder;
            }
        }
    }
}
