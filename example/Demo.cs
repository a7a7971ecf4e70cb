/*
 * Builds the demo level with Level's chained configuration calls: a sugar fragment prefab, a
 * muncher element prefab with four abilities and matching description entries, then the
 * design-time layout, the stock and one goal. The level it returns is not loaded yet.
 */
using System.Linq;
using Lorvezo.Microbiomes;
using UnityEngine;
using static Example.Prefabs;

namespace Example
{
    /// <summary>
    /// The example's level: a 4 by 3 board with sugar, two munchers to place, and the goal of
    /// having three munchers by the end of turn 4.
    /// </summary>
    public static class Demo
    {
        /// <summary>
        /// A one-argument, non-generic overload. The generic Ability&lt;T&gt; calls below resolve
        /// to Prefabs.Ability through the static import.
        /// </summary>
        private static ElementViewAbilityEntry Ability(string descriptionId) =>
            Serialized.Set(new ElementViewAbilityEntry(), "descriptionId", descriptionId);

        public static Level Create()
        {
            var level = new Level(4, 3);
            var sugar = level.Prefabs.Fragment("Sugar", "fragment.sugar");
            var muncher = level.Prefabs.Element("Muncher", "element.muncher", 0,
                Ability<ConsumptionView>(0, ("range", 1), ("placeableType", PlaceableTypes.Fragments), ("fragmentPrefabsToEat", new System.Collections.Generic.List<FragmentView> { sugar })),
                Ability<PlaceableSeekingMovementView>(1, ("range", 1), ("placeableTypeToSeek", PlaceableTypes.Fragments), ("fragmentPrefabToSeek", sugar)),
                Ability<RestrictedDuplicationView>(2, ("fragmentPrefabsToDuplicateAfter", new System.Collections.Generic.List<FragmentView> { sugar })),
                Ability<StarvingView>(3, ("starvesAfterNTurns", 2)));
            // The descriptions follow the ability indices 0 to 3: eat for consumption, seek for
            // movement, divide for duplication and starve for starving.
            Serialized.Set(muncher, "descriptions", new[] { "ability.eat", "ability.seek", "ability.divide", "ability.starve" }.Select(Ability).ToList());
            // Sugar sits at (3,2) and (3,0), three columns from the muncher at (0,1). The goal
            // asks for a target number of 3 munchers, with afterTurns 4.
            return level
                .PlaceAtDesignTime(3, 2, sugar)
                .PlaceAtDesignTime(3, 0, sugar)
                .PlaceAtDesignTime(0, 1, muncher)
                .AddStock(muncher, 2)
                .AddStock(sugar, 3)
                .AddGoal(GoalType.TargetNumberOfPlaceables, muncher, 4, ("targetNumber", 3));
        }
    }
}
