/*
 * Builds the pointer, touch and scroll input actions in code and groups them, so they can be
 * enabled or disabled together. Each InputActions holds one PrimaryActions set, created in its
 * constructor.
 */
using UnityEngine.InputSystem;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// The game's input actions, as the Input System generates them from its actions asset.
    /// </summary>
    public class InputActions
    {
        public InputActions()
        {
            Primary = new PrimaryActions();
        }

        public PrimaryActions Primary { get; }

        public void Enable() => Primary.Enable();

        public void Disable() => Primary.Disable();

        public class PrimaryActions
        {
            /// <summary>
            /// Pointer bindings match mouse, pen or touch. The secondary bindings read touch1, the
            /// second finger on a touchscreen.
            /// </summary>
            public InputAction PrimaryPressed { get; } = new InputAction("PrimaryPressed", "<Pointer>/press");
            public InputAction PrimaryPos { get; } = new InputAction("PrimaryPos", "<Pointer>/position");
            public InputAction PrimaryPosDelta { get; } = new InputAction("PrimaryPosDelta", "<Pointer>/delta");
            public InputAction SecondaryTouchPos { get; } = new InputAction("SecondaryTouchPos", "<Touchscreen>/touch1/position");
            public InputAction SecondaryTouchPressed { get; } = new InputAction("SecondaryTouchPressed", "<Touchscreen>/touch1/press");
            public InputAction MouseScroll { get; } = new InputAction("MouseScroll", "<Mouse>/scroll");

            /// <summary>
            /// A new array is built on each access. Any action left out of it would be skipped by
            /// both Enable and Disable.
            /// </summary>
            private InputAction[] All => new[] { PrimaryPressed, PrimaryPos, PrimaryPosDelta, SecondaryTouchPos, SecondaryTouchPressed, MouseScroll };

            public void Enable()
            {
                foreach (var action in All) action.Enable();
            }

            public void Disable()
            {
                foreach (var action in All) action.Disable();
            }
        }
    }
}
