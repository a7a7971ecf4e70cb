using System;

using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.UIUtils
{
    public static class RendererExtensions
    {
        /// <summary>
        /// Counts how many corners of a RectTransform lie within the screen bounds when seen from a camera.
        /// </summary>
        private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera, Canvas? canvas)
        {

            var screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
            var objectCorners = new Vector3[4];
            rectTransform.GetWorldCorners(objectCorners);

            var visibleCorners = 0;
            for (var i = 0; i < objectCorners.Length; i++)
            {
                // Each corner is projected to screen pixels and divided by the canvas scale, or by 1
                // when there is no canvas, before it is tested against the screen rectangle.
                var tempScreenPoint = camera.WorldToScreenPoint(objectCorners[i]) / (canvas?.scaleFactor ?? 1);
                if (screenBounds.Contains(tempScreenPoint))
                {
                    visibleCorners++;
                }
            }

            return visibleCorners;
        }

        /// <summary>
        /// True only when all four corners pass the test.
        /// </summary>
        public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera, Canvas? canvas)
        {
            return CountCornersVisibleFrom(rectTransform, camera, canvas) == 4;
        }

        /// <summary>
        /// True as soon as at least one corner passes.
        /// </summary>
        public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera, Canvas? canvas)
        {
            return CountCornersVisibleFrom(rectTransform, camera, canvas) > 0;
        }
    }
}
