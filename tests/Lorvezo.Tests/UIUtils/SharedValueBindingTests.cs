/*
 * Tests UI helper components that react to pointer events, keyed shared events, shared values,
 * localised text arguments and editor checks. Each test creates components with Spawn or
 * AddComponent and sets their serialized fields through Serialized.Set before use. It then drives
 * them through ExecuteEvents calls, shared value changes, Reload or Reset calls, or EngineLoop
 * frames, and asserts what becomes visible. The localised tests use LoadedLocaliser from
 * LocalisationTest, whose "turns" text takes one argument and renders it into a fixed phrase.
 */
using System.Collections.Generic;
using Lorvezo.Localisation;
using Lorvezo.Primitives.Events;
using Lorvezo.Primitives.Variables;
using Lorvezo.Projects.Runtime;
using Lorvezo.Tests.Localisation;
using Lorvezo.UIUtils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Lorvezo.Tests.UIUtils
{
    /// <summary>
    /// Test-only args provider that feeds its public turns field as the single argument of the
    /// "turns" text, so the test can change it and call Reload to re-render.
    /// </summary>
    public class TurnsArgs : AbstractLocalisedTmpTextArgsProvider
    {
        public int turns;

        protected override object[] GetArguments() => new object[] { turns };
    }

    public class SharedValueBindingTests : LocalisationTest
    {
        [Fact]
        public void PointerHandlerRaisesItsEventsPerPointerEvent()
        {
            var heard = new List<string>();
            var handler = Spawn<PointerHandler>(p =>
            {
                // Each of the five serialized pointer events gets a listener that records its own
                // name, so the heard list shows which callback fired and in what order.
                foreach (var name in new[] { "Down", "Up", "Click", "Enter", "Exit" }) Serialized.Set(p, "onPointer" + name, Recording(heard, name));
            });
            var at = new List<Vector2>();
            // Only down and click subscribe to the C# events, so two copies of the (3, 4) position
            // are expected while all five serialized events fire.
            handler.OnPointerDownE += d => at.Add(d.position);
            handler.OnPointerClickE += d => at.Add(d.position);
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(3, 4) };

            // Events are dispatched in Enter, Down, Up, Click, Exit order, which differs from the
            // listener order above, so the assertion shows each callback follows its own event and
            // not the order of registration.
            ExecuteEvents.Execute(handler.gameObject, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(handler.gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(handler.gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(handler.gameObject, data, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.Execute(handler.gameObject, data, ExecuteEvents.pointerExitHandler);

            Assert.Equal(new[] { "Enter", "Down", "Up", "Click", "Exit" }, heard);
            Assert.Equal(new[] { new Vector2(3, 4), new Vector2(3, 4) }, at);
        }

        [Fact]
        public void SharedEventInvokerInvokesEveryEntryOfAKeyUnlessIgnored()
        {
            var heard = new List<string>();
            // Local helper that binds a key to a fresh SharedEvent whose listener appends its
            // label; Serialized.Set returns the entry, so it serves as the return value.
            SharedEventInvokerEntry Entry(string key, string what)
            {
                var sharedEvent = ScriptableObject.CreateInstance<SharedEvent>();
                sharedEvent.AddListener(() => heard.Add(what));
                var entry = new SharedEventInvokerEntry();
                Serialized.Set(entry, "key", key);
                return Serialized.Set(entry, "value", sharedEvent);
            }
            var invoker = Spawn<SharedEventInvoker>(i =>
            {
                // Two entries share "win", so one call fires both in list order, while the "lose"
                // entry is skipped because its key is in the ignore list.
                Serialized.Set(i, "events", new List<SharedEventInvokerEntry> { Entry("win", "fanfare"), Entry("lose", "sigh"), Entry("win", "confetti") });
                Serialized.Set(i, "ignore", new List<string> { "lose" });
            });

            invoker.InvokeEventByKey("win");
            invoker.InvokeEventByKey("lose");
            // "Win" differs from "win" only in case and nothing is heard, so keys are matched
            // case-sensitively.
            invoker.InvokeEventByKey("Win");

            Assert.Equal(new[] { "fanfare", "confetti" }, heard);
        }

        [Fact]
        public void TextAndTogglesFollowTheirSharedValues()
        {
            var sceneName = ScriptableObject.CreateInstance<SharedObservableString>();
            var audio = ScriptableObject.CreateInstance<SharedBoolean>();
            var label = Spawn<TMPBySharedString>(t =>
            {
                Serialized.Set(t, "text", t.gameObject.AddComponent<TextMeshProUGUI>());
                Serialized.Set(t, "sharedObservableString", sceneName);
            }).GetComponent<TextMeshProUGUI>();
            var toggle = Spawn<ToggleBySharedBoolean>(t =>
            {
                Serialized.Set(t, "toggle", t.gameObject.AddComponent<Toggle>());
                Serialized.Set(t, "sharedBoolean", audio);
            });
            var stateToggle = Spawn<ToggleStateBySharedBoolean>(t =>
            {
                Serialized.Set(t, "toggle", t.GetComponent<Toggle>());
                Serialized.Set(t, "audioEnabled", audio);
            });
            var flip = Spawn<ToggleSharedBoolean>(t => Serialized.Set(t, "sharedBoolean", audio));

            // The label picks up the observable string without any call, whereas the toggles are
            // refreshed with explicit Reload calls after the flip.
            sceneName.Value = "Level 2";
            flip.Toggle();
            toggle.Reload();
            stateToggle.Reload();

            Assert.Equal("Level 2", label.text);
            Assert.True(toggle.GetComponent<Toggle>().isOn);
            Assert.True(stateToggle.GetComponent<Toggle>().isOn);

            // A second flip turns the shared boolean off again; the state toggle is then refreshed
            // with Reset rather than Reload and also ends up off.
            flip.Toggle();
            toggle.Reload();
            Assert.False(toggle.GetComponent<Toggle>().isOn);
            stateToggle.Reset();
            Assert.False(stateToggle.GetComponent<Toggle>().isOn);
        }

        /// <summary>
        /// Deactivates the object first so every field is set before the component can react to
        /// activation; the caller activates the object after wiring. An existing LocalisedTmpText
        /// is reused if one is present.
        /// </summary>
        private static LocalisedTmpText Label(SharedLocaliser localiser, GameObject on, string textId)
        {
            on.SetActive(false);
            var label = on.GetComponent<LocalisedTmpText>() ?? on.AddComponent<LocalisedTmpText>();
            Serialized.Set(label, "localiser", localiser);
            Serialized.Set(label, "textField", on.AddComponent<TextMeshProUGUI>());
            Serialized.Set(label, "textId", textId);
            return label;
        }

        [Fact]
        public void DisplayVersionNumberShowsTheBuildNumberThroughItsText()
        {
            var localiser = LoadedLocaliser();
            // Loads project settings with the build number set to 42, which the display should
            // push into the label.
            var settings = EngineLoop.LoadAsset<LorvezoProjectSettings>(s => Serialized.Set(s, "internalBuildNumber", 42));
            var display = new GameObject("Version");
            // The version label reuses the one-argument "turns" text, so build number 42 renders
            // through the same phrase as the args provider test.
            var label = Label(localiser, display, "turns");
            Serialized.Set(display.AddComponent<DisplayVersionNumber>(), "text", label);
            Serialized.Set(display.GetComponent<DisplayVersionNumber>(), "lorvezoProjectSettings", settings);
            display.SetActive(true);

            // One frame lets the display write the number into its localised label.
            EngineLoop.Frame();

            Assert.Equal("Noch 42 Züge", label.TextField.text);
        }

        [Fact]
        public void ArgsProviderRendersItsArgumentsAndClearsOnReset()
        {
            var localiser = LoadedLocaliser();
            var counter = new GameObject("Counter");
            var label = Label(localiser, counter, "turns");
            var args = counter.AddComponent<TurnsArgs>();
            Serialized.Set(args, "text", label);
            counter.SetActive(true);

            args.turns = 5;
            args.Reload();
            Assert.Equal("Noch 5 Züge", label.TextField.text);

            // Reset is expected to blank the text field rather than keep the last rendered value.
            args.Reset();
            Assert.Equal("", label.TextField.text);
        }

        [Fact]
        public void ObjectsHideThemselvesAtRuntimeOrOutsideTheEditor()
        {
            var runtime = Spawn<DisableGOAtRuntime>();
            var outside = Spawn<DisableGOOutsideEditor>();
            EngineLoop.Frame();
            Assert.False(runtime.gameObject.activeSelf);
            Assert.False(outside.gameObject.activeSelf);

            // Application.isEditor is switched on only while this object is spawned and updated,
            // then set back to false before the assertion so later tests run outside the editor.
            Application.isEditor = true;
            var inEditor = Spawn<DisableGOOutsideEditor>();
            EngineLoop.Frame();
            Application.isEditor = false;
            Assert.True(inEditor.gameObject.activeSelf);
        }
    }
}
