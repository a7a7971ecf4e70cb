using System.Linq;
using System.Text;
using Lorvezo.Microbiomes;

namespace Example
{
    /// <summary>What the screen shows, as text.</summary>
    public static class Display
    {
        public static string Render(Level level)
        {
            var text = new StringBuilder();
            var state = level.StateManager.ActiveState;
            text.AppendLine($"Turn {state.TurnCounter}, turns left: {level.TurnsLeft.text}");
            for (var z = level.Depth - 1; z >= 0; z--)
            {
                for (var x = 0; x < level.Width; x++)
                {
                    var tile = state.TileStates.Single(ts => ts.TileView == level.Tiles[x, z]);
                    var element = tile.NotDestroyedElementState;
                    var cell = element == null ? "." : element.Name.Split('.').Last()[0].ToString().ToUpper();
                    cell += string.Concat(tile.NotDestroyedFragmentStates.Select(f => f.FragmentPrefab.Name.Split('.').Last()[0]));
                    text.Append($"[{x},{z} {cell,-4}]");
                }
                text.AppendLine();
            }
            foreach (var stock in level.Stock.Iterator)
            {
                text.AppendLine($"Stock {stock.Content.Prefab.name}: {stock.Content.CurrentlyAvailable}");
            }
            foreach (var goal in state.Goals)
            {
                text.AppendLine($"Goal {goal.Definition.Type} {goal.Definition.Prefab.name}: {goal.GetShortDescription(state)}, completed: {goal.Completed}");
            }
            return text.ToString();
        }
    }
}
