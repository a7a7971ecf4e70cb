// Stand-in for Unity's Input System: a mouse the host presses, moves and scrolls (stand-in-only
// calls), touches, and actions bound to the mouse that are fed at the start of each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum TouchPhase
    {
        None,
        Began,
        Ended
    }

    public class ButtonControl
    {
        private bool pressedPending, releasedPending;

        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        internal void Set(bool pressed)
        {
            if (pressed) pressedPending = true;
            else releasedPending = true;
            isPressed = pressed;
        }

        internal void Update()
        {
            wasPressedThisFrame = pressedPending;
            wasReleasedThisFrame = releasedPending;
            pressedPending = releasedPending = false;
        }
    }

    public class Vector2Control
    {
        private Vector2 value;

        public Vector2 ReadValue() => value;

        internal void Set(Vector2 newValue) => value = newValue;
    }

    public class Mouse
    {
        private Vector2 pendingDelta, pendingScroll;

        /// <summary>
        /// A mouse is always present here, unlike the Input System, where current is null when no
        /// mouse is connected.
        /// </summary>
        public static Mouse current { get; internal set; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
        /// <summary>The movement since the last frame.</summary>
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();

        /// <summary>Stand-in only: the pointer moves to a screen position before the next frame.</summary>
        public void MoveTo(Vector2 screenPosition)
        {
            pendingDelta += screenPosition - position.ReadValue();
            position.Set(screenPosition);
        }

        /// <summary>Stand-in only: a button goes down or up before the next frame.</summary>
        public void SetButton(bool pressed, bool right = false) => (right ? rightButton : leftButton).Set(pressed);

        /// <summary>Stand-in only: the wheel scrolls before the next frame.</summary>
        public void Scroll(Vector2 amount) => pendingScroll += amount;

        internal void Update()
        {
            leftButton.Update();
            rightButton.Update();
            delta.Set(pendingDelta);
            scroll.Set(pendingScroll);
            pendingDelta = pendingScroll = Vector2.zero;
        }
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        private readonly Func<object> read;
        private readonly Func<bool> pressed;
        private readonly Func<bool> changed;
        private bool wasPressed;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            this.binding = binding;
            var mouse = (Func<Mouse>)(() => Mouse.current);
            switch (binding)
            {
                case "<Pointer>/press":
                case "<Mouse>/leftButton":
                    read = () => mouse().leftButton.isPressed ? 1f : 0f;
                    pressed = () => mouse().leftButton.isPressed;
                    break;
                case "<Pointer>/position":
                    read = () => mouse().position.ReadValue();
                    changed = () => mouse().delta.ReadValue() != Vector2.zero;
                    break;
                case "<Pointer>/delta":
                    read = () => mouse().delta.ReadValue();
                    changed = () => mouse().delta.ReadValue() != Vector2.zero;
                    break;
                case "<Mouse>/scroll":
                    read = () => mouse().scroll.ReadValue();
                    changed = () => mouse().scroll.ReadValue() != Vector2.zero;
                    break;
                default:
                    // Bindings to devices the stand-in lacks (a second touch) never actuate.
                    read = () => Vector2.zero;
                    pressed = () => false;
                    break;
            }
        }

        public string name { get; }
        public string binding { get; }
        public bool enabled => enabledActions.Contains(this);

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (!enabled) enabledActions.Add(this);
        }

        public void Disable() => enabledActions.Remove(this);

        /// <summary>
        /// Unboxes what the binding reads, so TValue must be exactly float for the button bindings
        /// and Vector2 for the others, else a cast exception; the Input System converts the
        /// control's value and gives default when no control is actuated.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)read();

        public bool IsPressed() => pressed?.Invoke() ?? false;

        /// <summary>A button starts and performs when pressed and cancels when released; a value performs when it changes.</summary>
        internal void Update()
        {
            var context = new CallbackContext(this);
            // A value action here only performs on change, with no started or canceled; the Input
            // System also starts it when it leaves its default value and cancels it when it
            // returns there.
            if (pressed != null)
            {
                var now = pressed();
                if (now && !wasPressed)
                {
                    started?.Invoke(context);
                    performed?.Invoke(context);
                }
                else if (!now && wasPressed) canceled?.Invoke(context);
                wasPressed = now;
            }
            else if (changed()) performed?.Invoke(context);
        }

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) => this.action = action;

            public InputAction action { get; }

            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }

    /// <summary>Called by the engine loop at the start of each frame.</summary>
    internal static class InputUpdate
    {
        internal static void Frame()
        {
            Mouse.current?.Update();
            foreach (var action in InputAction.enabledActions.ToList()) action.Update();
        }

        internal static void Reset()
        {
            Mouse.current = new Mouse();
            InputAction.enabledActions.Clear();
        }
    }
}
