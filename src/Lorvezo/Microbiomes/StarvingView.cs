/*
 * Counts down an element's turns without food and destroys it by starvation at zero. Each death
 * phase, an element that has not eaten loses one turn; eating refills the count to the configured
 * maximum. A state made by Reproduce keeps the parent's count but skips one decrement. ApplyState
 * plays the death animation and applies destruction, or plays the life-loss sound, and always
 * refreshes the health display. ShowDeathIndicators reflects the predicted outcome.
 */
using System;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    public class StarvingView : ElementComponentView
    {
        /// <summary>
        /// Starting and refill count. Example: 3 means three unfed death phases in a row bring it
        /// to 0 and destroy the element.
        /// </summary>
        [Header("Settings")]
        [SerializeField, NonEmpty]
        private int starvesAfterNTurns = 3;

        /// <summary>
        /// Computed once, since the key is the same for every instance.
        /// </summary>
        private static readonly string ComponentKey = typeof(StarvingState).ToString() + typeof(StarvingView);
        
        public override AbstractElementComponentState InitialState()
        {
            return new StarvingState(this);
        }

        public override string GetComponentKey()
        {
            return ComponentKey;
        }

        protected override void ApplyState(ElementView.ElementState elementState, AbstractElementComponentState componentState)
        {
            var starvingState = (StarvingState) componentState;
            if (starvingState.IsDead)
            {
                RequireApplication();
                elementState.ElementView.Audio.PlayDie();
                // Destruction is applied only when the death animation finishes, and only then is
                // the component marked applied.
                elementState.ElementView.Animator.Animate(ElementAnimator.AnimatorTrigger.DieTrigger, () =>
                {
                    elementState.ApplyDestruction();
                    SetApplied();
                });
            }
            else if (starvingState.LostLife)
            {
                elementState.ElementView.Audio.PlayLooseLife();
            }

            // Runs on every apply, so the display shows the current count even when no life was
            // lost.
            elementState.ElementView.HealthDisplay.Show(starvingState.RemainingTurns.ToString());
        }

        public override void ShowDeathIndicators()
        {
            var starvingState = (StarvingState) predictedComponentState;
            if (starvingState.IsDead)
            {
                predictedElementState.ElementView.HealthDisplay.ShowWillDiePrediction();
            }
            else if (starvingState.LostLife)
            {
                predictedElementState.ElementView.HealthDisplay.ShowWillLooseLifePrediction();
            }
        }

        private class StarvingState : ElementComponentState<StarvingView>,
            IDeathPhaseLogic, IInitializeTurnLogic
        {
            /// <summary>
            /// Set on reproduced states so the newborn is not charged on its birth turn; cleared at
            /// turn start.
            /// </summary>
            private bool skipOnce;
            private bool lostLife;
            
            public int RemainingTurns { get; private set; }
            public bool LostLife => lostLife;
            /// <summary>
            /// Uses &lt;= so a count that goes below zero still counts as dead.
            /// </summary>
            public bool IsDead => RemainingTurns <= 0;

            /// <summary>
            /// Copies nothing of this class itself; callers set RemainingTurns and the flags in an
            /// object initializer.
            /// </summary>
            private StarvingState(StarvingState starvingState) : base(starvingState)
            {
            }
            public StarvingState(StarvingView starvingPrefab) : base(starvingPrefab)
            {
                RemainingTurns = starvingPrefab.starvesAfterNTurns;
                // Requires an apply for the new state, so the health display shows the starting
                // count.
                SetRequiresApplication();
            }

            public override AbstractElementComponentState Reproduce()
            {
                var starvingState = new StarvingState(this)
                {
                    RemainingTurns = RemainingTurns,
                    skipOnce = true
                };
                starvingState.SetRequiresApplication();
                return starvingState;
            }
            
            public override AbstractElementComponentState Clone()
            {
                // Either flag being set means the death phase of the current turn has already run.
                if (skipOnce || lostLife)
                {
                    throw new InvalidOperationException("Do not clone state mid-turn!");
                }
                return new StarvingState(this)
                {
                    RemainingTurns = RemainingTurns
                };
            }

            public void ExecuteDeathPhaseLogic(ElementView.ElementState elementState)
            {
                if (elementState.IsDestroyed)
                {
                    return;
                }

                // Unfed and not skipping: the count drops by one. Example: 1 becomes 0, so IsDead
                // holds and the element is destroyed by starvation in this phase.
                if (!elementState.HasEaten && !skipOnce)
                {
                    RemainingTurns--;
                    lostLife = true;
                    if (IsDead)
                    {
                        elementState.Destroy(DestructionType.Starvation);
                    }
                    SetRequiresApplication();
                }
                else if (elementState.HasEaten)
                {
                    // Eating refills the count, including on a skipped turn.
                    RemainingTurns = ComponentPrefab.starvesAfterNTurns;
                    SetRequiresApplication();
                }
            }
            
            public void ExecuteInitializeTurnLogic(ElementView.ElementState elementState)
            {
                // Clears the per-turn flags so LostLife and the birth skip cover only one turn.
                skipOnce = false;
                lostLife = false;
            }
        }
    }
}
