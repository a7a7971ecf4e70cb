/*
 * Tests UI components that follow FiniteState entry and exit, a sprite lookup by name, panel open
 * and close timing, and one-shot animation playback. The play and pause states are fields, and
 * xUnit builds a new class instance for each test, so every test starts with its own pair of
 * states. Timed tests advance EngineLoop with fixed frame deltas and check the state between
 * frames, so each expected outcome follows from adding up those deltas against the configured
 * durations.
 */
using System.Collections.Generic;
using Lorvezo.AssetManagement;
using Lorvezo.Panels;
using Lorvezo.Primitives.Events;
using Lorvezo.Tests.Localisation;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Lorvezo.FiniteState.FiniteState;

namespace Lorvezo.Tests.UIUtils
{
    public class StateBindingTests : LocalisationTest
    {
        private readonly State play = ScriptableObject.CreateInstance<State>();
        private readonly State pause = ScriptableObject.CreateInstance<State>();

        /// <summary>
        /// Builds a panel whose content starts inactive and becomes the panel's first child, which
        /// the timing test reads back through GetChild(0). A transition duration of zero is the
        /// default.
        /// </summary>
        private static Panel NewPanel(float transitionDuration = 0f)
        {
            var content = new GameObject("Content");
            content.SetActive(false);
            return Spawn<Panel>(p =>
            {
                content.transform.SetParent(p.transform);
                Serialized.Set(p, "content", content);
                Serialized.Set(p, "transitionDuration", transitionDuration);
            });
        }

        [Fact]
        public void ImageByStateShowsTheSpriteOfEachEnteredState()
        {
            Sprite playing = new Sprite("playing"), paused = new Sprite("paused");
            var image = Spawn<ImageByState>(i =>
            {
                Serialized.Set(i, "image", i.GetComponent<Image>());
                Serialized.Set(i, "imagesByStates", new List<ImageByStateEntry>
                {
                    new ImageByStateEntry { state = play, image = playing },
                    new ImageByStateEntry { state = pause, image = paused },
                });
            }).GetComponent<Image>();

            play.EnterState();
            Assert.Same(playing, image.sprite);
            pause.EnterState();
            Assert.Same(paused, image.sprite);

            // After the object is deactivated, entering play leaves the paused sprite in place, so
            // the image only changes while its object is active.
            image.gameObject.SetActive(false);
            play.EnterState();
            Assert.Same(paused, image.sprite);
        }

        [Fact]
        public void ImageByStateFromStringAddsTheActiveLanguageToTheSpriteName()
        {
            var localiser = LoadedLocaliser();
            var provider = EngineLoop.LoadAsset<SpriteAssetProvider>(p =>
                Serialized.Set(p, "sprites", new List<Sprite> { new Sprite("flag_de-CH"), new Sprite("flag_en") }));
            var image = Spawn<ImageByStateFromString>(i =>
            {
                Serialized.Set(i, "image", i.GetComponent<Image>());
                Serialized.Set(i, "localiser", localiser);
                Serialized.Set(i, "spriteAssetProvider", provider);
                // With the postfix on, the lookup name is imageName plus "_" and the active
                // language ID. The loaded localiser starts in de-CH, so "flag" resolves to
                // "flag_de-CH".
                Serialized.Set(i, "applyLanguageIDPostfix", true);
                Serialized.Set(i, "imagesByStates", new List<ImageByStateFromStringEntry> { new ImageByStateFromStringEntry { state = play, imageName = "flag" } });
            }).GetComponent<Image>();

            play.EnterState();
            Assert.Equal("flag_de-CH", image.sprite.name);

            localiser.SetActiveLocalisation("en");
            // The state is exited and re-entered so a new lookup runs under the "en" language,
            // giving "flag_en".
            play.ExitState();
            play.EnterState();
            Assert.Equal("flag_en", image.sprite.name);
        }

        [Fact]
        public void AnUnknownSpriteNameIsReported()
        {
            var provider = ScriptableObject.CreateInstance<SpriteAssetProvider>();

            // An empty provider returns null for an unknown name and logs exactly one error.
            Assert.Null(provider.GetAsset("flag"));
            Assert.Single(Errors());
        }

        [Fact]
        public void PanelByEventInStateOpensOnItsEventsOnlyInsideItsStates()
        {
            var panel = NewPanel();
            var show = ScriptableObject.CreateInstance<SharedEvent>();
            var byEvent = Spawn<PanelByEventInState>(p =>
            {
                Serialized.Set(p, "states", new List<State> { play });
                Serialized.Set(p, "events", new List<SharedEvent> { show });
                Serialized.Set(p, "panel", panel);
            });

            // The event is ignored while play has not been entered.
            show.Invoke();
            Assert.False(panel.IsOpen);

            play.EnterState();
            show.Invoke();
            Assert.True(panel.IsOpen);

            // Leaving the state closes the panel, and events raised outside the state do not
            // reopen it.
            play.ExitState();
            Assert.False(panel.IsOpen);
            show.Invoke();
            Assert.False(panel.IsOpen);

            play.EnterState();
            // A disabled component ignores the event even inside its state, and it responds again
            // once it is re-enabled.
            byEvent.enabled = false;
            show.Invoke();
            Assert.False(panel.IsOpen);
            byEvent.enabled = true;
            show.Invoke();
            Assert.True(panel.IsOpen);
        }

        [Fact]
        public void APanelTransitionTakesItsDurationBeforeCompleting()
        {
            var panel = NewPanel(0.5f);
            var heard = new List<string>();
            panel.OnOpenCompleteE += () => heard.Add("opened");
            panel.OnCloseCompleteE += () => heard.Add("closed");

            panel.Open();
            Assert.True(panel.IsAnimating);
            // Three frames of 0.25 s total 0.75 s, which is past the 0.5 s transition, so the
            // animation has finished.
            EngineLoop.Frames(3, 0.25f);
            Assert.False(panel.IsAnimating);

            // Toggle from open starts closing. After 0.25 s the content is still active, and after
            // 0.5 s it is hidden, so the content is only deactivated when the close completes.
            panel.Toggle();
            EngineLoop.Frame(0.25f);
            Assert.True(panel.transform.GetChild(0).gameObject.activeSelf);
            EngineLoop.Frame(0.25f);
            Assert.False(panel.transform.GetChild(0).gameObject.activeSelf);

            // The open-complete listeners are cleared before reopening, so "opened" appears once
            // even though the panel opens twice.
            panel.ResetOnOpenCompleteE();
            panel.SetOpen(true);
            EngineLoop.Frames(3, 0.25f);
            Assert.Equal(new[] { "opened", "closed" }, heard);
        }

        /// <summary>
        /// Builds a controller whose default clip lasts the given number of seconds; the animator
        /// plays that clip as one loop.
        /// </summary>
        private static RuntimeAnimatorController LoopOf(float seconds) =>
            new RuntimeAnimatorController { defaultClip = new AnimationClip { length = seconds } };

        [Fact]
        public void PlayAnimationOnceReportsStartAndEndOfOneLoop()
        {
            var heard = new List<string>();
            var once = Spawn<PlayAnimationOnce>(p =>
            {
                var animator = p.GetComponent<Animator>();
                animator.runtimeAnimatorController = LoopOf(0.5f);
                Serialized.Set(p, "animator", animator);
            });
            once.OnPlaying += () => heard.Add("playing");
            once.OnPlayed += () => heard.Add("played");
            // Before Play is called, a frame leaves the animator disabled.
            EngineLoop.Frame(0.25f);
            Assert.False(once.GetComponent<Animator>().enabled);

            once.Play();
            // After 0.5 s of frames only "playing" has been heard. "played" arrives within the
            // next 0.5 s, and the animator is then disabled again.
            EngineLoop.Frames(2, 0.25f);
            Assert.Equal(new[] { "playing" }, heard);
            EngineLoop.Frames(2, 0.25f);

            Assert.Equal(new[] { "playing", "played" }, heard);
            Assert.False(once.GetComponent<Animator>().enabled);
        }

        [Fact]
        public void PlayAnimationInPanelOnceKeepsThePanelOpenForOneLoop()
        {
            var sound = ScriptableObject.CreateInstance<SharedEvent>();
            var sounds = 0;
            sound.AddListener(() => sounds++);
            var content = new GameObject("Content");
            var once = Spawn<PlayAnimationInPanelOnce>(p =>
            {
                content.transform.SetParent(p.transform);
                Serialized.Set(p.GetComponent<Panel>(), "content", content);
                var animator = p.gameObject.AddComponent<Animator>();
                animator.runtimeAnimatorController = LoopOf(0.5f);
                Serialized.Set(p, "panel", p.GetComponent<Panel>());
                Serialized.Set(p, "animator", animator);
                Serialized.Set(p, "sound", sound);
            });
            // The content object was created active, but one frame before Play leaves it inactive.
            EngineLoop.Frame(0.25f);
            Assert.False(content.activeSelf);

            once.Play();
            EngineLoop.Frames(2, 0.25f);
            Assert.True(content.activeSelf);
            EngineLoop.Frames(2, 0.25f);

            Assert.False(content.activeSelf);
            // Over one play the content is shown and hidden again, and the sound event fires
            // exactly once.
            Assert.Equal(1, sounds);
        }
    }
}
