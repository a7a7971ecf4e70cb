// Stand-in for the Input System's enhanced touch API: the stand-in has no touchscreen, so no touch is active.
using System.Collections.Generic;

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public struct Touch
    {
        public static IReadOnlyList<Touch> activeTouches { get; } = new Touch[0];

        public TouchPhase phase { get; set; }
        public Vector2 screenPosition { get; set; }
    }

    public static class EnhancedTouchSupport
    {
        /// <summary>Touch support is always on here; there is no touchscreen.</summary>
        public static void Enable()
        {
        }

        public static void Disable()
        {
        }
    }
}
