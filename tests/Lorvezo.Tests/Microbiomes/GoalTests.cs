/*
 * Checks level goals on small boards. `Listen` records each `LevelSucceeded` and `LevelFailed`
 * event in `finished`. One test scores every goal type on a fixed board, and the others end turns
 * and check the level fails or succeeds and what the finish button does. Clicking finish raises
 * the outcome again, so `finished` holds it twice.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using Lorvezo.Microbiomes;
using UnityEngine;
using Xunit;
using static Example.Prefabs;

namespace Lorvezo.Tests.Microbiomes
{
    public class GoalTests : GameTest
    {
        private readonly List<string> finished = new List<string>();

        private void Listen()
        {
            Level.LevelSucceeded.AddListener(() => finished.Add("succeeded"));
            Level.LevelFailed.AddListener(() => finished.Add("failed"));
        }

        [Fact]
        public void EachGoalTypeCompletesOnlyOnItsCondition()
        {
            var red = Organism("Red");
            var blue = Organism("Blue");
            var otherTile = EngineLoop.CreatePrefab("OtherTile").AddComponent<TileView>();
            // Two reds are placed at (0,0) and (1,0), a blue at (2,2) and a sugar fragment at
            // (1,1). The nine goals test each type, once expected to pass and once to fail.
            Level.PlaceAtDesignTime(0, 0, red).PlaceAtDesignTime(1, 0, red).PlaceAtDesignTime(2, 2, blue).PlaceAtDesignTime(1, 1, Sugar)
                .AddGoal(GoalType.TargetNumberOfPlaceables, red, -1, Set("targetNumber", 2))
                .AddGoal(GoalType.TargetNumberOfPlaceables, red, -1, Set("targetNumber", 3))
                .AddGoal(GoalType.TargetNumberOfPlaceables, Salt, -1, Set("targetNumber", 0))
                .AddGoal(GoalType.OnlyOneKindOfPlaceable, red, -1, Set("prefabsToIgnore", ListOf<PlaceableObject>(blue)))
                .AddGoal(GoalType.OnlyOneKindOfPlaceable, red, -1)
                .AddGoal(GoalType.MoreOfOneThanAnother, red, -1, Set("otherPrefab", blue))
                .AddGoal(GoalType.MoreOfOneThanAnother, blue, -1, Set("otherPrefab", red))
                .AddGoal(GoalType.PlaceableOnTile, Sugar, -1, Set("targetTile", Level.Prefabs.Tile))
                .AddGoal(GoalType.PlaceableOnTile, blue, -1, Set("targetTile", otherTile))
                .Load();

            // Each goal is scored with `SetCompleted` before `Completed` is read.
            State.Goals.ForEach(g => g.SetCompleted(State));

            // Two reds meet a target of 2 but not 3, and zero salt meets 0. Only red passes with
            // blue ignored but fails without. Red beats blue 2 to 1, but blue doesn't beat red.
            // Sugar is on the default tile, but blue isn't on the other tile. The short texts are
            // checked for the first seven goals.
            Assert.Equal(new[] { true, false, true, true, false, true, false, true, false }, State.Goals.Select(g => g.Completed));
            Assert.Equal(new[] { "2/2", "2/3", "0/0", "0!", "1!", "2 vs 1", "1 vs 2" }, State.Goals.Take(7).Select(g => g.GetShortDescription(State)));
            Assert.False(State.AllGoalsCompleted);
            Assert.False(State.AnyGoalImpossible);
        }

        [Fact]
        public void AMissedDeadlineFailsTheLevel()
        {
            Listen();
            // No organism here makes sugar, so one sugar by turn 1 cannot be reached. The finish
            // button starts disabled.
            Level.PlaceAtDesignTime(0, 0, Organism("Red")).AddGoal(GoalType.TargetNumberOfPlaceables, Sugar, 1, Set("targetNumber", 1)).Load();
            Assert.False(Level.FinishButton.interactable);

            // After one turn the goal is impossible and not completed, the level fails once, and
            // finish becomes clickable.
            EndTurn();
            Assert.True(State.AnyGoalImpossible);
            Assert.False(State.Goals.Single().Completed);
            Assert.Equal(new[] { "failed" }, finished);
            Assert.True(Level.FinishButton.interactable);

            // Clicking finish and playing another turn leaves a second "failed" in the list.
            Host.Click("finish");
            EndTurn();
            Assert.Equal(new[] { "failed", "failed" }, finished);
        }

        [Fact]
        public void AGoalMetInTimeStaysCompletedAndWinsTheLevel()
        {
            Listen();
            // The planter makes sugar through its production ability, given an empty tile list and
            // a ghost material.
            var planter = Organism("Planter", Ability<CrossProductionView>(0, Set("fragmentToProduce", Sugar), Set("tilePrefabsToProduceOn", ListOf<TileView>()), Set("ghostMaterial", new Material("Ghost"))));
            Level.PlaceAtDesignTime(1, 1, planter).AddGoal(GoalType.TargetNumberOfPlaceables, Sugar, 1, Set("targetNumber", 4)).Load();

            // After two turns the goal of four sugar is met, the level succeeds once, and nothing
            // is impossible.
            EndTurn();
            EndTurn();

            Assert.True(State.AllGoalsCompleted);
            Assert.False(State.AnyGoalImpossible);
            Assert.Equal(new[] { "succeeded" }, finished);
            // The finish button shows the "finish open" sprite, and clicking it raises "succeeded"
            // a second time.
            Assert.Equal("finish open", Level.FinishButton.GetComponent<UnityEngine.UI.Image>().sprite.name);
            Host.Click("finish");
            Assert.Equal(new[] { "succeeded", "succeeded" }, finished);
        }
    }
}
