/*
 * Checks the info panel that opens when a board tile or a stock button is clicked. The constructor
 * loads a level with a muncher, sugar and salt on tile (1,1) and one sugar in stock. Shown renders
 * the open panel as "name: row, row" or returns null when it is closed, and each test compares
 * that string after a series of clicks.
 */
using System.Linq;
using Lorvezo.Microbiomes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Lorvezo.Tests.Microbiomes
{
    public class InfoPanelTests : GameTest
    {
        public InfoPanelTests()
        {
            var muncher = Organism("Muncher");
            // Only the first description entry has an ID. The second, empty entry still adds a
            // row, which produces the trailing ", " in the expected text.
            var entry = Serialized.Set(new ElementViewAbilityEntry(), "descriptionId", "ability.eat");
            Serialized.Set(muncher, "descriptions", ListOf(entry, new ElementViewAbilityEntry()));
            Level.PlaceAtDesignTime(1, 1, muncher).PlaceAtDesignTime(1, 1, Sugar).PlaceAtDesignTime(1, 1, Salt).AddStock(Sugar, 1).Load();
        }

        private string Shown()
        {
            var panel = Level.InfoPanel.GetComponentInChildren<Lorvezo.Panels.Panel>();
            if (!panel.IsOpen) return null;
            // Rows come from the panel's PublicIter and are joined with ", ", so two rows, one of
            // them empty, end in ", ".
            var rows = Level.InfoPanel.PublicIter.Select(r => r.GetComponent<TextMeshProUGUI>().text);
            return Level.InfoPanel.transform.Find("Name").GetComponent<TextMeshProUGUI>().text + ": " + string.Join(", ", rows);
        }

        [Fact]
        public void ClickingATileCyclesThroughItsElementAndFragments()
        {
            // Repeated clicks on one tile step through the element, then each fragment, then wrap
            // back to the element.
            Host.Click(1, 1);
            Assert.Equal("Mampfer: Frisst Zucker in der Nähe, ", Shown());
            Assert.True(Level.Tiles[1, 1].transform.Find("Highlighter").gameObject.activeSelf);

            Host.Click(1, 1);
            Assert.Equal("Zucker: ", Shown());
            Host.Click(1, 1);
            Assert.Equal("(fragment.salt): ", Shown());
            Host.Click(1, 1);
            Assert.StartsWith("Mampfer", Shown());

            // Clicking a different tile closes the panel and hides the first tile's highlighter.
            Host.Click(0, 0);
            Assert.Null(Shown());
            Assert.False(Level.Tiles[1, 1].transform.Find("Highlighter").gameObject.activeSelf);
        }

        [Fact]
        public void AStockButtonShowsItsPieceUntilClickedAgainOrElsewhere()
        {
            var button = Level.Stock.Iterator.Single().gameObject;
            void Click() => ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            // A second click on the same stock button closes the panel. A board click after
            // reopening it closes the panel as well.
            Click();
            Assert.Equal("Zucker: ", Shown());
            Click();
            Assert.Null(Shown());

            Click();
            Host.Click(0, 0);
            Assert.Null(Shown());
        }
    }
}
