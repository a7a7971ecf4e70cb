/*
 * Lets an element eat one nearby fragment or element per consumption phase, then plays that meal
 * back on screen. During the phase, ConsumptionState checks the optional required fragment on the
 * element's own tile. It then searches tiles breadth-first out to the configured range, calls
 * Destroy on the first edible match and records it. Later ApplyState reads the recorded meal to
 * run the eat animation, sound, particles and the victim's destruction. The record is cleared at
 * each turn's initialization, and Clone refuses to copy the state while a meal is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class ConsumptionView : ElementComponentView
    {
        [Header("Settings")]
        [SerializeField] private int range = default;
        /// <summary>
        /// Order matters: on a tile holding several edible fragments, the earliest prefab in this
        /// list with an undestroyed fragment is eaten.
        /// </summary>
        [SerializeField] private List<FragmentView> fragmentPrefabsToEat = new List<FragmentView>();
        [SerializeField] private List<ElementView> elementPrefabsToEat = new List<ElementView>();
        /// <summary>
        /// Selects which of the two lists is used; any other enum value throws in both OnValidate
        /// and TryConsumingOn.
        /// </summary>
        [SerializeField] private PlaceableTypes placeableType = default;
        /// <summary>
        /// When set, the element eats only while its own tile holds a not-destroyed fragment of
        /// this prefab; otherwise the state is flagged out of order.
        /// </summary>
        [SerializeField] private FragmentView requireFragmentPrefabToWork = default;

        public override AbstractElementComponentState InitialState() => new ConsumptionState(this);

        public override string GetComponentKey() => $"{typeof(ConsumptionView)}{typeof(ConsumptionState)}";

        /// <summary>
        /// Runs only when the phase recorded a meal, and only the recorded list's first entry is
        /// shown, since the search stops at the first successful eat.
        /// </summary>
        protected override void ApplyState(ElementView.ElementState elementState, AbstractElementComponentState componentState)
        {
            var consumptionState = (ConsumptionState)componentState;
            if (consumptionState.GetHasEaten())
            {
                RequireApplication();

                if (consumptionState.GetEatenElementStates().Any())
                {
                    // This second RequireApplication pairs with the extra SetApplied that runs
                    // once the victim's die animation ends, on top of the one passed as Animate's
                    // second callback.
                    RequireApplication();
                    elementState
                        .ElementView
                        .Animator.Animate(ElementAnimator.AnimatorTrigger.EatTrigger, () =>
                        {
                            elementState.ElementView.Audio.PlayEatFood();
                            elementState.ElementView.Particles.ShowEatParticles(consumptionState.GetEatenElementStates().First().TileState.TileView.transform.position);
                            consumptionState.GetEatenElementStates().First().ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.DieTrigger, () =>
                            {
                                // The eaten element is removed only after its own die animation,
                                // which is nested inside the eater's eat animation.
                                consumptionState.GetEatenElementStates().First().ApplyDestruction();
                                SetApplied();
                            });
                        }, SetApplied);
                }
                else if (consumptionState.GetEatenFragmentStates().Any())
                {
                    elementState
                        .ElementView
                        .Animator.Animate(ElementAnimator.AnimatorTrigger.EatTrigger, () =>
                        {
                            elementState.ElementView.Audio.PlayEatFood();
                            elementState.ElementView.Particles.ShowEatParticles(consumptionState.GetEatenFragmentStates().First().TileState.TileView.transform.position);
                            // Fragments get no death animation; their destruction is applied
                            // straight from the eat animation's callback.
                            consumptionState.GetEatenFragmentStates().First().ApplyDestruction();
                        }, SetApplied);
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        public override void ShowConsumptionIndicators()
        {
            // Reads the predicted state, which may be null, so every access is null-conditional
            // and nothing is shown then.
            var consumptionState = (ConsumptionState)predictedComponentState;
            if (consumptionState?.GetHasEaten() == true)
            {
                predictedElementState?.ElementView?.PredictionController?.ShowConsumeIndicator();
                // Only eaten elements get a will-die prediction; an eaten fragment shows just the
                // eater's consume indicator.
                consumptionState.GetEatenElementStates()?.ForEach(es =>
                {
                    if (es?.ElementView != null)
                    {
                        es?.ElementView?.HealthDisplay?.ShowWillDiePrediction();
                    }
                });
            }
        }
        
        private void OnValidate()
        {
            // A negative range is logged and clamped to 0 so the search loop never sees it.
            if (range < 0)
            {
                Debug.LogError($"Range must be > 0 on {transform.GetPath()}.");
                range = 0;
            }
            // Each type must have a non-empty list without null entries, and the other type's list
            // must be empty; violations are only logged.
            switch (placeableType)
            {
                case PlaceableTypes.Fragments:
                    if (fragmentPrefabsToEat.Count == 0)
                    {
                        Debug.LogError($"You have not configured any Fragments that can be eaten on {transform.GetPath()}.");
                    }
                    if (fragmentPrefabsToEat.Any(view => view == null))
                    {
                        Debug.LogError($"There are null entries in the lists of Fragments to be eaten on {transform.GetPath()}.");
                    }
                    if (elementPrefabsToEat.Count != 0)
                    {
                        Debug.LogError($"You have configured Elements to be eaten but set ConsumptionType to Fragments on {transform.GetPath()}.");
                    }
                    break;
                case PlaceableTypes.Elements:
                    if (elementPrefabsToEat.Count == 0)
                    {
                        Debug.LogError($"You have not configured any Elements that can be eaten on {transform.GetPath()}.");
                    }
                    if (elementPrefabsToEat.Any(view => view == null))
                    {
                        Debug.LogError($"There are null entries in the lists of Elements to be eaten on {transform.GetPath()}.");
                    }
                    if (fragmentPrefabsToEat.Count != 0)
                    {
                        Debug.LogError($"You have configured Fragments to be eaten but set ConsumptionType to Elements on {transform.GetPath()}.");
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private class ConsumptionState : ElementComponentState<ConsumptionView>, IConsumptionPhaseLogic, IInitializeTurnLogic, IConsumer, IOutOfOrder
        {
            /// <summary>
            /// Across both lists at most one entry exists per turn: the search returns after the
            /// first meal, and a new meal clears the other list.
            /// </summary>
            private readonly List<FragmentView.FragmentState> eatenFragmentStates = new List<FragmentView.FragmentState>();
            private readonly List<ElementView.ElementState> eatenElementStates = new List<ElementView.ElementState>();
            private bool OutOfOrder { get; set; }

            public ConsumptionState(ConsumptionView componentPrefab) : base(componentPrefab)
            {
            }

            /// <summary>
            /// The copy takes only OutOfOrder; both eaten lists start empty.
            /// </summary>
            private ConsumptionState(ConsumptionState componentState) : base(componentState)
            {
                OutOfOrder = componentState.OutOfOrder;
            }
            
            public override AbstractElementComponentState Clone()
            {
                // Recorded meals reference other tiles' states, so cloning is allowed only after
                // ExecuteInitializeTurnLogic has cleared them.
                if (eatenFragmentStates.Any() || eatenElementStates.Any())
                {
                    throw new InvalidOperationException("Do not clone state mid-turn!");
                }
                return new ConsumptionState(this);
            }

            /// <summary>
            /// Unlike Clone, this copies even mid-turn and drops any recorded meal.
            /// </summary>
            public override AbstractElementComponentState Reproduce() => new ConsumptionState(this);

            public bool IsOutOfOrder() => OutOfOrder;

            public void ExecuteInitializeTurnLogic(ElementView.ElementState elementState)
            {
                // Clearing here resets GetHasEaten, so ApplyState shows nothing until the next
                // consumption phase eats again.
                eatenFragmentStates.Clear();
                eatenElementStates.Clear();
            }

            public void ExecuteConsumptionPhaseLogic(ElementView.ElementState elementState)
            {
                // Recomputed every phase and kept after the early return below, so IsOutOfOrder
                // reflects this phase's own-tile check.
                OutOfOrder = ComponentView.requireFragmentPrefabToWork != null &&
                             elementState.TileState.NotDestroyedFragmentStates.None(fs => fs.FragmentPrefab == ComponentView.requireFragmentPrefabToWork);
                if (elementState.IsDestroyed || OutOfOrder)
                {
                    return;
                }
                var visited = new List<TileView.TileState>();
                // Used as a FIFO queue, taken from the front, so tiles are tried in breadth-first
                // order and the nearest edible tile wins.
                var stack = new List<KeyValuePair<int, TileView.TileState>>();
                // The element's own tile is tried first, at distance zero, before any neighbour; for
                // elements it holds only the eater itself, so it is skipped.
                if (ComponentPrefab.placeableType != PlaceableTypes.Elements) TryConsumingOn(elementState.TileState);
                // Seeding the own tile at distance 0 makes its neighbours distance 1; a meal on
                // the own tile skips the search.
                if (GetHasEaten() == false && ComponentPrefab.range > 0)
                {
                    stack.Add(new KeyValuePair<int, TileView.TileState>(0, elementState.TileState));
                }

                while (stack.Count > 0)
                {
                    var pop = stack[0];
                    stack.RemoveAt(0);

                    // Only tiles below range expand; with range 2 the neighbours are tried at 1,
                    // their neighbours at 2, and tiles at 2 are never expanded.
                    if (pop.Key < ComponentPrefab.range)
                    {
                        foreach (var direction in NeighbourDirection.DirectionsInOrder)
                        {
                            if (pop.Value.HasNeighbour(direction))
                            {
                                var newTileState = pop.Value.GetNeighbour(direction);
                                // A tile already expanded or still queued is skipped, so each tile
                                // is tried at most once.
                                if (visited.Contains(newTileState) == false &&
                                    stack.All(pair => pair.Value != newTileState))
                                {
                                    TryConsumingOn(newTileState);
                                    if (GetHasEaten())
                                    {
                                        // The first meal ends the search; among tiles at equal
                                        // distance, the order of DirectionsInOrder decides which
                                        // is tried first.
                                        return;
                                    }
                                    stack.Add(new KeyValuePair<int, TileView.TileState>(pop.Key + 1, newTileState));
                                }
                            }
                        }
                    }

                    stack.Remove(pop);
                    visited.Add(pop.Value);
                }
            }

            private void TryConsumingOn(TileView.TileState tileState)
            {
                // Calls Destroy on the matched state now with Consumption as its type, and leaves
                // ApplyDestruction to ApplyState after the animations.
                switch (ComponentPrefab.placeableType)
                {
                    case PlaceableTypes.Fragments:
                        var foundFragment = default(FragmentView.FragmentState);
                        // foundFragment survives the loop only through the break, so a match that
                        // already has a destruction type is dropped and the next prefab is
                        // checked.
                        foreach (var fragmentPrefab in ComponentPrefab.fragmentPrefabsToEat)
                        {
                            foundFragment = tileState.GetFragmentStateOfPrefab(fragmentPrefab);
                            if (foundFragment != null)
                            {
                                if (foundFragment.DestructionType == DestructionType.None)
                                {
                                    break;
                                }
                                foundFragment = null;
                            }
                        }

                        if (foundFragment != null)
                        {
                            foundFragment.Destroy(DestructionType.Consumption);
                            eatenFragmentStates.Add(foundFragment);
                            // Keeps the two lists exclusive so ApplyState's branch choice is
                            // unambiguous.
                            eatenElementStates.Clear();
                            SetRequiresApplication();
                        }
                        break;
                    case PlaceableTypes.Elements:
                        if (tileState.HasNotDestroyedElement)
                        {
                            var foundElement = default(ElementView.ElementState);
                            foreach (var elementView in ComponentPrefab.elementPrefabsToEat)
                            {
                                // Only the tile's single not-destroyed element is checked against
                                // the list, and the first matching prefab ends the loop.
                                if (tileState.NotDestroyedElementState.ElementPrefab == elementView &&
                                    tileState.NotDestroyedElementState.IsDestroyed == false)
                                {
                                    foundElement = tileState.NotDestroyedElementState;
                                }
                                if (foundElement != null)
                                {
                                    break;
                                }
                            }
                            if (foundElement != null)
                            {
                                foundElement.Destroy(DestructionType.Consumption);
                                eatenFragmentStates.Clear();
                                eatenElementStates.Add(foundElement);
                                SetRequiresApplication();
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// True once either list holds an entry; the search loop polls this after every tried
            /// tile.
            /// </summary>
            public bool GetHasEaten() => eatenFragmentStates.Any() || eatenElementStates.Any();

            public IEnumerable<FragmentView.FragmentState> GetEatenFragmentStates() => eatenFragmentStates;

            public IEnumerable<ElementView.ElementState> GetEatenElementStates() => eatenElementStates;
        }
    }
}
