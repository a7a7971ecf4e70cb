/*
 * Tests placing pieces from the stock onto the board by dragging or by clicking. The constructor
 * loads a muncher on (0,0) with two munchers and one sugar in stock, and Stock reads a prefab's
 * current availability from the state. A placement changes the state at once, but it is applied to
 * the views only once Host.RunUntilWaiting has run. DroppedProducerTests checks a producer that
 * needs salt, dropped once away from salt and once onto it.
 */
using System.Linq;
using Lorvezo.Microbiomes;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Example.Prefabs;

namespace Lorvezo.Tests.Microbiomes
{
    public class PlacementTests : GameTest
    {
        private readonly ElementView muncher;

        public PlacementTests()
        {
            muncher = Organism("Muncher", Ability<StarvingView>(0, Set("starvesAfterNTurns", 2)));
            Level.PlaceAtDesignTime(0, 0, muncher).AddStock(muncher, 2).AddStock(Sugar, 1).Load();
        }

        /// <summary>
        /// Single throws unless exactly one stock entry matches the prefab.
        /// </summary>
        private int Stock(PlaceableObject prefab) => State.AvailableElements.Single(a => a.Prefab == prefab).CurrentlyAvailable;

        [Fact]
        public void AnElementDraggedOntoAFreeTileDropsThereAndTheStockGoesDown()
        {
            // Drag returns true when the drop lands on a tile.
            Assert.True(Host.Drag("Muncher", 2, 1));

            Assert.Equal("Muncher", ElementAt(2, 1));
            Assert.Equal(1, Stock(muncher));
            Assert.Equal("1", Level.Stock.Iterator.First().GetComponent<TMPro.TextMeshProUGUI>().text);
            var view = TileAt(2, 1).AnyElementState.ElementView;
            // Right after the drop the state is not yet applied. Running until waiting applies it,
            // shows the view and clears the held stock item.
            Assert.False(State.Applied);
            Host.RunUntilWaiting();
            Assert.True(view.gameObject.activeInHierarchy);
            Assert.Null(Level.StateManager.AvailableElementState);
        }

        [Fact]
        public void ADropOnATakenTileOrWithoutAHeldItemChangesNothing()
        {
            // Tile (0,0) is taken, so the drop fails, and clicking a tile with nothing held places
            // nothing.
            Host.Drag("Muncher", 0, 0);
            Host.Click(1, 1);
            Host.RunUntilWaiting();

            Assert.Equal(2, Stock(muncher));
            Assert.Single(State.ElementStates);
            // A direct PlaceElement call with no held item returns false.
            Assert.False(Level.StateManager.PlaceElement(Level.Tiles[1, 1]));
        }

        [Fact]
        public void AHeldItemIsPlacedByClickingATile()
        {
            var button = Level.Stock.Iterator.Single(b => b.Content.Prefab == Sugar);
            var data = new PointerEventData(EventSystem.current);
            // Begin-drag on the sugar button picks the item up and turns on tile highlighting; the
            // following tile click places it.
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.beginDragHandler);
            Assert.True(Level.StateManager.HighlightEnabled);

            Host.Click(1, 2);
            Host.RunUntilWaiting();

            Assert.Equal(1, FragmentsAt(1, 2, Sugar));
            Assert.Equal(0, Stock(Sugar));
            Assert.False(State.AvailableElements.Single(a => a.Prefab == Sugar).AnyAvailable);
            // The sugar stock is now empty, so a further drag places nothing.
            Host.Drag("Sugar", 2, 2);
            Assert.Equal(0, FragmentsAt(2, 2, Sugar));
        }

        [Fact]
        public void ADragLeftUndecidedBetweenPlacingAndScrollingLeavesTheNextDragToItsOwnMode()
        {
            var button = Level.Stock.Iterator.First().gameObject;
            var scrollRect = Level.Stock.GetComponent<UnityEngine.UI.ScrollRect>();
            // Sends a pointer event at x = 100 and the given y, with the delta measured from y =
            // 100.
            void Send<T>(ExecuteEvents.EventFunction<T> handler, float y) where T : IEventSystemHandler =>
                ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current) { position = new Vector2(100, y), delta = new Vector2(0, y - 100) }, handler);
            // With scrolling enabled, a 2-pixel drag ends before a placing or scrolling mode is
            // chosen.
            scrollRect.enabled = true;
            Send(ExecuteEvents.beginDragHandler, 100);
            Send(ExecuteEvents.dragHandler, 102);
            Send(ExecuteEvents.endDragHandler, 102);

            // The next drag moves 20 pixels with scrolling disabled, and the stock's y stays at 0,
            // so it did not scroll.
            scrollRect.enabled = false;
            Send(ExecuteEvents.beginDragHandler, 100);
            Send(ExecuteEvents.dragHandler, 120);

            Assert.Equal(0f, Level.Stock.transform.localPosition.y);
            Send(ExecuteEvents.endDragHandler, 120);
        }
    }

    public class DroppedProducerTests : GameTest
    {
        [Fact]
        public void ADroppedProducerShowsItsIconsIndicatorsAndTheStockAtOnce()
        {
            // The producer needs salt on its tile to work, and salt lies only at (2,2).
            var producer = Organism("Producer", Ability<CrossProductionView>(0, Set("fragmentToProduce", Sugar), Set("tilePrefabsToProduceOn", ListOf<TileView>()),
                Set("requireFragmentPrefabToWork", Salt), Set("ghostMaterial", new Material("Ghost"))));
            Level.PlaceAtDesignTime(2, 2, Salt).AddStock(producer, 2).Load();
            Transform Part(int x, int z, string name) => TileAt(x, z).AnyElementState.ElementView.transform.Find(name);

            // Dropped on (0,0), away from salt, the producer shows the out-of-order icon at once,
            // and the stock label drops to "1".
            Host.Drag("Producer", 0, 0);
            Host.RunUntilWaiting();
            Assert.True(Part(0, 0, "Health").Find("outOfOrderIcon").gameObject.activeSelf);
            Assert.Equal("1", Level.Stock.Iterator.First().GetComponent<TMPro.TextMeshProUGUI>().text);

            // Dropped on (2,2), where the salt lies, it works: no out-of-order icon, two sugar
            // indicators, and the stock label reads "0".
            Host.Drag("Producer", 2, 2);
            Host.RunUntilWaiting();
            Assert.False(Part(2, 2, "Health").Find("outOfOrderIcon").gameObject.activeSelf);
            Assert.Equal(2, Part(2, 2, "Predictions").GetComponentsInChildren<SpriteRenderer>().Count(r => r.name.StartsWith("produceSugarIndicatorTemplate")));
            Assert.Equal("0", Level.Stock.Iterator.First().GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }
}
