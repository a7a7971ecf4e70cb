using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Panels
{
    /// <summary>
    /// Shows and hides its content. With a transition duration, opening and closing take that long
    /// and IsAnimating is true meanwhile; the complete events come at the end, at once without one.
    /// </summary>
    public class Panel : MonoBehaviour
    {
        [SerializeField, NonNull] GameObject content;
        [SerializeField] float transitionDuration;

        [NonSerialized] bool isOpen;
        [NonSerialized] float transitionLeft;

        public event Action OnOpenCompleteE;
        public event Action OnCloseCompleteE;

        public bool IsOpen => isOpen;
        public bool IsAnimating => transitionLeft > 0f;

        void Awake()
        {
            isOpen = content.activeSelf;
        }

        void Update()
        {
            if (!IsAnimating) return;

            transitionLeft -= Time.deltaTime;
            if (!IsAnimating) Complete();
        }

        public void Open() => SetOpen(true);

        public void Close() => SetOpen(false);

        public void Toggle() => SetOpen(!isOpen);

        /// <summary>
        /// Opening shows the content at once, closing hides it at the end of the transition.
        /// </summary>
        public void SetOpen(bool open)
        {
            isOpen = open;
            if (open) content.SetActive(true);

            transitionLeft = transitionDuration;
            if (!IsAnimating) Complete();
        }

        public void ResetOnOpenCompleteE() => OnOpenCompleteE = null;

        void Complete()
        {
            transitionLeft = 0f;
            if (isOpen)
            {
                OnOpenCompleteE?.Invoke();
            }
            else
            {
                content.SetActive(false);
                OnCloseCompleteE?.Invoke();
            }
        }
    }
}
