/*
 * Drives the level's camera controller with a simulated mouse: scrolling to zoom, dragging to pan,
 * and the flags and UI overlay that block both. The constructor loads the level and puts the
 * pointer at (960, 540) with one frame to settle. `Drag` spreads press, move and release over
 * three frames, and `Scroll` takes one frame.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Lorvezo.Tests.Microbiomes
{
    public class CameraControllerTests : GameTest
    {
        private readonly Camera camera;
        private readonly Mouse mouse;

        public CameraControllerTests()
        {
            Level.Load();
            camera = Camera.main;
            mouse = Mouse.current;
            mouse.MoveTo(new Vector2(960, 540));
            EngineLoop.Frame();
        }

        private void Drag(Vector2 by)
        {
            mouse.SetButton(true);
            EngineLoop.Frame();
            mouse.MoveTo(mouse.position.ReadValue() + by);
            EngineLoop.Frame();
            mouse.SetButton(false);
            EngineLoop.Frame();
        }

        private void Scroll(float y)
        {
            mouse.Scroll(new Vector2(0, y));
            EngineLoop.Frame();
        }

        [Fact]
        public void ScrollingZoomsWithinItsLimits()
        {
            Scroll(-50);
            // From the starting size of 5, scrolling -50 gives 6. A much larger -500 stops at the
            // upper limit of 8, and +2000 stops at the lower limit of 1.
            Assert.Equal(6f, camera.orthographicSize, 3);
            Scroll(-500);
            Assert.Equal(8f, camera.orthographicSize, 3);
            Scroll(2000);
            Assert.Equal(1f, camera.orthographicSize, 3);
        }

        [Fact]
        public void DraggingPansAndAViewOffTheBoardGoesBackToTheStart()
        {
            var start = camera.transform.position;
            Drag(new Vector2(50, 0));
            // Dragging 50 pixels right moves the camera 0.005 to the left in x.
            Assert.Equal(start.x - 0.005f, camera.transform.position.x, 4);

            // A huge drag pushes the view off the board, and within ten frames the camera returns
            // exactly to where it started.
            Drag(new Vector2(-100000, 0));
            Assert.NotEqual(start, camera.transform.position);
            EngineLoop.Frames(10);
            Assert.Equal(start, camera.transform.position);
        }

        [Fact]
        public void TheFlagsAndTheUserInterfaceStopCameraActions()
        {
            var start = camera.transform.position;
            // With both flags off, neither the scroll nor the drag has any effect, and the size
            // stays at 5.
            Level.CameraController.Zoomable = false;
            Level.CameraController.Draggable = false;
            Scroll(-50);
            Drag(new Vector2(50, 0));
            Assert.Equal(5f, camera.orthographicSize);
            Assert.Equal(start, camera.transform.position);

            Level.CameraController.Zoomable = true;
            // Zoom is allowed again, but a large image on the UI layer now lies under the pointer,
            // so the scroll is still ignored.
            var overlay = new GameObject("Overlay", typeof(RectTransform)) { layer = LayerMask.NameToLayer("UI") };
            ((RectTransform)overlay.transform).sizeDelta = new Vector2(4000, 4000);
            overlay.AddComponent<Image>();
            Scroll(-50);
            Assert.Equal(5f, camera.orthographicSize);
        }
    }
}
