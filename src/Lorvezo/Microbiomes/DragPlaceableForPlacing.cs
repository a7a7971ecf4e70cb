/*
 * Turns a drag on an element button into a placement selection with a 3D preview. The class does
 * not implement the begin-drag interface, so OnBeginDrag runs when called directly, as
 * DragPlaceableOrScrollRect does. OnBeginDrag stores the button's element state on the
 * StateManager, turns the highlight on and spawns a preview; OnDrag keeps the preview under the
 * pointer; OnEndDrag destroys it and clears the selection a frame later. The next click anywhere
 * also clears the selection, but only while it still belongs to this button.
 */
using System;
using System.Collections;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Primitives.Events;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorvezo.Microbiomes
{
    public class DragPlaceableForPlacing : MonoBehaviour, IEndDragHandler, IDragHandler
    {
        [SerializeField] [NonNull] private AvailableElementButton availableElementButton;
        [SerializeField] [NonNull] private StateManager stateManager;
        [SerializeField] [NonNull] private SharedEvent playElementGrab;
        public bool Dragable { get; set; }
        [NonSerialized] private GameObject modelBeingDragged;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Dragable && availableElementButton.Content.AnyAvailable)
            {
                playElementGrab.Invoke();
                
                stateManager.AvailableElementState = availableElementButton.Content;
                stateManager.EnableHighlight(true);
                modelBeingDragged = InstantiateModel(UnityEngine.Camera.main.ScreenToWorldPoint(GetMousePos(eventData)), availableElementButton.Content.Prefab);
                modelBeingDragged.transform.Rotate(Vector3.up, -90);
                
                // Cancels a pending next-click wait from an earlier drag, so only one Deselected
                // waiter is ever armed.
                StopAllCoroutines();
                StartCoroutine(ClickUtils.WaitUntilNextClick(Deselected));
            }
        }

        private void Deselected()
        {
            // Clears only while the StateManager still holds this button's element state, so a
            // selection made meanwhile by another button survives.
            if (object.ReferenceEquals(stateManager.AvailableElementState, availableElementButton.Content))
            {
                stateManager.AvailableElementState = null;
                stateManager.EnableHighlight(false);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Once OnEndDrag has destroyed the preview, Unity's overloaded null check reports it
            // as null, so later OnDrag calls do nothing.
            if (modelBeingDragged != null)
            {
                stateManager.EnableHighlight(true);
                modelBeingDragged.transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(GetMousePos(eventData));
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (modelBeingDragged != null)
            {
                Destroy(modelBeingDragged);
            }

            StartCoroutine(AbortDrag());
        }

        private IEnumerator AbortDrag()
        {
            // Waits one frame so code running in the rest of this frame still sees the dragged
            // element as selected; only then is the next-click waiter cancelled and the selection
            // cleared.
            yield return null;
            StopAllCoroutines();
            Deselected();
        }

        private Vector3 GetMousePos(PointerEventData eventData)
        {
            // For ScreenToWorldPoint, z is the distance from the camera, here 5 units past the
            // near clip plane.
            return new Vector3(eventData.position.x, eventData.position.y, UnityEngine.Camera.main.nearClipPlane + 5f);
        }

        private GameObject InstantiateModel(Vector3 at, PlaceableObject prefab)
        {
            GameObject ret = null;
            if (prefab is ElementView asView)
            {
                var instantiated = Instantiate(asView, at, UnityEngine.Quaternion.identity);
                instantiated.Animator.Animator.SetTrigger(ElementAnimator.AnimatorTrigger.IdleTrigger.Trigger);
                instantiated.Animator.SetFacing(NeighbourDirection.Direction.ZNeg);
                ret = instantiated.gameObject;
            }
            else
            {
                ret = Instantiate(prefab.gameObject, at, UnityEngine.Quaternion.identity);
            }
            
            // Shadows and colliders are switched off on the preview and all its children, so it
            // casts no shadow and takes no part in physics or raycasts.
            ret.GetComponentsInChildren<Renderer>().ForEach(r => r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off);
            ret.GetComponentsInChildren<Collider>().ForEach(c => c.enabled = false);

            return ret;
        }
    }
}
