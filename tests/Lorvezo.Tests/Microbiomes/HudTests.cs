/*
 * Exercises the heads-up display on a loaded test level: the current-goal panels and their
 * tooltip, the turn counter and phase highlighter, the speed button and zip mode, the scroll
 * pager, and the language buttons with the settings file. Each test builds a level through the
 * Level builder and loads it. It then wires the component under test by setting its serialized
 * fields by name and drives it with direct calls or synthetic pointer events. Assertions check
 * text, sprite names, panel state, colours or the time scale. The language test also resets the
 * engine loop and loads a second level, proving the saved choice is read back at the next start.
 */
using System.IO;
using System.Linq;
using Example;
using Lorvezo.AssetManagement;
using Lorvezo.Microbiomes;
using Lorvezo.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Step = Lorvezo.Microbiomes.TutorialEnums.Step;

namespace Lorvezo.Tests.Microbiomes
{
    public class HudTests : GameTest
    {
        /// <summary>
        /// Returns the text of the TMP_Text held in the named serialized field, so assertions can
        /// compare displayed strings directly.
        /// </summary>
        private static string Text(Component on, string field) => Serialized.Get<TMP_Text>(on, field).text;

        /// <summary>
        /// Returns whether the Panel held in the named serialized field is open; used for both the
        /// goal panels and the tooltip's inner panels.
        /// </summary>
        private static bool Open(Component on, string field) => Serialized.Get<Panel>(on, field).IsOpen;

        [Fact]
        public void CurrentGoalPanelsShowTheFirstGoalAndItsTooltip()
        {
            var red = Organism("Red");
            var blue = Organism("Blue");
            // Red has two pieces and blue has one, so the MoreOfOneThanAnother goal compares 2
            // against 1; the two counter texts later read "2" and "1".
            Level.PlaceAtDesignTime(0, 0, red).PlaceAtDesignTime(1, 0, red).PlaceAtDesignTime(2, 2, blue)
                .AddGoal(GoalType.MoreOfOneThanAnother, red, 3, Set("otherPrefab", blue)).Load();
            // Both tutorial step lists hold only Step.None; with this setup the tooltip opens on
            // reload and a click on the panels reaches them.
            var panels = Wired<CurrentGoalPanels>(p =>
            {
                Serialized.Set(p, "interactableIn", ListOf(Step.None));
                Serialized.Set(p, "openTooltipIf", ListOf(Step.None));
            });
            var tooltip = Serialized.Get<MoreOfOneThanAnotherGoalTooltip>(panels, "moreOfOneThanAnotherGoalTooltip");

            // InitializeLevel runs before Reload, and every assertion below depends on both having
            // run.
            panels.InitializeLevel();
            panels.Reload();

            Assert.True(tooltip.IsOpen);
            Assert.True(Open(tooltip, "afterNPanel"));
            // The tooltip's second icon shows the other prefab of the goal, which is blue here.
            Assert.Equal("element.blue", Serialized.Get<Image>(tooltip, "icon2").sprite.name);
            Assert.True(Open(panels, "moreThanPanel"));
            Assert.False(Open(panels, "producePanel"));
            Assert.Equal(("2", "1"), (Text(panels, "moreThan1Text"), Text(panels, "moreThan2Text")));

            // A synthetic pointer click on the panels closes the tooltip that Reload opened.
            ExecuteEvents.Execute(panels.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.False(tooltip.IsOpen);
        }

        [Fact]
        public void CurrentGoalPanelsShowAPieceAlreadyOnItsTargetTile()
        {
            var red = Organism("Red");
            // The goal's target tile is the level's default tile prefab, so red already stands on
            // a target; the asap panel opens and the target text reads "0".
            Level.PlaceAtDesignTime(0, 0, red).AddGoal(GoalType.PlaceableOnTile, red, -1, Set("targetTile", Level.Prefabs.Tile)).Load();
            var panels = Wired<CurrentGoalPanels>();

            panels.InitializeLevel();
            panels.Reload();

            Assert.True(Open(Serialized.Get<Component>(panels, "placeableOnTileGoalTooltip"), "asapPanel"));
            Assert.Equal("0", Text(panels, "targetText"));
        }

        [Fact]
        public async System.Threading.Tasks.Task CurrentGoalPanelsEndTheirWalkOnABoardInSeparateParts()
        {
            var red = Organism("Red");
            // This is a second tile prefab that no board tile uses, so the goal's target cannot be
            // found on the board.
            var otherTile = EngineLoop.CreatePrefab("OtherTile").AddComponent<TileView>();
            // When the scene loads, tile (0,0) is given an empty neighbour list, cutting it off
            // from the rest of the board that a walk from the red piece would cross.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
                Serialized.Set(Level.Tiles[0, 0], "neighbours", ListOf<NeighbourDirectionTileView>());
            Level.PlaceAtDesignTime(0, 0, red).AddGoal(GoalType.PlaceableOnTile, red, -1, Set("targetTile", otherTile)).Load();
            var panels = Wired<CurrentGoalPanels>();
            panels.InitializeLevel();

            // Reload runs on a worker thread with a ten-second limit, so a walk that never ends
            // fails through a timeout instead of hanging the run.
            await System.Threading.Tasks.Task.Run(panels.Reload).WaitAsync(System.TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void TheTurnCounterAndThePhaseHighlighterFollowTheTurn()
        {
            Level.AddGoal(GoalType.TargetNumberOfPlaceables, Sugar, 3, Set("targetNumber", 1)).Load();
            // Creates one image per phase state, Production first and Movement second, each named
            // after its state.
            var images = new[] { Level.Production, Level.Movement }.Select(s => new GameObject(s.name).AddComponent<Image>()).ToArray();
            var entries = images.Select((image, i) =>
            {
                var entry = new PhaseHighlighterEntry();
                // Entry 0 pairs with Production and entry 1 with Movement, matching the order of
                // the images array.
                Serialized.Set(entry, "state", i == 0 ? Level.Production : Level.Movement);
                return Serialized.Set(entry, "image", image);
            }).ToList();
            var highlighter = Wired<PhaseHighlighter>(h =>
            {
                Serialized.Set(h, "entries", entries);
                // Pure red has green 0, so a highlighted image is recognised by color.g == 0,
                // while an untouched image keeps green 1.
                Serialized.Set(h, "highlightColor", new Color(1f, 0f, 0f));
            });
            // The highlighter refreshes whenever the Movement state is entered, which happens
            // during EndTurn.
            Level.Movement.OnEnterState += highlighter.Reload;
            EngineLoop.Frame();
            // The counter reads "3" before any turn and drops by one with each EndTurn.
            Assert.Equal("3", Level.TurnsLeft.text);

            EndTurn();

            Assert.Equal("2", Level.TurnsLeft.text);
            // After the turn, the Production image still has green 1 and the Movement image has
            // green 0, so only Movement is highlighted.
            Assert.Equal((1f, 0f), (images[0].color.g, images[1].color.g));
            // Reset puts every image back to green 1.
            highlighter.Reset();
            Assert.All(images, i => Assert.Equal(1f, i.color.g));
        }

        [Fact]
        public void SpeedAndZipModeChangeTheTimeScale()
        {
            Level.Load();
            // Kept so the test can check that fixedDeltaTime scales together with the time scale.
            var fixedStep = Time.fixedDeltaTime;

            // One click on the speed button sets timeScale to 2 and fixedDeltaTime to twice its
            // earlier value.
            Host.Click("speed");
            Assert.Equal((2f, 2 * fixedStep), (Time.timeScale, Time.fixedDeltaTime));
            // Two further cycles bring timeScale back to 1 and the button sprite back to "speed
            // x1".
            Level.SpeedButton.Cycle();
            Level.SpeedButton.Cycle();
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("speed x1", Level.SpeedButton.GetComponent<Image>().sprite.name);

            // Zip mode sets timeScale to 20 and changes its label, and a second toggle restores 1.
            var zip = Wired<DebugZipMode>();
            zip.Toggle();
            Assert.Equal(20f, Time.timeScale);
            Assert.Equal("Zip Mode (Is On)", Text(zip, "text"));
            zip.Toggle();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ThePagerMovesTheContentAWholeViewportWithinItsBounds()
        {
            Level.Load();
            var pager = Wired<ScrollRectPager>();
            ((RectTransform)Serialized.Get<RectTransform>(pager, "viewport")).sizeDelta = new Vector2(100, 50);
            // With the viewport 100 wide and the content 250 wide, the content can move at most
            // 250 − 100 = 150 to the left.
            var content = Serialized.Get<RectTransform>(pager, "content");
            content.sizeDelta = new Vector2(250, 50);

            // One Next moves the content left by a whole viewport width, so x becomes −100.
            pager.Next();
            Assert.Equal(-100f, content.localPosition.x);
            // A further Next would reach −200, past the −150 bound, so after two more calls x is
            // clamped at −150.
            pager.Next();
            pager.Next();
            Assert.Equal(-150f, content.localPosition.x);
            // From −150, one Previous gives −50 and a second would give +50, which is clamped to
            // 0.
            pager.Previous();
            pager.Previous();
            Assert.Equal(0f, content.localPosition.x);
        }

        [Fact]
        public void TheLanguageButtonsSwitchTheLanguageAndTheSettingsKeepIt()
        {
            Level.Load();
            // A fresh temporary folder serves as the persistent data path, so the settings file
            // starts absent and can be read directly afterwards.
            var folder = Directory.CreateTempSubdirectory("lorvezo-settings-").FullName;
            Application.persistentDataPath = folder;
            var settings = EngineLoop.LoadAsset<SettingsSystem>(s =>
            {
                s.name = "SettingsSystem";
                Serialized.Set(s, "localiser", Level.Localiser);
            });
            // The flag sprites are named after the de-CH and en language IDs.
            var sprites = EngineLoop.LoadAsset<SpriteAssetProvider>(p => Serialized.Set(p, "sprites", ListOf(new Sprite("flag-de-CH"), new Sprite("flag-en"))));
            var template = Wired<LanguageButtonTemplate>(t =>
            {
                Serialized.Set(t, "sharedLocaliser", Level.Localiser);
                Serialized.Set(t, "settingsSystem", settings);
                Serialized.Set(t, "spriteAssetProvider", sprites);
            });
            var controller = Wired<LanguageButtonsController>(c =>
            {
                Serialized.Set(c, "sharedLocaliser", Level.Localiser);
                Serialized.Set(c, "template", template);
            });
            // One frame lets the wired components start before Reload builds the buttons.
            EngineLoop.Frame();

            controller.Reload();
            // Picks the one active button under the container whose content ID is "en"; Single
            // throws if there are none or several.
            var english = Enumerable.Range(0, Serialized.Get<RectTransform>(controller, "container").childCount)
                .Select(i => Serialized.Get<RectTransform>(controller, "container").GetChild(i).GetComponent<LanguageButtonTemplate>())
                .Single(b => b.gameObject.activeSelf && b.Content.ID == "en");
            ExecuteEvents.Execute(Serialized.Get<Button>(english, "button").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            Assert.Equal("en", Level.Localiser.ActiveLocalisation.ID);
            // Choosing a language writes its languageId into SettingsSystem.json in the data
            // folder.
            Assert.Contains("\"languageId\": \"en\"", File.ReadAllText(Path.Combine(folder, "SettingsSystem.json")));
            Assert.Empty(Errors());

            // Resetting the engine loop discards the first level. The data path is set again so
            // the new SettingsSystem reads the same file.
            EngineLoop.Reset();
            Application.persistentDataPath = folder;
            var nextStart = new Level(3, 3);
            EngineLoop.LoadAsset<SettingsSystem>(s =>
            {
                s.name = "SettingsSystem";
                Serialized.Set(s, "localiser", nextStart.Localiser);
            });
            nextStart.PlaceAtDesignTime(1, 1, nextStart.Prefabs.Fragment("Sugar", "fragment.sugar")).Load();
            // Clicking the sugar fragment opens the info panel. Its name reads "Sugar" rather than
            // "Zucker" as in InfoPanelTests, showing the saved English choice was applied.
            new Host(nextStart).Click(1, 1);
            Assert.Equal("en", nextStart.Localiser.ActiveLocalisation.ID);
            Assert.Equal("Sugar", nextStart.InfoPanel.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);
            // Deletes the temporary folder recursively.
            Directory.Delete(folder, true);
        }
    }
}
