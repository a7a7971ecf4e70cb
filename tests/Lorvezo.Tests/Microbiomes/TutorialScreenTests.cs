/*
 * Exercises the parts that gate the tutorial's screens and controls: the masked screen's per-step
 * configurations, buttons and panels shown by state or step, the phase tooltip, stock buttons,
 * tiles, the replay button and the camera. Each test sets a component's serialized fields through
 * Serialized.Set. It then drives the tutorial by clicks, Reload calls or CompleteStep, and reads
 * the inherited Steps list, which holds the step that is current just after each completion. The
 * level built in the constructor has one Muncher at tile 1,1 and one in stock, and the stock and
 * tile tests rely on both.
 */
using System.Linq;
using Example;
using Lorvezo.Microbiomes;
using Lorvezo.Panels;
using Lorvezo.Primitives.Variables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Step = Lorvezo.Microbiomes.TutorialEnums.Step;

namespace Lorvezo.Tests.Microbiomes
{
    public class TutorialScreenTests : TutorialLevelTest
    {
        /// <summary>
        /// The organism placed and stocked by the constructor; the stock test points its
        /// interactability entry at this same view.
        /// </summary>
        private readonly ElementView muncher;

        public TutorialScreenTests()
        {
            muncher = Organism("Muncher");
            // The one placed at tile 1,1 gives the tile tests an element to select, and the one in
            // stock gives Level.Stock.Iterator.Single() exactly one button.
            Level.PlaceAtDesignTime(1, 1, muncher).AddStock(muncher, 1).Load();
        }

        /// <summary>
        /// Each call builds a panel on a fresh holder object, so every panel in a test is separate.
        /// </summary>
        private static Panel NewPanel(string name) => Level.Panel(new GameObject(name + "Holder"), name);

        /// <summary>A click on the target, then the frame on which a completed step re-enters the player's turn.</summary>
        private static void Click(Component target)
        {
            // Sends the pointer-click event straight to the target's handlers, so no raycast or
            // layout is involved.
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineLoop.Frame();
        }

        [Fact]
        public void TheMaskedScreenWaitsForItsButtonItsPanelsOrNothing()
        {
            var shown = NewPanel("Shown");
            var button = new GameObject("Continue").AddComponent<Button>();
            // Builds one masked-screen configuration: a step, whether it completes on Reload
            // without waiting, an optional continue button, and at most one panel to open and one
            // to close.
            TutorialMaskedScreenConfiguration Config(Step step, bool automatically, Button continueButton = null, Panel open = null, Panel close = null)
            {
                var config = new TutorialMaskedScreenConfiguration();
                Serialized.Set(config, "step", step);
                Serialized.Set(config, "continueAutomatically", automatically);
                Serialized.Set(config, "continueButton", continueButton);
                if (open != null) config.PanelsToOpen.Add(open);
                if (close != null) config.PanelsToClose.Add(close);
                return config;
            }
            // Camera_0 waits for the button and opens shown, Camera_1 completes at once and closes
            // shown, and Camera_2 completes at once with no panels.
            var screen = Wired<LevelTutorialMaskedScreen>(s =>
            {
                Serialized.Set(s, "tutorialPanelScreen", NewPanel("Mask"));
                Serialized.Set(s, "configurations", ListOf(Config(Step.Camera_0, false, button, shown), Config(Step.Camera_1, true, close: shown), Config(Step.Camera_2, true)));
            });

            // At Camera_0 the screen opens its panel and enables the button, but it records no
            // step until the click.
            screen.Reload();
            Assert.True(shown.IsOpen);
            Assert.True(button.interactable);
            Click(button);
            Assert.Equal(new[] { Step.Camera_1 }, Steps);

            // Reopening the panel makes the close done by Camera_1 observable, whatever state the
            // click left it in.
            shown.Open();
            screen.Reload();
            Assert.False(shown.IsOpen);
            // Camera_2 has nothing to wait for, so one more Reload completes it and ends the
            // tutorial, which adds None as the third entry.
            screen.Reload();
            Assert.Equal(new[] { Step.Camera_1, Step.Camera_2, Step.None }, Steps);
        }

        [Fact]
        public void AMaskedScreenLoadedAgainWhileItsPanelClosesCompletesTheStepOnce()
        {
            var closing = NewPanel("Closing");
            // A 0.5 second transition keeps the panel closing while the screen is loaded the
            // second time.
            Serialized.Set(closing, "transitionDuration", 0.5f);
            var config = new TutorialMaskedScreenConfiguration();
            Serialized.Set(config, "step", Step.Camera_0);
            Serialized.Set(config, "continueAutomatically", true);
            config.PanelsToClose.Add(closing);
            var screen = Wired<LevelTutorialMaskedScreen>(s =>
            {
                Serialized.Set(s, "tutorialPanelScreen", NewPanel("Mask"));
                Serialized.Set(s, "configurations", ListOf(config));
            });

            screen.Reload();
            // This Reload lands while the first close is still running; it must neither complete
            // Camera_0 a second time nor log a warning.
            screen.Reload();
            // Four frames of 0.25 let the close transition finish, so any second completion would
            // show up in Steps.
            EngineLoop.Frames(4, 0.25f);

            Assert.Equal(new[] { Step.Camera_1 }, Steps);
            Assert.DoesNotContain(Logs, l => l.type == LogType.Warning);
        }

        [Fact]
        public void AChainOfContinueButtonStepsIsWalkedToItsEndByClicks()
        {
            var steps = new[] { Step.Camera_0, Step.Camera_1, Step.Camera_2 };
            var buttons = steps.Select(s => new GameObject("Continue " + s).AddComponent<Button>()).ToList();
            // Three steps, each waiting for its own button and opening its own explanation panel.
            var screen = Wired<LevelTutorialMaskedScreen>(s =>
            {
                Serialized.Set(s, "tutorialPanelScreen", NewPanel("Mask"));
                Serialized.Set(s, "configurations", steps.Select((step, i) =>
                {
                    var config = new TutorialMaskedScreenConfiguration();
                    Serialized.Set(config, "step", step);
                    Serialized.Set(config, "continueButton", buttons[i]);
                    config.PanelsToOpen.Add(NewPanel("Explained " + step));
                    return config;
                }).ToList());
            });
            // Entering the tutorial state reloads the screen, so after each click the next step's
            // configuration is applied before its button is clicked.
            var onEnter = new UnityEngine.Events.UnityEvent();
            onEnter.AddListener(screen.Reload);
            Spawn<Lorvezo.FiniteState.FiniteStatesEvents>(e =>
            {
                Serialized.Set(e, "states", new[] { Level.Tutorial });
                Serialized.Set(e, "onEnterState", onEnter);
            });
            // This first Reload shows Camera_0; the later ones come from the state event.
            screen.Reload();

            // Clicks go in step order, and each click's frame re-enters the tutorial state, which
            // reloads the screen for the next button.
            buttons.ForEach(Click);

            Assert.Equal(new[] { Step.Camera_1, Step.Camera_2, Step.None }, Steps);
            // Completing the last step leaves the tutorial for the placement state.
            Assert.True(Level.Placement.IsActive);
            Assert.DoesNotContain(Logs, l => l.type == LogType.Warning);
        }

        [Fact]
        public void ButtonsAndPanelsFollowTheStatesAndTheirTutorialSteps()
        {
            var button = new GameObject("Button").AddComponent<Button>();
            // The button is enabled in the placement state, or at Camera_1 while the tutorial
            // state runs.
            Wired<InteractableByStateAndTutorial>(i =>
            {
                Serialized.Set(i, "interactableInStates", ListOf(Level.Placement));
                Serialized.Set(i, "interactableInTutorial", ListOf(Step.Camera_1));
                Serialized.Set(i, "tutorialState", Level.Tutorial);
                Serialized.Set(i, "button", button);
            });
            var panel = NewPanel("Panel");
            // The panel opens under the same rule: in the placement state or at step Camera_1.
            Wired<PanelsByStateOrTutorial>(p =>
            {
                Serialized.Set(p, "panels", ListOf(panel));
                Serialized.Set(p, "tutorialState", Level.Tutorial);
                Serialized.Set(p, "openOnStates", ListOf(Level.Placement));
                Serialized.Set(p, "openOnSteps", ListOf(Step.Camera_1));
            });
            // At Camera_0 neither rule holds.
            Assert.False(button.interactable);
            Assert.False(panel.IsOpen);

            CompleteStep();
            Assert.True(button.interactable);
            Assert.True(panel.IsOpen);
            // Clicking the button while its step is current completes Camera_1, and at Camera_2
            // both rules fail again.
            Click(button);
            Assert.Equal(Step.Camera_2, System.CurrentStep);
            Assert.False(button.interactable);
            Assert.False(panel.IsOpen);

            // Completing Camera_2 ends the tutorial, and the placement state then enables both
            // through the state rule instead of the step rule.
            CompleteStep();
            Assert.True(button.interactable);
            Assert.True(panel.IsOpen);
        }

        [Fact]
        public void APhaseTooltipOpensWhereAllowedAndShowsItsIndicatorsUntilTheNextClick()
        {
            // The flag the tooltip sets to show its indicators, read directly by the assertions.
            var show = ScriptableObject.CreateInstance<SharedObservableBoolean>();
            var tooltip = Wired<PhaseTooltipBehaviour>(p =>
            {
                Serialized.Set(p, "tooltipPanel", NewPanel("Tooltip"));
                Serialized.Set(p, "showIndicators", show);
            });
            // Makes the tooltip usable in the placement state or at Camera_0.
            Wired<PhaseTooltipBehaviourByStateAndTutorial>(p =>
            {
                Serialized.Set(p, "interactableInStates", ListOf(Level.Placement));
                Serialized.Set(p, "interactableInTutorial", ListOf(Step.Camera_0));
                Serialized.Set(p, "tutorialState", Level.Tutorial);
                Serialized.Set(p, "phaseTooltipBehaviour", tooltip);
            });
            Assert.True(tooltip.Interactable);

            // A click at Camera_0 shows the indicators and completes the step, and Camera_1 then
            // lies outside the allowed steps.
            Click(tooltip);
            Assert.True(show.Value);
            Assert.Equal(new[] { Step.Camera_1 }, Steps);
            Assert.False(tooltip.Interactable);
            // The next click anywhere, here at 0,0, hides the indicators again.
            Host.Click(0, 0);
            Assert.False(show.Value);

            // No longer interactable, the tooltip ignores this click, so the indicators stay
            // hidden.
            Click(tooltip);
            Assert.False(show.Value);
        }

        [Fact]
        public void StockButtonsFollowTheirTutorialConfiguration()
        {
            var button = Level.Stock.Iterator.Single();
            // The muncher may be dragged and selected during Camera_0, and it is deselected once
            // Camera_1 begins.
            var entry = new PlaceableButtonInteractabilityEntry();
            Serialized.Set(entry, "placeableObject", muncher);
            Serialized.Set(entry, "step", Step.Camera_0);
            Serialized.Set(entry, "draggable", true);
            Serialized.Set(entry, "selectable", true);
            Serialized.Set(entry, "deselectAt", Step.Camera_1);
            Serialized.Set(button.GetComponent<PlaceableButtonInteractability>(), "configurations", ListOf(entry));
            // Reload applies the new configuration to the stock button.
            Level.Stock.Reload();
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.True(button.GetComponent<DragPlaceableForPlacing>().Dragable);

            // The click completes Camera_0, and the deselect step Camera_1 then leaves the shared
            // info selection null and the button neither interactable nor selectable.
            Click(button);
            Assert.Null(Level.Prefabs.SharedPlaceableForInfo.Value);
            Assert.Equal(new[] { Step.Camera_1 }, Steps);
            Assert.False(button.GetComponent<Button>().interactable);
            Assert.False(button.GetComponent<SelectPlaceableForInfoPanel>().Selectable);
        }

        [Fact]
        public void ATileSelectableInAStepCompletesItAndIsDeselectedLater()
        {
            var tile = Level.Tiles[1, 1];
            // Tile 1,1 holds the placed muncher; it can be clicked at Camera_0 and is deselected
            // at Camera_1.
            var inStep = Wired<TileViewInTutorialStep>(t =>
            {
                Serialized.Set(t, "tileView", tile);
                Serialized.Set(t, "interactableIn", ListOf(Step.Camera_0));
                Serialized.Set(t, "deselectedIn", ListOf(Step.Camera_1));
            });
            inStep.Reload();
            // A repeated Reload in the same step still yields exactly one completion for the
            // click.
            inStep.Reload();
            // Clicking the tile completes Camera_0 and leaves the muncher's view as the shared
            // info selection.
            Host.Click(1, 1);
            Assert.Equal(new[] { Step.Camera_1 }, Steps);
            Assert.Same(TileAt(1, 1).AnyElementState.ElementView, Level.Prefabs.SharedPlaceableForInfo.Value);

            // Reloading at Camera_1 disables the tile and clears the selection; Reset then
            // restores interactability.
            inStep.Reload();
            Assert.False(tile.Interactable);
            Assert.Null(Level.Prefabs.SharedPlaceableForInfo.Value);
            inStep.Reset();
            Assert.True(tile.Interactable);
        }

        [Fact]
        public void ATileLeftUnselectedInItsStepCompletesNoLaterStep()
        {
            // No deselect step is set, and the tile can be clicked only at Camera_0.
            var inStep = Wired<TileViewInTutorialStep>(t =>
            {
                Serialized.Set(t, "tileView", Level.Tiles[1, 1]);
                Serialized.Set(t, "interactableIn", ListOf(Step.Camera_0));
            });
            inStep.Reload();
            // The step is completed without the tile, and the Reload and Reset at Camera_1 run the
            // tile through a step it has no part in.
            CompleteStep();
            inStep.Reload();
            inStep.Reset();

            // This click must not complete Camera_1, so Steps keeps only the entry from
            // CompleteStep.
            Host.Click(1, 1);

            Assert.Equal(new[] { Step.Camera_1 }, Steps);
        }

        [Fact]
        public void ReplayButtonAndCameraFollowTheTutorial()
        {
            var replayPanel = NewPanel("Replay");
            // On this tutorial level, Reload opens the replay panel.
            Wired<ReplayLevelWithTutorialButton>(r => Serialized.Set(r, "panel", replayPanel)).Reload();
            Assert.True(replayPanel.IsOpen);

            var camera = Level.CameraController;
            // At Camera_1 the camera may zoom but not drag; in the placement state it is fully
            // interactable.
            var entry = new CameraInteractabilityByStateAndTutorialEntry();
            Serialized.Set(entry, "step", Step.Camera_1);
            Serialized.Set(entry, "zoomable", true);
            Wired<CameraInteractabilityByStateAndTutorial>(c =>
            {
                Serialized.Set(c, "cameraController", camera);
                Serialized.Set(c, "fullyInteractableIn", ListOf(Level.Placement));
                Serialized.Set(c, "configs", ListOf(entry));
                Serialized.Set(c, "tutorialStep", Level.Tutorial);
            });
            // One frame applies the rules, and Camera_0 has no entry, so zoom stays off.
            EngineLoop.Frame();
            Assert.False(camera.Zoomable);

            CompleteStep();
            Assert.True(camera.Zoomable);
            Assert.False(camera.Draggable);
            // A scroll at Camera_1 zooms and, over two frames, completes the step; Camera_2 has no
            // entry, so zoom turns off again.
            UnityEngine.InputSystem.Mouse.current.Scroll(new Vector2(0, -1));
            EngineLoop.Frames(2);
            Assert.Equal(new[] { Step.Camera_1, Step.Camera_2 }, Steps);
            Assert.False(camera.Zoomable);

            // Ending the tutorial enters placement, which enables zoom and drag together.
            CompleteStep();
            Assert.True(camera.Zoomable && camera.Draggable);
        }

        [Fact]
        public void ACameraStepLeftWithoutAZoomIsNotCompletedByTheNextOne()
        {
            // Both camera steps allow zooming, so a zoom could count in either; Serialized.Set
            // returns the entry here, which makes it the lambda's result.
            var entries = new[] { Step.Camera_0, Step.Camera_1 }.Select(step =>
            {
                var entry = new CameraInteractabilityByStateAndTutorialEntry();
                Serialized.Set(entry, "step", step);
                return Serialized.Set(entry, "zoomable", true);
            }).ToList();
            Wired<CameraInteractabilityByStateAndTutorial>(c =>
            {
                Serialized.Set(c, "cameraController", Level.CameraController);
                Serialized.Set(c, "fullyInteractableIn", ListOf(Level.Placement));
                Serialized.Set(c, "configs", entries);
                Serialized.Set(c, "tutorialStep", Level.Tutorial);
            });
            EngineLoop.Frame();
            // Camera_0 is left without any zoom.
            CompleteStep();

            // This scroll happens at Camera_1 and completes only that step: Steps holds Camera_1
            // from CompleteStep and Camera_2 from the zoom, with no extra entry for the skipped
            // Camera_0.
            UnityEngine.InputSystem.Mouse.current.Scroll(new Vector2(0, -1));
            EngineLoop.Frames(2);

            Assert.Equal(new[] { Step.Camera_1, Step.Camera_2 }, Steps);
        }
    }
}
