/*
 * Forwards Unity EventSystem pointer callbacks (down, up, click, enter, exit) on this object to
 * two kinds of listener: C# events that receive the PointerEventData, and UnityEvents wired in the
 * Inspector that take no arguments. Each callback raises the C# event first, then the UnityEvent,
 * so code subscribers run before Inspector listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Lorvezo.UIUtils
{
    public class PointerHandler : MonoBehaviour,
        IPointerUpHandler,
        IPointerDownHandler,
        IPointerClickHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Inspector listeners are called with no arguments, so they never see the pointer data.
        /// </summary>
        [SerializeField]
        private UnityEvent onPointerDown;
        [SerializeField]
        private UnityEvent onPointerUp;
        [SerializeField]
        private UnityEvent onPointerClick;
        [SerializeField]
        private UnityEvent onPointerEnter;
        [SerializeField]
        private UnityEvent onPointerExit;

        /// <summary>
        /// Code subscribers get the raw PointerEventData; the null-conditional call skips the event
        /// when nobody has subscribed.
        /// </summary>
        public event Action<PointerEventData> OnPointerDownE;
        public event Action<PointerEventData> OnPointerUpE;
        public event Action<PointerEventData> OnPointerClickE;
        public event Action<PointerEventData> OnPointerEnterE;
        public event Action<PointerEventData> OnPointerExitE;

        public void OnPointerDown (PointerEventData eventData)
        {
            OnPointerDownE?.Invoke(eventData);
            onPointerDown.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUpE?.Invoke(eventData);
            onPointerUp.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnPointerClickE?.Invoke(eventData);
            onPointerClick.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerEnterE?.Invoke(eventData);
            onPointerEnter.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitE?.Invoke(eventData);
            onPointerExit.Invoke();
        }
    }
}
