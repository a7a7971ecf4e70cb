/*
 * Coroutines that wait for one full click, then call back, optionally with the position where the
 * press happened. A click is a left or right mouse press or a beginning touch, followed by a
 * release. Enhanced touch support is switched on only while waiting.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine;

using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;
using Lorvezo.Microbiomes;
using TouchPhase = UnityEngine.InputSystem.TouchPhase;
using Lorvezo.Internal.NonNull;
using Lorvezo.UIUtils;
using Lorvezo.Panels;
using Lorvezo.Persistence;

namespace Lorvezo.UIUtils
{
    public static class ClickUtils
    {
        public static IEnumerator WaitUntilNextClick(Action<Vector2> callback)
        {
            // Needed so that Touch.activeTouches reports touches; it is switched off again just
            // before the callback.
            EnhancedTouchSupport.Enable();
            yield return new WaitUntil(
                () =>
                    (Mouse.current != null && (Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame))
                    || Touch.activeTouches.Any(t => t.phase.Equals(TouchPhase.Began)));
            // Read on the frame of the press, so the callback gets where the click began, not
            // where it was released.
            var pos = Vector2.zero;
            if (Mouse.current != null)
                pos = Mouse.current.position.ReadValue();
            // A mouse position of exactly zero is taken as no mouse reading, and the first active
            // touch is used instead when there is one.
            if (pos == Vector2.zero && Touch.activeTouches.Any())
                pos = Touch.activeTouches.First().screenPosition;
            // Any mouse button release or any ending touch ends the wait, not necessarily the one
            // that started the click.
            yield return new WaitUntil(
                () =>
                    (Mouse.current != null && (Mouse.current.leftButton.wasReleasedThisFrame || Mouse.current.rightButton.wasReleasedThisFrame))
                    || Touch.activeTouches.Any(t => t.phase.Equals(TouchPhase.Ended)));
            EnhancedTouchSupport.Disable();
            callback.Invoke(pos);
        }

        /// <summary>
        /// Runs the same two waits as the overload above, without reading a position.
        /// </summary>
        public static IEnumerator WaitUntilNextClick(Action callback)
        {
            EnhancedTouchSupport.Enable();
            yield return new WaitUntil(
                () =>
                    (Mouse.current != null && (Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame))
                    || Touch.activeTouches.Any(t => t.phase.Equals(TouchPhase.Began)));
            yield return new WaitUntil(
                () =>
                    (Mouse.current != null && (Mouse.current.leftButton.wasReleasedThisFrame || Mouse.current.rightButton.wasReleasedThisFrame))
                    || Touch.activeTouches.Any(t => t.phase.Equals(TouchPhase.Ended)));
            EnhancedTouchSupport.Disable();
            callback.Invoke();
        }
    }
}
