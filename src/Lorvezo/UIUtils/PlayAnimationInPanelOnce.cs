/*
 * Plays a panel's animation once. Play opens the panel, enables the animator, fires the optional
 * sound and starts a coroutine that later disables the animator and closes the panel. Start calls
 * Stop, so the panel starts closed.
 */
using System.Collections;
using Lorvezo.Internal.NonNull;
using Lorvezo.Panels;
using Lorvezo.Primitives.Events;
using UnityEngine;

namespace Lorvezo.UIUtils
{
    [RequireComponent(typeof(Panel))]
    public class PlayAnimationInPanelOnce : MonoBehaviour
    {
        [Header("Output Events")]
        [SerializeField] SharedEvent sound;

        [SerializeField, NonNull] Panel panel;
        [SerializeField, NonNull] Animator animator;

        void Start()
        {
            Stop();
        }

        public void Play()
        {
            panel.Open();

            animator.enabled = true;
            if (sound != null) sound.Invoke();
            StartCoroutine(CloseWhenDone());
        }

        public void Stop()
        {
            animator.enabled = false;
            panel.Close();
        }

        IEnumerator CloseWhenDone()
        {
            // The integer part of normalizedTime counts loops, and rounding the start value gives
            // a baseline. For example, 0.1 rounds to 0, so closing happens once the time exceeds
            // 1.0.
            var normalizedTimeOffset = Mathf.RoundToInt(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            while (true)
            {
                if (animator.enabled)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime - normalizedTimeOffset > 1f)
                    {
                        Stop();
                        break;
                    }
                }

                yield return 0;
            }
        }
    }
}
