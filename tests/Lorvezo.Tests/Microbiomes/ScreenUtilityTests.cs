/*
 * Tests small screen and utility components outside a game level: quitting with its event and the
 * phone-hidden panel, fullscreen toggling, a sign that faces the camera, rect visibility from a
 * camera, tile detection by collider overlap, and events invoked by key. The class derives from
 * EngineTest rather than GameTest. Each test spawns the component itself, sets its fields by name
 * and calls it directly.
 */
using System.Linq;
using Example;
using Lorvezo.Microbiomes;
using Lorvezo.Panels;
using Lorvezo.UIUtils;
using Lorvezo.Zaltara;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Lorvezo.Tests.Microbiomes
{
    public class ScreenUtilityTests : EngineTest
    {
        /// <summary>
        /// Creates a fresh panel on its own holder object.
        /// </summary>
        private static Panel NewPanel() => Level.Panel(new GameObject("Holder"), "Panel");

        [Fact]
        public void QuitAppQuitsAndTellsItsListenersAndTheQuitPanelHidesOnPhones()
        {
            var quits = 0;
            var onQuit = new UnityEvent();
            onQuit.AddListener(() => quits++);
            var quit = Spawn<QuitApp>(q => Serialized.Set(q, "onApplicationQuit", onQuit));
            // This panel is spawned before the platform is set to mobile, and it stays open.
            var onDesktop = NewPanel();
            Spawn<HideOnMobile>(h => Serialized.Set(h, "panel", onDesktop));
            EngineLoop.Frame();
            Application.isMobilePlatform = true;
            // The second panel is opened first and then closed on start, because the platform is
            // now mobile.
            var onPhone = NewPanel();
            onPhone.Open();
            Spawn<HideOnMobile>(h => Serialized.Set(h, "panel", onPhone));
            EngineLoop.Frame();

            // Quit sets hasQuit and invokes onApplicationQuit once, so the counter reaches 1.
            quit.Quit();

            Assert.True(Application.hasQuit);
            Assert.Equal(1, quits);
            Assert.True(onDesktop.IsOpen);
            Assert.False(onPhone.IsOpen);
        }

        [Fact]
        public void ToggleFullscreenSwitchesBetweenWindowAndFullScreen()
        {
            var toggle = Spawn<ToggleFullscreen>();

            // The first toggle gives windowed mode and the second gives full screen again.
            toggle.Toggle();
            Assert.False(Screen.fullScreen);
            toggle.Toggle();
            Assert.True(Screen.fullScreen);
        }

        [Fact]
        public void LookAtCameraTurnsTowardTheCameraOnTheGround()
        {
            var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // With the camera behind on −Z and the sign at the origin, the sign turns 180° about
            // Y. With the camera on +X it turns 90°, and the camera's height does not tilt it.
            camera.transform.position = new Vector3(0, 10, -5);
            var sign = Spawn<LookAtCamera>();
            EngineLoop.Frame();

            Assert.True(Quaternion.Euler(0, 180, 0) == sign.transform.rotation);
            camera.transform.position = new Vector3(5, 10, 0);
            EngineLoop.Frame();
            Assert.True(Quaternion.Euler(0, 90, 0) == sign.transform.rotation);
        }

        [Fact]
        public void ARectIsVisibleWhenItsCornersAreOnScreen()
        {
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            var rect = new GameObject("Rect", typeof(RectTransform)).GetComponent<RectTransform>();
            // A 2×2 rect at the origin, viewed from a camera 10 units back along −Z.
            rect.sizeDelta = new Vector2(2, 2);

            Assert.True(rect.IsFullyVisibleFrom(camera, null));
            // At x = 8.5 the rect spans 7.5 to 9.5, so it is partly visible but not fully; at x =
            // 20 it is not visible at all.
            rect.localPosition = new Vector3(8.5f, 0, 0);
            Assert.False(rect.IsFullyVisibleFrom(camera, null));
            Assert.True(rect.IsVisibleFrom(camera, null));
            rect.localPosition = new Vector3(20, 0, 0);
            Assert.False(rect.IsVisibleFrom(camera, null));
        }

        [Fact]
        public void ATileDetectorFindsTheTileWhoseColliderItOverlaps()
        {
            var tile = new GameObject("Tile").AddComponent<TileView>();
            var near = Spawn<TileDetectorCollider>(t =>
            {
                Serialized.Set(t, "tileView", tile);
                Serialized.Set(t, "tileDetectorCollider", t.gameObject.AddComponent<BoxCollider>());
            });
            // The tile's box collider sits at x = 1. A detector at x = 0.5 finds that tile and one
            // at x = −1 finds none.
            near.transform.position = new Vector3(1, 0, 0);
            var detector = Spawn<TileDetector>();

            detector.transform.position = new Vector3(0.5f, 0, 0);
            Assert.Same(tile, detector.FindNeighbour());
            detector.transform.position = new Vector3(-1, 0, 0);
            Assert.Null(detector.FindNeighbour());
        }

        [Fact]
        public void UnityEventInvokerByKeyInvokesTheEventsOfAKey()
        {
            var heard = 0;
            UnityEventInvokerByKeyEntry Entry(string key)
            {
                var entry = Serialized.Set(new UnityEventInvokerByKeyEntry(), "key", key);
                // Each listener adds 1 for "win" and 10 for any other key, so a total of 2 means
                // both "win" entries ran and "lose" did not.
                entry.UnityEvent.AddListener(() => heard += key == "win" ? 1 : 10);
                return entry;
            }
            var invoker = Spawn<UnityEventInvokerByKey>(i => Serialized.Set(i, "events", new[] { "win", "lose", "win" }.Select(Entry).ToList()));

            invoker.InvokeEventByKey("win");

            Assert.Equal(2, heard);
        }
    }
}
