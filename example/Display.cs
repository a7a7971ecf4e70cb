/*
 * Builds a text snapshot of the running level from the state manager's active state, the tile grid
 * and the HUD components that Level wires up. It depends on properties that Level's Build sets, so
 * it only works after the level has been loaded.
 */
using System.Linq;
using System.Text;
using Lorvezo.Microbiomes;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the screen shows, as text: the board (a letter per organism with its health, a letter
    /// per fragment), the stock, the turns left, the goals, the finish button and the speed.
    /// </summary>
    public static class Display
    {
        /// <summary>
        /// Takes the first character of the prefab's object name, so that name must not be empty;
        /// "Muncher" gives M.
        /// </summary>
        private static char Letter(PlaceableObject prefab) => prefab.name[0];

        public static string Render(Level level)
        {
            var text = new StringBuilder();
            var state = level.StateManager.ActiveState;
            text.AppendLine($"Turn {state.TurnCounter}, turns left: {level.TurnsLeft.text}, speed x{Time.timeScale}");
            // Rows are printed from the highest z down, so z grows upward in the text, as the
            // top-down camera shows the board.
            for (var z = level.Depth - 1; z >= 0; z--)
            {
                for (var x = 0; x < level.Width; x++)
                {
                    // Single throws unless exactly one tile state belongs to this tile view.
                    var tile = state.TileStates.Single(ts => ts.TileView == level.Tiles[x, z]);
                    var element = tile.NotDestroyedElementState;
                    // This is the first TextMesh under the element's view, which is the health
                    // text in elements built by Prefabs.Element. A null anywhere in the chain
                    // leaves only the letter.
                    var health = element?.ElementView?.GetComponentInChildren<TextMesh>()?.text;
                    // Example: a muncher whose health text is 2, on a tile with one sugar, gives
                    // "M2s". An empty tile with sugar gives ".s".
                    var cell = element == null ? "." : Letter(element.ElementPrefab) + health;
                    cell += string.Concat(tile.NotDestroyedFragmentStates.Select(f => char.ToLower(Letter(f.FragmentPrefab))));
                    text.Append($"[{x},{z} {cell,-4}]");
                }
                text.AppendLine();
            }
            text.AppendLine("Stock: " + string.Join(", ", level.Stock.Iterator.Select(b => $"{b.Content.Prefab.name} {b.GetComponent<TMPro.TextMeshProUGUI>().text}")));
            foreach (var goal in state.Goals)
            {
                // The demo goal, with afterTurns 4, prints " by the end of turn 4".
                var deadline = goal.Definition.AfterTurns == -1 ? "" : $" by the end of turn {goal.Definition.AfterTurns}";
                var progress = goal.Definition.Type == GoalType.PlaceableOnTile ? "" : " " + goal.GetShortDescription(state);
                // Completed is checked first, so a met goal never shows as missed.
                var status = goal.Completed ? "met" : goal.IsImpossible(state) ? "missed" : "open";
                text.AppendLine($"Goal: {goal.Definition.Type} {goal.Definition.Prefab.name}{deadline}:{progress} ({status})");
            }
            text.AppendLine($"Finish button: {(level.FinishButton.interactable ? "ready" : "not yet")}");
            // The ability list is printed only while the info panel's Panel is open.
            if (level.InfoPanel.GetComponentInChildren<Lorvezo.Panels.Panel>().IsOpen)
            {
                var name = level.InfoPanel.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text;
                var abilities = level.InfoPanel.PublicIter.Select(row => row.GetComponent<TMPro.TextMeshProUGUI>().text);
                text.AppendLine($"Info: {name}: {string.Join("; ", abilities)}");
            }
            return text.ToString();
        }
    }
}
