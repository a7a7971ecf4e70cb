/*
 * Builds a whole level scene in code. The constructor creates the localiser and tutorial assets.
 * The chained Add and PlaceAtDesignTime calls collect stock, goals and design-time pieces in
 * private collections. Load registers Build as the scene's builder and loads the scene. Build then
 * creates the camera, event system, state manager, tiles and HUD, passes the collected data to
 * them through Serialized.Set, and fills the public properties that Host and Display read
 * afterwards. All configuration must happen before Load, because Build reads those collections
 * when the scene is built.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Localisation;
using Lorvezo.Microbiomes;
using Lorvezo.Panels;
using Lorvezo.Primitives.Events;
using Lorvezo.Primitives.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using State = Lorvezo.FiniteState.FiniteState;

namespace Example
{
    /// <summary>
    /// One level as its scene holds it: a grid of tiles with what lies on them at design time, the
    /// stock, the goals, the state manager and the HUD the turn flow needs, wired as the scene file
    /// would. Configure it, then Load it.
    /// </summary>
    public class Level
    {
        /// <summary>
        /// Prefabs made through this factory share its SharedPlaceableForInfo with the stock
        /// buttons and the info panel built here.
        /// </summary>
        public readonly Prefabs Prefabs = new Prefabs();
        public readonly int Width;
        public readonly int Depth;

        /// <summary>
        /// These phase states are handed to the StateManager in Build. Load and Host watch
        /// Placement and Tutorial to tell when the player may act.
        /// </summary>
        public readonly State Placement = Prefabs.Asset<State>("Placement");
        public readonly State Tutorial = Prefabs.Asset<State>("Tutorial");
        public readonly State Production = Prefabs.Asset<State>("Production");
        public readonly State Movement = Prefabs.Asset<State>("Movement");
        public readonly State Consumption = Prefabs.Asset<State>("Consumption");
        public readonly State CellDivision = Prefabs.Asset<State>("CellDivision");
        public readonly State Death = Prefabs.Asset<State>("Death");
        /// <summary>
        /// Shared events: level failed and level succeeded go to the finish button and the finish
        /// panels opener. The tutorial step event goes to the tutorial system and the state
        /// manager, and the click event goes to each tile.
        /// </summary>
        public readonly SharedEvent LevelFailed = Prefabs.Asset<SharedEvent>("LevelFailed");
        public readonly SharedEvent LevelSucceeded = Prefabs.Asset<SharedEvent>("LevelSucceeded");
        public readonly SharedEvent TutorialStepCompleted = Prefabs.Asset<SharedEvent>("TutorialStepCompleted");
        public readonly SharedEvent PlayClick = Prefabs.Asset<SharedEvent>("PlayClick");
        /// <summary>
        /// Handed to the levels system as its current level in the constructor.
        /// </summary>
        public readonly LevelDefinition Definition = Prefabs.Asset<LevelDefinition>("Level");
        public readonly SharedLocaliser Localiser;
        public readonly TutorialSystem TutorialSystem;

        /// <summary>
        /// Design-time configuration, held until Build passes it to the level view and the tiles.
        /// </summary>
        private readonly List<AvailableElementDefinition> stock = new List<AvailableElementDefinition>();
        private readonly List<GoalDefinition> goals = new List<GoalDefinition>();
        /// <summary>
        /// One element per tile position, but several fragments per position.
        /// </summary>
        private readonly Dictionary<(int x, int z), ElementView> elements = new Dictionary<(int, int), ElementView>();
        private readonly Dictionary<(int x, int z), List<FragmentView>> fragments = new Dictionary<(int, int), List<FragmentView>>();

        /// <summary>
        /// Only Build sets these, so they stay null until Load has run.
        /// </summary>
        public StateManager StateManager { get; private set; }
        public TileView[,] Tiles { get; private set; }
        public AvailableElementsController Stock { get; private set; }
        public Button TurnButton { get; private set; }
        public Button FinishButton { get; private set; }
        public SpeedButton SpeedButton { get; private set; }
        public TextMeshProUGUI TurnsLeft { get; private set; }
        public HUDInfoPanel InfoPanel { get; private set; }
        public CameraController CameraController { get; private set; }

        public Level(int width, int depth)
        {
            Width = width;
            Depth = depth;
            // Each asset is configured in the callback given to EngineLoop.LoadAsset. The levels
            // system is kept only through the tutorial system's reference to it.
            Localiser = EngineLoop.LoadAsset<SharedLocaliser>(l => l.Load());
            var levelsSystem = EngineLoop.LoadAsset<LevelsSystem>(l => Serialized.Set(l, "currentLevel", Definition));
            TutorialSystem = EngineLoop.LoadAsset<TutorialSystem>(t =>
            {
                t.name = "TutorialSystem";
                Serialized.Set(t, "levelsSystem", levelsSystem);
                Serialized.Set(t, "isTutorialCompleted", Prefabs.Asset<SharedBoolean>("IsTutorialCompleted"));
                Serialized.Set(t, "tutorialStepCompleted", TutorialStepCompleted);
            });
        }

        /// <summary>
        /// Each call adds a separate stock entry, even for a prefab that is already stocked.
        /// </summary>
        public Level AddStock(PlaceableObject prefab, int amount, bool unlimited = false)
        {
            var definition = new AvailableElementDefinition();
            Serialized.Set(definition, "prefab", prefab);
            Serialized.Set(definition, "amount", amount);
            Serialized.Set(definition, "isUnlimited", unlimited);
            stock.Add(definition);
            return this;
        }

        /// <summary>A goal; afterTurns -1 has no deadline. Settings name the other goal fields (targetNumber, otherPrefab, targetTile, prefabsToIgnore).</summary>
        public Level AddGoal(GoalType type, PlaceableObject prefab, int afterTurns, params (string field, object value)[] settings)
        {
            var goal = new GoalDefinition();
            Serialized.Set(goal, "type", type);
            Serialized.Set(goal, "prefab", prefab);
            Serialized.Set(goal, "afterTurns", afterTurns);
            // Settings are applied after type, prefab and afterTurns, so a setting that names one
            // of those fields replaces it. The demo passes ("targetNumber", 3).
            foreach (var (field, value) in settings) Serialized.Set(goal, field, value);
            goals.Add(goal);
            return this;
        }

        public Level PlaceAtDesignTime(int x, int z, ElementView element)
        {
            // A second element at the same position replaces the first.
            elements[(x, z)] = element;
            return this;
        }

        public Level PlaceAtDesignTime(int x, int z, FragmentView fragment)
        {
            // The list is created on first use. Fragments at one position keep their order and any
            // repeats.
            if (!fragments.ContainsKey((x, z))) fragments[(x, z)] = new List<FragmentView>();
            fragments[(x, z)].Add(fragment);
            return this;
        }

        /// <summary>Loads the level's scene and runs frames until the player's first turn.</summary>
        public Level Load()
        {
            // Build is registered under the same scene name that is then loaded, so the scene's
            // contents come from Build.
            SceneManager.RegisterScene("Level", Build);
            SceneManager.LoadScene("Level");
            EngineLoop.FramesUntil(() => Placement.IsActive || Tutorial.IsActive);
            return this;
        }

        private void Build()
        {
            // The fixed HUD and pointer positions are laid out for a 1920 by 1080 screen, such as
            // the info panel at (1700, 800) and Host's button clicks at (1800, 100).
            UnityEngine.Screen.currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // Centres the camera over the board, 10 units up and looking straight down. For 4 by 3
            // tiles at x 0 to 3 and z 0 to 2, it sits at (1.5, 10, 1).
            camera.transform.position = new Vector3((Width - 1) / 2f, 10f, (Depth - 1) / 2f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            CameraController = camera.gameObject.AddComponent<CameraController>();
            Serialized.Set(CameraController, "cam", camera);
            // Host builds its pointer events from EventSystem.current, which needs this object.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // Created before BuildTiles, because every tile stores a reference to it.
            StateManager = new GameObject("StateManager").AddComponent<StateManager>();
            var levelView = new GameObject("Board").AddComponent<LevelView>();
            var ground = levelView.gameObject.AddComponent<BoxCollider>();
            // Covers every tile, including its half-unit edges. For 4 by 3, a centre of (1.5, 0,
            // 1) and a size of (4, 0.1, 3) span x from -0.5 to 3.5 and z from -0.5 to 2.5.
            ground.center = new Vector3((Width - 1) / 2f, 0f, (Depth - 1) / 2f);
            ground.size = new Vector3(Width, 0.1f, Depth);
            BuildTiles(levelView);
            Serialized.Set(levelView, "availableElements", stock);
            Serialized.Set(levelView, "goals", goals);

            // One event that the stock, turn counter, finish button and finish panels opener all
            // reload on. The state manager holds it as onActiveStateChanged.
            var onActiveStateChanged = new UnityEngine.Events.UnityEvent();
            Serialized.Set(StateManager, "levelView", levelView);
            Serialized.Set(StateManager, "tutorialSystem", TutorialSystem);
            Serialized.Set(StateManager, "tutorialStepCompleted", TutorialStepCompleted);
            // Each pair names the StateManager field that receives that phase state.
            var states = new[] { ("placement", Placement), ("tutorial", Tutorial), ("production", Production), ("movement", Movement), ("consumption", Consumption), ("cellDivision", CellDivision), ("death", Death) };
            foreach (var (field, state) in states) Serialized.Set(StateManager, field, state);
            Serialized.Set(StateManager, "onActiveStateChanged", onActiveStateChanged);

            var hud = new GameObject("HUD", typeof(RectTransform));
            hud.AddComponent<Canvas>();
            // These builders add their Reload listeners in this order: stock, turn counter, then
            // the finish button and the finish panels opener.
            BuildStock(hud, onActiveStateChanged);
            BuildTurnCounter(hud, onActiveStateChanged);
            BuildFinish(hud, onActiveStateChanged);
            BuildInfoPanel(hud);

            TurnButton = Prefabs.Child(hud, "EndTurnButton").AddComponent<Button>();
            // Host's Click("end") clicks this button, which runs a turn through
            // StateManager.ExecuteTurn.
            TurnButton.onClick.AddListener(StateManager.ExecuteTurn);
            SpeedButton = Prefabs.Child(hud, "SpeedButton").AddComponent<SpeedButton>();
            Serialized.Set(SpeedButton, "image", SpeedButton.gameObject.AddComponent<Image>());
            // Three speed configs, 1, 2 and 4, each with a sprite named after it, such as "speed
            // x2".
            Serialized.Set(SpeedButton, "speeds", new[] { 1f, 2f, 4f }.Select(Speed).ToList());
            SpeedButton.gameObject.AddComponent<Button>().onClick.AddListener(SpeedButton.Cycle);
        }

        private static SpeedButtonConfig Speed(float speed)
        {
            var config = new SpeedButtonConfig();
            Serialized.Set(config, "sprite", new Sprite("speed x" + speed));
            // Returns the result of the final Set call, which Build collects into the speed list.
            return Serialized.Set(config, "speed", speed);
        }

        /// <summary>
        /// Neighbour offsets. The first four are the orthogonal sides, which gas walls pick by
        /// position with Take(4); the four diagonals follow.
        /// </summary>
        private static readonly (NeighbourDirection.Direction direction, int dx, int dz)[] Directions =
        {
            (NeighbourDirection.Direction.XPos, 1, 0), (NeighbourDirection.Direction.XNeg, -1, 0),
            (NeighbourDirection.Direction.ZPos, 0, 1), (NeighbourDirection.Direction.ZNeg, 0, -1),
            (NeighbourDirection.Direction.XPosZPos, 1, 1), (NeighbourDirection.Direction.XPosZNeg, 1, -1),
            (NeighbourDirection.Direction.XNegZPos, -1, 1), (NeighbourDirection.Direction.XNegZNeg, -1, -1),
        };

        private void BuildTiles(LevelView levelView)
        {
            // The first pass creates every tile. Neighbours need all tiles to exist, so they are
            // linked in a second pass.
            Tiles = new TileView[Width, Depth];
            var oxygenAbsent = new Material("OxygenAbsent");
            var ground = new Material("Ground");
            for (var x = 0; x < Width; x++)
            for (var z = 0; z < Depth; z++)
            {
                var tile = new GameObject($"Tile {x},{z}").AddComponent<TileView>();
                tile.transform.SetParent(levelView.transform, false);
                // The neighbour pass reads this position back to recover the tile's grid
                // coordinates.
                tile.transform.localPosition = new Vector3(x, 0f, z);
                var renderer = Prefabs.Child(tile.gameObject, "Ground").AddComponent<MeshRenderer>();
                renderer.material = ground;
                Serialized.Set(tile, "prefabForInitialState", Prefabs.Tile);
                Serialized.Set(tile, "stateManager", StateManager);
                Serialized.Set(tile, "oxygenAbsenceRenderer", renderer);
                Serialized.Set(tile, "oxygenAbsenceMaterial", oxygenAbsent);
                Serialized.Set(tile, "originalMaterial", ground);
                // The highlighter starts inactive.
                Serialized.Set(tile, "highlighter", Prefabs.Child(tile.gameObject, "Highlighter", false));
                Serialized.Set(tile, "playClick", PlayClick);
                Serialized.Set(tile, "oxygenPrefab", Prefabs.Oxygen);
                // Walls exist only on the four orthogonal sides, each child named after its
                // direction, such as "Wall XPos".
                Serialized.Set(tile, "gasWalls", Directions.Take(4).Select(d => Wall(tile, d.direction)).ToList());
                // Each tile gets its own copy, parented under it, rather than the shared prefab.
                if (elements.TryGetValue((x, z), out var element)) Serialized.Set(tile, "elementForInitialState", DesignTimeCopy(element, tile));
                if (fragments.TryGetValue((x, z), out var onTile)) Serialized.Set(tile, "fragmentsForInitialState", onTile.Select(f => DesignTimeCopy(f, tile)).ToList());
                Tiles[x, z] = tile;
            }
            foreach (var tile in Tiles)
            {
                var at = tile.transform.localPosition;
                // Only offsets that stay on the board count. A corner tile gets 3 neighbours, such
                // as (0,0) with XPos, ZPos and XPosZPos; an edge tile gets 5 and an inner tile 8.
                var neighbours = Directions
                    .Where(d => at.x + d.dx >= 0 && at.x + d.dx < Width && at.z + d.dz >= 0 && at.z + d.dz < Depth)
                    .Select(d => new NeighbourDirectionTileView { neighbourDirection = d.direction, tileView = Tiles[(int)at.x + d.dx, (int)at.z + d.dz] })
                    .ToList();
                Serialized.Set(tile, "neighbours", neighbours);
            }
            // A two-dimensional array enumerates with z changing fastest, so the list runs (0,0),
            // (0,1), (0,2), (1,0) and so on.
            Serialized.Set(levelView, "tiles", Tiles.Cast<TileView>().ToList());
        }

        /// <summary>The wall a tile shows on one side toward oxygen; on at design time.</summary>
        private static GameObjectByDirection Wall(TileView tile, NeighbourDirection.Direction direction) =>
            Serialized.Set(Serialized.Set(new GameObjectByDirection(), "direction", direction), "gameObject", Prefabs.Child(tile.gameObject, "Wall " + direction));

        /// <summary>A piece placed on a tile in the editor: a copy of its prefab that remembers the prefab.</summary>
        private static T DesignTimeCopy<T>(T prefab, TileView tile) where T : PlaceableObject
        {
            var copy = UnityEngine.Object.Instantiate(prefab, tile.transform);
            Serialized.Set(copy, "prefabForInitialState", prefab);
            return copy;
        }

        /// <summary>
        /// Wires a single StockButton template whose components reference each other. It then hands
        /// that template's AvailableElementButton to the stock controller, together with the
        /// container.
        /// </summary>
        private void BuildStock(GameObject hud, UnityEngine.Events.UnityEvent onActiveStateChanged)
        {
            var container = Prefabs.Child(hud, "Stock");
            container.AddComponent<RectTransform>();
            var template = Prefabs.Child(container, "StockButton");
            template.AddComponent<RectTransform>();
            var button = template.AddComponent<AvailableElementButton>();
            var label = Label(template);
            var drag = template.AddComponent<DragPlaceableForPlacing>();
            Serialized.Set(drag, "availableElementButton", button);
            Serialized.Set(drag, "stateManager", StateManager);
            Serialized.Set(drag, "playElementGrab", Prefabs.Asset<SharedEvent>("PlayElementGrab"));
            var dragOrScroll = template.AddComponent<DragPlaceableOrScrollRect>();
            var scrollRect = container.AddComponent<ScrollRect>();
            // The scroll rect exists so DragPlaceableOrScrollRect can reference it, but it is
            // disabled.
            scrollRect.enabled = false;
            Serialized.Set(dragOrScroll, "dragPlaceableForPlacing", drag);
            Serialized.Set(dragOrScroll, "scrollRect", scrollRect);
            Serialized.Set(dragOrScroll, "rectTransform", container.GetComponent<RectTransform>());
            var select = template.AddComponent<SelectPlaceableForInfoPanel>();
            Serialized.Set(select, "availableElementButton", button);
            Serialized.Set(select, "sharedPlaceableForInfo", Prefabs.SharedPlaceableForInfo);
            Serialized.Set(select, "tutorialSystem", TutorialSystem);
            Serialized.Set(select, "panelIfClickedOnToKeepOpen", container.GetComponent<RectTransform>());
            var interactability = template.AddComponent<PlaceableButtonInteractability>();
            Serialized.Set(interactability, "tutorialState", Tutorial);
            Serialized.Set(interactability, "tutorialSystem", TutorialSystem);
            Serialized.Set(interactability, "button", template.AddComponent<Button>());
            Serialized.Set(interactability, "availableElementButton", button);
            Serialized.Set(interactability, "dragPlaceableForPlacing", drag);
            Serialized.Set(interactability, "selectPlaceableForInfoPanel", select);
            // Stock buttons are listed as interactable only in the Placement state.
            Serialized.Set(interactability, "interactableIn", new List<State> { Placement });
            Serialized.Set(button, "placeableButtonInteractability", interactability);
            Serialized.Set(button, "localisedTmpText", label);
            Serialized.Set(button, "icon", template.AddComponent<Image>());

            Stock = container.AddComponent<AvailableElementsController>();
            Serialized.Set(Stock, "template", button);
            Serialized.Set(Stock, "container", container.GetComponent<RectTransform>());
            Serialized.Set(Stock, "stateManager", StateManager);
            // The stock reloads on every active state change.
            onActiveStateChanged.AddListener(Stock.Reload);

            var particles = Prefabs.Child(hud, "ProductionParticles").AddComponent<UIProductionParticles>();
            Serialized.Set(particles, "particles", particles.gameObject.AddComponent<ParticleSystem>());
            Serialized.Set(particles, "availableElementsController", Stock);
        }

        /// <summary>
        /// Creates the panel object inactive and assigns its content before activating it. Unity
        /// defers Awake and OnEnable on inactive objects, so the Panel component's hooks run with
        /// content already set. The content child itself stays inactive.
        /// </summary>
        public static Panel Panel(GameObject parent, string name)
        {
            var panel = Prefabs.Child(parent, name, false).AddComponent<Panel>();
            Serialized.Set(panel, "content", Prefabs.Child(panel.gameObject, "Content", false));
            panel.gameObject.SetActive(true);
            return panel;
        }

        private static Animator PlainAnimator(GameObject on, string trigger)
        {
            var animator = on.AddComponent<Animator>();
            // The controller has just one trigger parameter, named by the caller, such as "turn"
            // or "pulse".
            animator.runtimeAnimatorController = new RuntimeAnimatorController().AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            return animator;
        }

        private void BuildTurnCounter(GameObject hud, UnityEngine.Events.UnityEvent onActiveStateChanged)
        {
            // The counter's text component becomes TurnsLeft, which Display prints as the turns
            // left.
            var counter = Prefabs.Child(hud, "TurnsRemaining").AddComponent<TurnsRemainingCounter>();
            TurnsLeft = counter.gameObject.AddComponent<TextMeshProUGUI>();
            Serialized.Set(counter, "stateManager", StateManager);
            Serialized.Set(counter, "text", TurnsLeft);
            Serialized.Set(counter, "turnIcon", PlainAnimator(Prefabs.Child(counter.gameObject, "TurnIcon"), "turn"));
            Serialized.Set(counter, "pulseMedal", PlainAnimator(Prefabs.Child(counter.gameObject, "Medal"), "pulse"));
            Serialized.Set(counter, "turnPanel", Panel(counter.gameObject, "TurnPanel"));
            Serialized.Set(counter, "medalPanel", Panel(counter.gameObject, "MedalPanel"));
            onActiveStateChanged.AddListener(counter.Reload);
        }

        private LocalisedTmpText Label(GameObject on)
        {
            // The text component sits on the same object as the LocalisedTmpText that references
            // it.
            var label = on.AddComponent<LocalisedTmpText>();
            Serialized.Set(label, "localiser", Localiser);
            Serialized.Set(label, "textField", on.AddComponent<TextMeshProUGUI>());
            return label;
        }

        /// <summary>The info panel in the screen's top right corner, listing the selected piece's abilities.</summary>
        private void BuildInfoPanel(GameObject hud)
        {
            var panelObject = Prefabs.Child(hud, "InfoPanel");
            var rect = panelObject.AddComponent<RectTransform>();
            // Near the top right of the 1920 by 1080 screen, 400 wide and 500 tall.
            rect.localPosition = new Vector3(1700f, 800f, 0f);
            rect.sizeDelta = new Vector2(400f, 500f);
            InfoPanel = panelObject.AddComponent<HUDInfoPanel>();
            var panel = Panel(panelObject, "Panel");
            // The panel's first child is the Content object that Panel created; it holds the
            // ability rows.
            var rows = panel.transform.GetChild(0).gameObject;
            var template = Prefabs.Child(rows, "AbilityRow").AddComponent<InfoPanelAbilityTemplate>();
            Serialized.Set(template, "iconPanel", Panel(template.gameObject, "IconPanel"));
            Serialized.Set(template, "image", template.gameObject.AddComponent<Image>());
            Serialized.Set(template, "textPanel", Panel(template.gameObject, "TextPanel"));
            Serialized.Set(template, "localisedTmpText", Label(template.gameObject));
            Serialized.Set(template, "highlight", Panel(template.gameObject, "Highlight"));
            // InfoPanel gets the row template and the content as its container. Display reads the
            // rows back through PublicIter.
            Serialized.Set(InfoPanel, "template", template);
            Serialized.Set(InfoPanel, "container", rows.AddComponent<RectTransform>());
            Serialized.Set(InfoPanel, "panel", panel);
            Serialized.Set(InfoPanel, "sharedPlaceableForInfo", Prefabs.SharedPlaceableForInfo);
            Serialized.Set(InfoPanel, "iconImage", panelObject.AddComponent<Image>());
            Serialized.Set(InfoPanel, "nameText", Label(Prefabs.Child(panelObject, "Name")));
        }

        private void BuildFinish(GameObject hud, UnityEngine.Events.UnityEvent onActiveStateChanged)
        {
            // FinishButton exposes the Button, whose interactable flag Display reports as ready or
            // not yet.
            var finish = Prefabs.Child(hud, "FinishButton").AddComponent<FinishButton>();
            FinishButton = finish.gameObject.AddComponent<Button>();
            Serialized.Set(finish, "levelFailed", LevelFailed);
            Serialized.Set(finish, "levelSucceeded", LevelSucceeded);
            Serialized.Set(finish, "stateManager", StateManager);
            Serialized.Set(finish, "button", FinishButton);
            Serialized.Set(finish, "panel", Panel(finish.gameObject, "FinishPanel"));
            Serialized.Set(finish, "openSprite", new Sprite("finish open"));
            Serialized.Set(finish, "closedSprite", new Sprite("finish closed"));
            Serialized.Set(finish, "buttonSprite", finish.gameObject.AddComponent<Image>());
            Serialized.Set(finish, "placement", Placement);
            // Both the finish button and the finish panels opener reload when the active state
            // changes.
            onActiveStateChanged.AddListener(finish.Reload);

            var opener = Prefabs.Child(hud, "FinishPanelsOpener").AddComponent<FinishPanelsOpener>();
            Serialized.Set(opener, "levelFailed", LevelFailed);
            Serialized.Set(opener, "levelSucceeded", LevelSucceeded);
            Serialized.Set(opener, "stateManager", StateManager);
            onActiveStateChanged.AddListener(opener.Reload);
        }
    }
}
