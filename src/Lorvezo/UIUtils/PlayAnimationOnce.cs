/*
 * Plays the animator's current animation once from its start and reports it. Play enables and
 * rebinds the animator, raises OnPlaying and onPlaying, then starts a coroutine. Once normalised
 * time runs past one cycle from its rounded start, the coroutine disables the animator and raises
 * OnPlayed and onPlayed. Start disables the animator first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using NonNull = Lorvezo.Internal.NonNull.NonNullAttribute;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(Animator))]
    public class PlayAnimationOnce : MonoBehaviour
    {
        [SerializeField] UnityEvent onPlaying;
        [SerializeField] UnityEvent onPlayed;

        [SerializeField, NonNull] Animator animator;

        public event Action OnPlaying;
        public event Action OnPlayed;

        void Start()
        {
            Stop();
        }

        [ContextMenu("Play")]
        public void Play()
        {
            animator.enabled = true;
            animator.Rebind(); // Play from the beginning.
            OnPlaying?.Invoke();
            onPlaying.Invoke();
            StartCoroutine(StopWhenDone());
        }

        void Stop()
        {
            animator.enabled = false;
        }

        [ContextMenu("Abort")]
        public void Abort()
        {
            StopAllCoroutines();
        }

        IEnumerator StopWhenDone()
        {
            var normalizedTimeOffset = Mathf.RoundToInt(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            while (true)
            {
                // While the animator is disabled, the check is skipped, but the coroutine keeps
                // waiting frame by frame.
                if (animator.enabled)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime - normalizedTimeOffset > 1f)
                    {
                        Stop();
                        OnPlayed?.Invoke();
                        onPlayed.Invoke();
                        break;
                    }
                }

                yield return 0;
            }
        }
    }
}
