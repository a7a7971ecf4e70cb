/*
 * Decides, for each drag on an element button, whether the gesture scrolls the list or starts
 * dragging the element out for placing. When only one of the two is enabled, OnBeginDrag makes the
 * choice; when both are, it stores the start position and OnDrag chooses by the dominant axis once
 * movement passes the threshold.
 */
using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    public class DragPlaceableOrScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] [NonNull] private DragPlaceableForPlacing dragPlaceableForPlacing;
        [SerializeField] [NonNull] private ScrollRect scrollRect;
        [SerializeField] [NonNull] private RectTransform rectTransform;

        [NonSerialized] private bool draggingScrollRect;

        [SerializeField] private float threshold = 5f;
        /// <summary>
        /// Vector2.zero marks that no choice is pending.
        /// </summary>
        [NonSerialized] private Vector2 startPos = Vector2.zero;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (scrollRect.enabled && dragPlaceableForPlacing.Dragable == false)
            {
                draggingScrollRect = true;
            }
            else if (scrollRect.enabled == false && dragPlaceableForPlacing.Dragable)
            {
                dragPlaceableForPlacing.OnBeginDrag(eventData);
            }
            else if (scrollRect.enabled && dragPlaceableForPlacing.Dragable)
            {
                startPos = eventData.position;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (startPos != Vector2.zero)
            {
                var diffX = Mathf.Abs(startPos.x - eventData.position.x);
                var diffY = Mathf.Abs(startPos.y - eventData.position.y);
                // Example with threshold 5: start (100, 200) and pointer (108, 202) give diffX 8,
                // which beats both diffY 2 and 5, so the element drag begins; a mainly vertical
                // move scrolls instead.
                if (diffX > diffY && diffX > threshold)
                {
                    startPos = Vector2.zero;
                    dragPlaceableForPlacing.OnBeginDrag(eventData);
                }
                else if (diffY > diffX && diffY > threshold)
                {
                    startPos = Vector2.zero;
                    draggingScrollRect = true;
                }
            }
            
            if (draggingScrollRect)
            {
                // Scrolling shifts rectTransform by the pointer's y delta directly rather than
                // through the ScrollRect; the two-argument constructor sets z to 0.
                rectTransform.transform.localPosition = new Vector3(rectTransform.transform.localPosition.x, rectTransform.transform.localPosition.y + eventData.delta.y);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            draggingScrollRect = false;
            startPos = Vector2.zero;
        }
    }
}
