/*
 * Runs whole turns on the test board and checks the effect of each ability: phase order and
 * waiting on application, eating fragments and elements, cross consumption and production,
 * fragment conversion, production into the stock, seeking movement, duplication after eating, and
 * starving. Most tests call EndTurn and then inspect the state and views. The first test drives
 * StateManager.ExecuteTurn directly to see when phases are entered and exited. Eats builds a
 * consumption ability for the given fragment prefabs at a chosen index and range.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Microbiomes;
using TMPro;
using UnityEngine;
using Xunit;
using static Example.Prefabs;

namespace Lorvezo.Tests.Microbiomes
{
    public class TurnTests : GameTest
    {
        private System.Action<GameObject> Eats(int index, int range, params FragmentView[] food) =>
            Ability<ConsumptionView>(index, Set("range", range), Set("placeableType", PlaceableTypes.Fragments), Set("fragmentPrefabsToEat", food.ToList()));

        [Fact]
        public void ATurnRunsEachPhaseInOrderAndWaitsForItToApply()
        {
            var eater = Organism("Muncher", Eats(0, 1, Sugar), Ability<StarvingView>(1, Set("starvesAfterNTurns", 3)));
            Level.PlaceAtDesignTime(0, 0, eater).PlaceAtDesignTime(1, 0, Sugar)
                .AddGoal(GoalType.TargetNumberOfPlaceables, Sugar, 1, Set("targetNumber", 0)).Load();
            var phases = new List<string>();
            foreach (var phase in new[] { Level.Production, Level.Movement, Level.Consumption, Level.CellDivision, Level.Death })
            {
                // Logs each phase's name on entry and whether the state was applied on exit.
                phase.OnEnterState += () => phases.Add(phase.name);
                phase.OnExitState += () => phases.Add(State.Applied ? "applied" : "not applied");
            }

            // The log ends up holding one complete turn plus the next Production entry, and the
            // counter reads 2, so the second call made before RunUntilWaiting added no extra turn.
            Level.StateManager.ExecuteTurn();
            Level.StateManager.ExecuteTurn();
            Host.RunUntilWaiting();
            Level.StateManager.ExecuteTurn();

            Assert.Equal(new[] { "Production", "applied", "Movement", "applied", "Consumption", "applied", "CellDivision", "applied", "Death", "applied", "Production" }, phases);
            Assert.Equal(2, State.TurnCounter);
            // The muncher ate the only sugar, so the goal of zero sugar is met, and eating reset
            // its hunger display to "3".
            Assert.True(State.Goals.Single().Completed);
            Assert.Equal("3", TileAt(0, 0).AnyElementState.ElementView.GetComponentInChildren<TextMesh>().text);
        }

        [Fact]
        public void ConsumptionEatsTheNearestMealOnlyOnce()
        {
            // Range 2 reaches both sugars. Only the nearer diagonal one at (1,1) is eaten, while
            // the one two steps along X stays, so there is one meal per turn.
            Level.PlaceAtDesignTime(0, 0, Organism("Muncher", Eats(0, 2, Sugar))).PlaceAtDesignTime(2, 0, Sugar).PlaceAtDesignTime(1, 1, Sugar).Load();

            EndTurn();

            Assert.Equal(0, FragmentsAt(1, 1, Sugar));
            Assert.Equal(1, FragmentsAt(2, 0, Sugar));
        }

        [Fact]
        public void ConsumptionOfElementsKillsTheMeal()
        {
            var prey = Organism("Prey");
            var hunter = Organism("Hunter", Ability<ConsumptionView>(0, Set("range", 1), Set("placeableType", PlaceableTypes.Elements), Set("elementPrefabsToEat", ListOf(prey))));
            Level.PlaceAtDesignTime(0, 0, hunter).PlaceAtDesignTime(1, 0, prey).Load();

            EndTurn();

            Assert.Null(ElementAt(1, 0));
            Assert.Single(Object.FindObjectsOfType<ElementView>());
        }

        [Fact]
        public void CrossConsumptionAlternatesBetweenAxesAndDiagonals()
        {
            // Sugar lies on the sucker's own tile, on three axis tiles and on two diagonal tiles.
            var sucker = Organism("Sucker", Ability<CrossConsumptionView>(0, Set("fragmentPrefabToEat", Sugar)));
            Level.PlaceAtDesignTime(1, 1, sucker);
            foreach (var (x, z) in new[] { (1, 1), (2, 1), (0, 1), (1, 2), (2, 2), (0, 0) }) Level.PlaceAtDesignTime(x, z, Sugar);
            Level.Load();

            // The first turn eats the own tile and the three axis sugars, leaving 2 diagonals; the
            // second turn eats those.
            EndTurn();
            Assert.Equal(2, State.NotDestroyedFragmentStates.Count());
            EndTurn();
            Assert.Empty(State.NotDestroyedFragmentStates);
        }

        [Fact]
        public void CrossProductionFillsTheAxesThenTheDiagonals()
        {
            var planter = Organism("Planter", Ability<CrossProductionView>(0, Set("fragmentToProduce", Sugar), Set("tilePrefabsToProduceOn", ListOf<TileView>()), Set("ghostMaterial", new Material("Ghost"))));
            Level.PlaceAtDesignTime(1, 1, planter).Load();

            EndTurn();
            // The first turn puts one sugar on each of the four axis tiles, and the second turn
            // fills the four diagonals for 8 in total.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { (2, 1), (0, 1), (1, 2), (1, 0) }.Select(t => FragmentsAt(t.Item1, t.Item2, Sugar)));
            Assert.Equal(4, Object.FindObjectsOfType<FragmentView>().Length);
            EndTurn();
            Assert.Equal(8, State.NotDestroyedFragmentStates.Count());
        }

        [Fact]
        public void FragmentConversionDropsWhatItAteTheTurnAfter()
        {
            var converter = Organism("Converter", Eats(0, 1, Sugar),
                Ability<FragmentConversionView>(1, Set("fragmentPrefabToDrop", Salt), Set("fragmentPrefabsToConvert", ListOf(Sugar)), Set("ghostMaterial", new Material("Ghost"))));
            Level.PlaceAtDesignTime(0, 0, converter).PlaceAtDesignTime(1, 0, Sugar).Load();

            // The converter eats the sugar in the first turn and drops salt on its own tile in the
            // second.
            EndTurn();
            Assert.Empty(State.NotDestroyedFragmentStates);
            EndTurn();
            Assert.Equal(1, FragmentsAt(0, 0, Salt));
        }

        [Fact]
        public void PlaceableFragmentProductionFillsTheStockThroughTheParticles()
        {
            var plant = Organism("Plant", Ability<PlaceableFragmentProductionView>(0, Set("fragmentToProduce", Sugar), Set("tilePrefabsToProduceOn", ListOf<TileView>())));
            Level.PlaceAtDesignTime(0, 0, plant).AddStock(Sugar, 1).Load();
            var label = Level.Stock.Iterator.Single().GetComponent<TextMeshProUGUI>();

            Level.StateManager.ExecuteTurn();
            // Once Production is active the state already holds 2, but the label still reads "1"
            // while the particles play; it shows "2" after running until waiting.
            EngineLoop.FramesUntil(() => Level.Production.IsActive);
            Assert.Equal(2, State.AvailableElements.Single().CurrentlyAvailable);
            Assert.Equal("1", label.text);
            Assert.True(Object.FindObjectOfType<UIProductionParticles>().GetComponent<ParticleSystem>().isPlaying);

            Host.RunUntilWaiting();
            Assert.Equal("2", label.text);
        }

        [Fact]
        public void SeekingMovementStepsTowardItsTarget()
        {
            var seeker = Organism("Seeker", Ability<PlaceableSeekingMovementView>(0, Set("range", 0), Set("placeableTypeToSeek", PlaceableTypes.Fragments), Set("fragmentPrefabToSeek", Sugar)));
            Level.PlaceAtDesignTime(0, 0, seeker).PlaceAtDesignTime(2, 2, Sugar).Load();
            var view = TileAt(0, 0).AnyElementState.ElementView;

            // With sugar at (2,2), the seeker moves one diagonal step per turn, carries its view
            // to the new tile, and stays once it arrives.
            EndTurn();
            Assert.Equal("Seeker", ElementAt(1, 1));
            Assert.Same(Level.Tiles[1, 1].transform, view.transform.parent);
            EndTurn();
            Assert.Equal("Seeker", ElementAt(2, 2));
            EndTurn();
            Assert.Equal("Seeker", ElementAt(2, 2));
        }

        [Fact]
        public void RestrictedDuplicationDividesOnlyAfterEating()
        {
            var splitter = Organism("Splitter", Eats(0, 0, Sugar), Ability<RestrictedDuplicationView>(1, Set("fragmentPrefabsToDuplicateAfter", ListOf(Sugar)), Set("ghostMaterial", new Material("Ghost"))));
            Level.PlaceAtDesignTime(0, 0, splitter).PlaceAtDesignTime(0, 0, Sugar).Load();

            // The splitter eats the sugar on its own tile (range 0) and then duplicates onto
            // (1,0). In the next turn there is no sugar, so the count stays at 2.
            EndTurn();
            Assert.Equal("Splitter", ElementAt(1, 0));
            Assert.Equal(2, Object.FindObjectsOfType<ElementView>().Length);
            EndTurn();
            Assert.Equal(2, State.ElementStates.Count());
        }

        [Fact]
        public void StarvingCostsALifeATurnUntilDeathAndAMealRefills()
        {
            // The starver on (0,0) has no food, while the one on (1,1) eats the sugar there.
            var starver = Organism("Starver", Eats(0, 0, Sugar), Ability<StarvingView>(1, Set("starvesAfterNTurns", 2)));
            Level.PlaceAtDesignTime(0, 0, starver).PlaceAtDesignTime(1, 1, starver).PlaceAtDesignTime(1, 1, Sugar).Load();
            string Health(int x, int z) => TileAt(x, z).AnyElementState.ElementView.GetComponentInChildren<TextMesh>(true).text;

            // Health counts down from 2: after one turn the hungry starver shows "1" and the fed
            // one "2"; after the second turn the hungry one dies and the other shows "1".
            EndTurn();
            Assert.Equal(("1", "2"), (Health(0, 0), Health(1, 1)));
            EndTurn();
            Assert.Null(ElementAt(0, 0));
            Assert.Equal("1", Health(1, 1));
            Assert.Single(Object.FindObjectsOfType<ElementView>());
        }
    }
}
