/*
 * Plays an element's Animator triggers and runs callbacks at points within those animations. A
 * callback is first stored per trigger in an "awaiting start" dictionary. OnAnimationStart moves
 * it into an "awaiting trigger" or "awaiting end" dictionary, and OnAnimationTrigger or
 * OnAnimationEnd then runs it once and drops it. These three handlers take a trigger name string
 * and are not called from this class, so they are reached by name from outside it. RotateUntil
 * uses the same flow to chain rotate animations, turning 45 degrees per finished animation until
 * the wanted direction is reached. AnimatorTrigger maps the fixed trigger names to their Animator
 * hashes and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    public class ElementAnimator : MonoBehaviour
    {
        [SerializeField] [NonNull] private Animator animator;
        [SerializeField] [NonNull] private Transform modelRootBone;
        /// <summary>
        /// When set, RotateUntil may jump straight to the target direction instead of playing one
        /// animation per step.
        /// </summary>
        [SerializeField] [NonNull] private bool snapRotation;

        public NeighbourDirection.Direction Facing => facing;

        /// <summary>
        /// Callbacks for the trigger point inside an animation that has not started yet. They move
        /// to the next dictionary once the animation starts.
        /// </summary>
        private Dictionary<AnimatorTrigger, Action> onTriggerAnimationAwaitingStart = new();
        private Dictionary<AnimatorTrigger, Action> onTriggerAnimationAwaitingTrigger = new();

        /// <summary>
        /// Completion callbacks wait here until their animation's start is reported, so only an
        /// animation started after registration can complete them.
        /// </summary>
        private Dictionary<AnimatorTrigger, Action> onCompletedAnimationAwaitingStart = new();
        private Dictionary<AnimatorTrigger, Action> onCompletedAnimationAwaitingEnd = new();
        
        /// <summary>
        /// Not serialized, so it begins at the enum's default value. Rotation code in this class is
        /// the only thing that changes it.
        /// </summary>
        [NonSerialized] private NeighbourDirection.Direction facing;

        public Animator Animator => animator;
        
        private void Start()
        {
            // Scaling the model root to zero hides the model from the first frame. It stays hidden
            // until other code sets a non-zero scale.
            modelRootBone.localScale = Vector3.zero;
        }

        /// <summary>
        /// Registers a completion callback without firing the trigger. It runs when the next
        /// started animation for this trigger ends, however that animation was set off.
        /// </summary>
        public void AddOnCompleted(AnimatorTrigger trigger, Action onCompleted) 
            => AddToDict(trigger, onCompleted, onCompletedAnimationAwaitingStart);

        public void Animate(AnimatorTrigger trigger) => animator.SetTrigger(trigger.Trigger);

        public void Animate(AnimatorTrigger trigger, Action onTrigger, Action onCompleted)
        {                    
            // Both callbacks are registered before the trigger fires. This way the start event,
            // even if it comes right away, finds them.
            AddToDict(trigger, onTrigger, onTriggerAnimationAwaitingStart);
            Animate(trigger, onCompleted);
        }
        
        public void Animate(AnimatorTrigger trigger, Action onCompleted)
        {
            AddToDict(trigger, onCompleted, onCompletedAnimationAwaitingStart);
            Animate(trigger);
        }

        /// <summary>
        /// Adding null first and then using += combines delegates. A second action for the same
        /// trigger is chained, not overwritten, and every chained action runs in one call when the
        /// entry is invoked.
        /// </summary>
        private void AddToDict(AnimatorTrigger trigger, Action action, Dictionary<AnimatorTrigger, Action> dict)
        {
            if (!dict.ContainsKey(trigger))
            {
                dict.Add(trigger, null);
            }
            
            dict[trigger] += action;
        }

        /// <summary>
        /// If snapping is off, each pass plays one rotate animation, and its end rotates 45
        /// degrees, advances facing by Next and calls this method again. Example: with dir three
        /// Next steps ahead of facing, three animations play and onCompleted runs on the fourth
        /// pass, when facing equals dir.
        /// </summary>
        public void RotateUntil(NeighbourDirection.Direction dir, Action onCompleted)
        {
            if (facing == dir)
            {
                onCompleted();
                return;
            }
            if (snapRotation)
            {
                // With snapping on, if both directions are in EvenDirectionsInOrder the turn is
                // instant. Otherwise the element snaps to the direction just before dir, so
                // exactly one animated step remains.
                if (NeighbourDirection.EvenDirectionsInOrder.Contains(dir)
                    && NeighbourDirection.EvenDirectionsInOrder.Contains(facing))
                {
                    SetFacing(dir);
                    onCompleted();
                    return;
                }

                SetFacing(NeighbourDirection.Previous(dir));
            }
            
            // The step callback goes into the awaiting-start dictionary, not the awaiting-end one.
            // OnAnimationEnd removes its entry after invoking, so the next step, registered during
            // that call, is not lost.
            AddToDict(AnimatorTrigger.RotateTrigger,  () =>
            {
                transform.Rotate(Vector3.up, 45f);
                facing = NeighbourDirection.Next(facing);
                RotateUntil(dir, onCompleted);
            }, onCompletedAnimationAwaitingStart);
            animator.SetTrigger(AnimatorTrigger.RotateTrigger.Trigger);
        }

        /// <summary>
        /// Turns instantly, 45 degrees per Next step, with no animation. The loop ends only if
        /// repeated Next calls reach dir.
        /// </summary>
        public void SetFacing(NeighbourDirection.Direction dir)
        {
            while (facing != dir)
            {
                transform.Rotate(Vector3.up, 45f);
                facing = NeighbourDirection.Next(facing);
            }
        }

        /// <summary>
        /// Entries are merged with AddToDict rather than assigned. Callbacks still waiting on an
        /// earlier start of the same trigger are kept alongside the new ones.
        /// </summary>
        private void OnAnimationStart(string key)
        {
            // GetTrigger throws for a name outside the known set, so an unknown key stops this
            // handler before any dictionary is touched.
            AnimatorTrigger animatorTrigger = AnimatorTrigger.GetTrigger(key);
            if (onCompletedAnimationAwaitingStart.ContainsKey(animatorTrigger))
            {
                AddToDict(animatorTrigger, onCompletedAnimationAwaitingStart[animatorTrigger], onCompletedAnimationAwaitingEnd);
                onCompletedAnimationAwaitingStart.Remove(animatorTrigger);
            }

            if (onTriggerAnimationAwaitingStart.ContainsKey(animatorTrigger))
            {
                AddToDict(animatorTrigger, onTriggerAnimationAwaitingStart[animatorTrigger], onTriggerAnimationAwaitingTrigger);
                onTriggerAnimationAwaitingStart.Remove(animatorTrigger);
            }
        }

        private void OnAnimationEnd(string key)
        {
            AnimatorTrigger animatorTrigger = AnimatorTrigger.GetTrigger(key);
            if (onCompletedAnimationAwaitingEnd.ContainsKey(animatorTrigger))
            {
                // The combined delegate runs first and the entry is removed afterwards. Every
                // callback moved here at start fires exactly once, at the first end reported after
                // that start.
                onCompletedAnimationAwaitingEnd[animatorTrigger]();
                onCompletedAnimationAwaitingEnd.Remove(animatorTrigger);
            }
        }
        
        private void OnAnimationTrigger(string key)
        {
            AnimatorTrigger animatorTrigger = AnimatorTrigger.GetTrigger(key);
            if (onTriggerAnimationAwaitingTrigger.ContainsKey(animatorTrigger))
            {
                // Fires the trigger-point callbacks once, then clears them, so a second trigger
                // event in the same animation does nothing.
                onTriggerAnimationAwaitingTrigger[animatorTrigger]();
                onTriggerAnimationAwaitingTrigger.Remove(animatorTrigger);
            }
        }
        
        /// <summary>
        /// Equality and hashing use only the Animator hash. This lets the struct act as a
        /// dictionary key, and two values built from the same name compare equal.
        /// </summary>
        public struct AnimatorTrigger : IEquatable<AnimatorTrigger>
        {
            private static readonly string MoveTriggerString = "move";
            private static readonly string RotateTriggerString = "rotate";
            private static readonly string DivideTriggerString = "divide";
            private static readonly string DivideDiagonalTriggerString = "divide_diagonal";
            private static readonly string DieTriggerString = "die";
            private static readonly string EatTriggerString = "eat";
            private static readonly string ProduceTriggerString = "produce";
            private static readonly string DroppedTriggerString = "dropped";
            private static readonly string NewbornTriggerString = "newborn";
            private static readonly string NewbornDiagonalTriggerString = "newborn_diagonal";
            private static readonly string IdleTriggerString = "idle";
            private static readonly string MoveDiagonalTriggerString = "move_diagonal";
            private static readonly string GhostMoveTriggerString = "ghostmove";
            private static readonly string GhostMoveDiagonalTriggerString = "ghostmove_diagonal";
            private static readonly string GhostDeselectTriggerString = "ghost_deselect";
            
            /// <summary>
            /// Static initializers run in the order they appear. These hashes need the strings
            /// above, and StringTriggerDict needs the trigger properties below. Moving the
            /// dictionary above them would store default structs with Trigger 0.
            /// </summary>
            private static readonly int MoveTriggerInt = Animator.StringToHash(MoveTriggerString);
            private static readonly int RotateTriggerInt = Animator.StringToHash(RotateTriggerString);
            private static readonly int DivideTriggerInt = Animator.StringToHash(DivideTriggerString);
            private static readonly int DivideDiagonalTriggerInt = Animator.StringToHash(DivideDiagonalTriggerString);
            private static readonly int DieTriggerInt = Animator.StringToHash(DieTriggerString);
            private static readonly int EatTriggerInt = Animator.StringToHash(EatTriggerString);
            private static readonly int ProduceTriggerInt = Animator.StringToHash(ProduceTriggerString);
            private static readonly int DroppedTriggerInt = Animator.StringToHash(DroppedTriggerString);
            private static readonly int NewbornTriggerInt = Animator.StringToHash(NewbornTriggerString);
            private static readonly int NewbornDiagonalTriggerInt = Animator.StringToHash(NewbornDiagonalTriggerString);
            private static readonly int IdleTriggerInt = Animator.StringToHash(IdleTriggerString);
            private static readonly int MoveDiagonalTriggerInt = Animator.StringToHash(MoveDiagonalTriggerString);
            private static readonly int GhostMoveTriggerInt = Animator.StringToHash(GhostMoveTriggerString);
            private static readonly int GhostMoveDiagonalTriggerInt = Animator.StringToHash(GhostMoveDiagonalTriggerString);
            private static readonly int GhostDeselectTriggerInt = Animator.StringToHash(GhostDeselectTriggerString);

            public int Trigger { get; }
            
            private AnimatorTrigger(int trigger) => Trigger = trigger;

            public static AnimatorTrigger MoveTrigger { get; } = new AnimatorTrigger(MoveTriggerInt);
            public static AnimatorTrigger RotateTrigger { get; } = new AnimatorTrigger(RotateTriggerInt);
            public static AnimatorTrigger DivideTrigger { get; } = new AnimatorTrigger(DivideTriggerInt);
            public static AnimatorTrigger DivideDiagonalTrigger { get; } = new AnimatorTrigger(DivideDiagonalTriggerInt);
            public static AnimatorTrigger DieTrigger { get; } = new AnimatorTrigger(DieTriggerInt);
            public static AnimatorTrigger EatTrigger { get; } = new AnimatorTrigger(EatTriggerInt);
            public static AnimatorTrigger ProduceTrigger { get; } = new AnimatorTrigger(ProduceTriggerInt);
            public static AnimatorTrigger DroppedTrigger { get; } = new AnimatorTrigger(DroppedTriggerInt);
            public static AnimatorTrigger NewbornTrigger { get; } = new AnimatorTrigger(NewbornTriggerInt);
            public static AnimatorTrigger NewbornDiagonalTrigger { get; } = new AnimatorTrigger(NewbornDiagonalTriggerInt);
            public static AnimatorTrigger IdleTrigger { get; } = new AnimatorTrigger(IdleTriggerInt);
            public static AnimatorTrigger MoveDiagonalTrigger { get; } = new AnimatorTrigger(MoveDiagonalTriggerInt);
            public static AnimatorTrigger GhostMoveTrigger { get; } = new AnimatorTrigger(GhostMoveTriggerInt);
            public static AnimatorTrigger GhostMoveDiagonalTrigger { get; } = new AnimatorTrigger(GhostMoveDiagonalTriggerInt);
            public static AnimatorTrigger GhostDeselectTrigger { get; } = new AnimatorTrigger(GhostDeselectTriggerInt);

            private static readonly Dictionary<string, AnimatorTrigger> StringTriggerDict = new()
            {
                { MoveTriggerString, MoveTrigger },
                { RotateTriggerString, RotateTrigger },
                { DivideTriggerString, DivideTrigger },
                { DivideDiagonalTriggerString, DivideDiagonalTrigger },
                { DieTriggerString, DieTrigger },
                { EatTriggerString, EatTrigger },
                { ProduceTriggerString, ProduceTrigger },
                { DroppedTriggerString, DroppedTrigger },
                { NewbornTriggerString, NewbornTrigger },
                { NewbornDiagonalTriggerString, NewbornDiagonalTrigger },
                { IdleTriggerString, IdleTrigger },
                { MoveDiagonalTriggerString, MoveDiagonalTrigger },
                { GhostMoveTriggerString, GhostMoveTrigger },
                { GhostMoveDiagonalTriggerString, GhostMoveDiagonalTrigger },
                { GhostDeselectTriggerString, GhostDeselectTrigger },
            };

            /// <summary>
            /// Converts a name received by an animation handler back to its trigger. Names not in
            /// StringTriggerDict throw ArgumentOutOfRangeException.
            /// </summary>
            public static AnimatorTrigger GetTrigger(string triggerString)
            {
                if (StringTriggerDict.ContainsKey(triggerString))
                {
                    return StringTriggerDict[triggerString];
                }

                throw new ArgumentOutOfRangeException($"Could not find Trigger of String '{triggerString}'.");
            }

            public bool Equals(AnimatorTrigger other)
            {
                return Trigger == other.Trigger;
            }

            public override bool Equals(object obj)
            {
                return obj is AnimatorTrigger other && Equals(other);
            }

            public override int GetHashCode()
            {
                // The Animator hash itself serves as the hash code, which matches Equals comparing
                // only that value.
                return Trigger;
            }
        }
    }
}
