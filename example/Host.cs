using System.Linq;
using Lorvezo.Microbiomes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Example
{
    /// <summary>
    /// The player's pointer: presses, moves and releases the mouse and sends the pointer events to
    /// what lies under it, as the event system does.
    /// </summary>
    public class Host
    {
        private readonly Level level;

        public Host(Level level) => this.level = level;

        private static PointerEventData Pointer(Vector2 at) => new PointerEventData(EventSystem.current) { position = at };

        private Vector2 ScreenPointOf(TileView tile) => Camera.main.WorldToScreenPoint(tile.transform.position);

        private TileView Tile(int x, int z) => x >= 0 && x < level.Width && z >= 0 && z < level.Depth ? level.Tiles[x, z] : null;

        /// <summary>A press and release, then a click on the target.</summary>
        private static void Click(GameObject target, Vector2 at)
        {
            Mouse.current.MoveTo(at);
            Mouse.current.SetButton(true);
            EngineLoop.Frame();
            Mouse.current.SetButton(false);
            ExecuteEvents.Execute(target, Pointer(at), ExecuteEvents.pointerClickHandler);
            EngineLoop.Frame();
        }

        /// <summary>Drags a stock item (its prefab's name) onto a tile.</summary>
        public bool Drag(string stockItem, int x, int z)
        {
            var button = level.Stock.Iterator.FirstOrDefault(b => b.Content.Prefab.name.ToLower() == stockItem.ToLower());
            var tile = Tile(x, z);
            if (button == null || tile == null) return false;
            var from = new Vector2(100f, 100f);
            Mouse.current.MoveTo(from);
            Mouse.current.SetButton(true);
            EngineLoop.Frame();
            ExecuteEvents.Execute(button.gameObject, Pointer(from), ExecuteEvents.beginDragHandler);
            var to = ScreenPointOf(tile);
            Mouse.current.MoveTo(to);
            ExecuteEvents.Execute(button.gameObject, Pointer(to), ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(tile.gameObject, Pointer(to), ExecuteEvents.pointerEnterHandler);
            EngineLoop.Frame();
            Mouse.current.SetButton(false);
            ExecuteEvents.Execute(tile.gameObject, Pointer(to), ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(button.gameObject, Pointer(to), ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(tile.gameObject, Pointer(to), ExecuteEvents.pointerExitHandler);
            EngineLoop.Frame();
            return true;
        }

        public bool Click(int x, int z)
        {
            var tile = Tile(x, z);
            if (tile == null) return false;
            Click(tile.gameObject, ScreenPointOf(tile));
            return true;
        }

        /// <summary>Clicks a HUD button: end (the turn), speed or finish.</summary>
        public bool Click(string button)
        {
            var target = button switch
            {
                "end" => level.TurnButton,
                "speed" => level.SpeedButton.GetComponent<UnityEngine.UI.Button>(),
                "finish" => level.FinishButton,
                _ => null
            };
            if (target == null) return false;
            Click(target.gameObject, new Vector2(1800f, 100f));
            return true;
        }

        /// <summary>
        /// Runs frames until the player's turn is back and every piece has settled, then one more
        /// for what waits on that (the prediction for a piece just placed).
        /// </summary>
        public void RunUntilWaiting()
        {
            EngineLoop.FramesUntil(() => (level.Placement.IsActive || level.Tutorial.IsActive) && level.StateManager.ActiveState.Applied);
            EngineLoop.Frame();
        }
    }
}
