/*
 * Moves and zooms an orthographic camera from pointer input. Mouse scroll zooms at any time. A
 * primary press that starts off the UI adds drag and second-touch pinch handlers, which stay until
 * that press is released. Each drag or zoom passes the UI checks and the Zoomable or Draggable
 * gate, then changes the camera's position or orthographic size and raises OnDragged or OnZoomed.
 * OnCameraActionEnd fires after each scroll and on each release; a release that leaves nothing in
 * front of the camera eases it back to where it was at Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using Lorvezo.Internal.NonNull;
using Lorvezo.FiniteState;

namespace Lorvezo.Microbiomes
{
    public class CameraController : MonoBehaviour
    {
        [Header("References")]

        [SerializeField, NonNull]
        private Camera cam = null!;

        [Header("Zoom Settings")]
        [SerializeField]
        private float zoomSpeed = 0.02f;
        [SerializeField]
        private float zoomOutMin = 1f;
        [SerializeField]
        private float zoomOutMax = 8f;

        [Header("Move Settings")]
        [SerializeField]
        private float movementSpeed = 0.01f;

        public event Action? OnCameraActionEnd;
        public event Action? OnZoomed;
        public event Action? OnDragged;

        public bool Zoomable { get; set; } = true;
        public bool Draggable { get; set; } = true;

        [NonSerialized]
        private InputActions controls = null!;
        [NonSerialized]
        private Vector3 lastValidCamPos;
        [NonSerialized]
        private float oldDist;
        [NonSerialized]
        private LayerMask uiMask;

        void Awake()
        {
            // Created in Awake because OnEnable runs before Start and enables it.
            controls = new InputActions();
            uiMask = LayerMask.NameToLayer("UI");
        }

        void Start()
        {
            lastValidCamPos = cam.transform.localPosition;

            // The per-press handlers added here are removed together in EndMove, so they run only
            // while a press that passed these checks is held.
            controls.Primary.PrimaryPressed.started += ctx =>
            {
                if (IsPointerOverUI())
                    return;
                if (!Zoomable && !Draggable)
                    return;

                controls.Primary.PrimaryPressed.canceled += EndMove;
                controls.Primary.PrimaryPosDelta.performed += PlaneMoveAction;
                controls.Primary.SecondaryTouchPos.performed += TouchZoomAction;
            };

            controls.Primary.MouseScroll.performed += ScrollZoomAction;
        }

        bool IsPointerOverUI()
        {
            if (EventSystem.current != null)
            {
                PointerEventData eventData = new(EventSystem.current);
                eventData.position = controls.Primary.PrimaryPos.ReadValue<Vector2>();
                List<RaycastResult> results = new();
                EventSystem.current.RaycastAll(eventData, results);

                return results.Any(result => result.gameObject.layer == uiMask);
            }
            else
            {
                // With no EventSystem the pointer counts as over UI, which blocks every action
                // that checks it.
                return true;
            }
        }

        void OnEnable()
        {
            controls.Enable();
        }

        void OnDisable()
        {
            controls.Disable();
        }

        private void ScrollZoomAction(InputAction.CallbackContext ctx)
        {
            if (IsPointerOverUI())
                return;

            if (!Zoomable)
                return;

            // The divisor contains zoomSpeed and Zoom multiplies by it again, so the size changes
            // by -y/50: a scroll of y = 120 gives -120, and -120 * 0.02 is -2.4, which zooms in.
            var sensitivityZoom = ctx.ReadValue<Vector2>().y / (zoomSpeed * 50f) * -1f;
            Zoom(sensitivityZoom);
            OnCameraActionEnd?.Invoke();
        }

        private void TouchZoomAction(InputAction.CallbackContext ctx)
        {
            if (!Zoomable)
                return;

            //zoom
            var newDist = Vector2.Distance(ctx.ReadValue<Vector2>(),
                                    controls.Primary.PrimaryPos.ReadValue<Vector2>());
            // Fingers moving apart shrink the orthographic size, which zooms in; an unchanged
            // distance does nothing.
            if (newDist > oldDist)
                Zoom(-zoomSpeed);
            else if (newDist < oldDist)
                Zoom(zoomSpeed);

            oldDist = newDist;
        }

        private void Zoom(float sensitivityZoom)
        {
            if (IsPointerOverUI())
                return;

            // OnZoomed fires even when the clamp leaves the size unchanged. The UI check above is
            // the only one on the pinch path.
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize + sensitivityZoom * zoomSpeed, zoomOutMin, zoomOutMax);
            OnZoomed?.Invoke();
        }

        private void EndMove(InputAction.CallbackContext ctx)
        {
            controls.Primary.PrimaryPressed.canceled -= EndMove;
            controls.Primary.PrimaryPosDelta.performed -= PlaneMoveAction;
            controls.Primary.SecondaryTouchPos.performed -= TouchZoomAction;

            OnCameraActionEnd?.Invoke();

            // A position counts as valid when a forward ray from the camera hits some collider;
            // otherwise the camera is eased back.
            if (!IsCameraPosValid())
                StartCoroutine(FixCameraPosition());
        }

        private IEnumerator FixCameraPosition()
        {
            if (cam.transform.localPosition != lastValidCamPos)
            {
                // Spreads the way back over ten frames: an offset of (5, 0, 0) moves the camera
                // 0.5 per frame.
                Vector3 translateStep = (lastValidCamPos - cam.transform.localPosition) / 10f;
                for (int i = 0; i < 10; ++i)
                {
                    cam.transform.localPosition += translateStep;
                    yield return null;
                }
            }
        }

        private bool IsCameraPosValid()
        {
            return Physics.Raycast(cam.transform.position, cam.transform.TransformDirection(Vector3.forward));
        }

        private void PlaneMoveAction(InputAction.CallbackContext ctx)
        {
            if (!Draggable)
                return;

            // PlaneMove negates the delta, so the view moves opposite to the pointer and the
            // content appears to follow it.
            var toMove = ctx.ReadValue<Vector2>() * movementSpeed;
            PlaneMove(toMove);
        }

        private void PlaneMove(Vector2 toMove)
        {
            if (!controls.Primary.PrimaryPressed.IsPressed())
                return;
            // A second touch stops dragging so that a pinch does not also pan, and a selected UI
            // object blocks dragging as well.
            if (controls.Primary.SecondaryTouchPressed.IsPressed())
                return;
            if (EventSystem.current.currentSelectedGameObject != null)
                return;
            if (IsPointerOverUI())
                return;

            //NOTE: value is magic number floats to match movement speed.
            cam.transform.Translate(
                -toMove.x * movementSpeed,
                -toMove.y * movementSpeed,
                0.0f,
                Space.World);

            OnDragged?.Invoke();
        }

    }
}
