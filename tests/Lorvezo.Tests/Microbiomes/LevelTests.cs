/*
 * Checks the level state built from design-time placements on the 3×3 test board. It covers the
 * initial tile and element states, neighbour lookup, replacement of a destroyed element, copying
 * the state to run a phase aside, ordering among elements, fragment limits, and the oxygen ground
 * and walls. Eater builds a muncher whose consumption ability eats sugar fragments within range 1
 * and takes its index among elements as an argument, so acting order can be tested.
 */
using System.Linq;
using Lorvezo.Microbiomes;
using UnityEngine;
using Xunit;
using static Example.Prefabs;

namespace Lorvezo.Tests.Microbiomes
{
    public class LevelTests : GameTest
    {
        private ElementView Eater(string name, int indexAmongElements) => Level.Prefabs.Element(name, "element.muncher", indexAmongElements,
            Ability<ConsumptionView>(0, Set("range", 1), Set("placeableType", PlaceableTypes.Fragments), Set("fragmentPrefabsToEat", ListOf(Sugar))));

        [Fact]
        public void TheInitialStateHoldsTheDesignTimePiecesWithTheirViews()
        {
            var muncher = Eater("Muncher", 0);
            Level.PlaceAtDesignTime(0, 1, muncher).PlaceAtDesignTime(2, 2, Sugar).PlaceAtDesignTime(2, 2, Salt).Load();

            // A 3×3 board gives 9 tile states.
            Assert.Equal(9, State.TileStates.Count);
            Assert.Equal("Muncher", ElementAt(0, 1));
            Assert.Equal(new[] { Sugar, Salt }, TileAt(2, 2).AllFragmentStates.Select(f => f.FragmentPrefab));
            var view = TileAt(0, 1).NotDestroyedElementState.ElementView;
            Assert.Same(Level.Tiles[0, 1].transform, view.transform.parent);
            Assert.True(view.gameObject.activeInHierarchy);
            // Counting inactive children finds two ElementViews under the tile, but only one is
            // active: the view of the placed muncher.
            Assert.Equal(2, Level.Tiles[0, 1].GetComponentsInChildren<ElementView>(true).Length);
            Assert.Single(Level.Tiles[0, 1].GetComponentsInChildren<ElementView>());
            // The turn counter starts at 1 before any turn runs.
            Assert.Equal(1, State.TurnCounter);
        }

        [Fact]
        public void TilesKnowTheirNeighboursInEveryDirection()
        {
            Level.Load();

            // The centre tile has 8 neighbours and a corner has 3, so diagonals count as
            // neighbours.
            Assert.Equal(8, TileAt(1, 1).Neighbours.Count());
            Assert.Equal(3, TileAt(0, 0).Neighbours.Count());
            Assert.Same(TileAt(2, 1), TileAt(1, 1).GetNeighbour(NeighbourDirection.Direction.XPos));
            // Seen from (1,1), tile (0,0) lies toward negative X and negative Z.
            Assert.Equal(NeighbourDirection.Direction.XNegZNeg, TileAt(1, 1).GetNeighbourDir(TileAt(0, 0)));
            // Tiles two steps apart are not neighbours, so no direction is returned.
            Assert.Null(TileAt(0, 0).GetNeighbourDir(TileAt(2, 2)));
            // The result includes the tile itself: the corner plus its 3 neighbours gives 4, and
            // range 2 from a corner covers the whole board of 9.
            Assert.Equal(4, TileAt(0, 0).GetNeighbours(1).Count);
            Assert.Equal(9, TileAt(0, 0).GetNeighbours(2).Count);
            // On an empty board, (1,0) is the empty neighbour found from (0,0).
            Assert.Same(TileAt(1, 0), TileAt(0, 0).FindNextEmptyNeighbour());
        }

        [Fact]
        public void ADestroyedElementLeftOnItsTileLeavesTheTileToTheOneSpawnedThere()
        {
            var prey = Organism("Prey");
            Level.PlaceAtDesignTime(1, 0, prey).Load();
            var eaten = TileAt(1, 0).AnyElementState;

            // Destroy marks the element and a newborn spawns on the same tile before
            // ApplyDestruction runs. Applying the old destruction then leaves the newborn as the
            // tile's element.
            eaten.Destroy(DestructionType.Consumption);
            var newborn = prey.SpawnInitialState(TileAt(1, 0), SpawnType.Reproduction);
            eaten.ApplyDestruction();

            Assert.Same(newborn, TileAt(1, 0).AnyElementState);
        }

        [Fact]
        public void ACopyRunsThePhasesWithoutTouchingTheActiveState()
        {
            Level.PlaceAtDesignTime(0, 0, Eater("Muncher", 0)).PlaceAtDesignTime(1, 0, Sugar).Load();

            // The copy is built from the active state. Consumption on it empties the copy's tile
            // while the real tile keeps its sugar, and both refer to the same ElementView object.
            var copy = new LevelView.LevelState(State);
            copy.ExecuteConsumptionPhaseLogic();

            Assert.Empty(copy.TileStates.Single(t => t.TileView == Level.Tiles[1, 0]).NotDestroyedFragmentStates);
            Assert.Equal(1, FragmentsAt(1, 0, Sugar));
            Assert.Same(TileAt(0, 0).AnyElementState.ElementView, copy.ElementStates.Single().ElementView);
        }

        [Fact]
        public void TheLowerIndexAmongElementsActsFirst()
        {
            // Late has index 1 and Early index 0. The one sugar at (1,0) is in range 1 of both, so
            // only the eater that acts first can eat it.
            Level.PlaceAtDesignTime(0, 0, Eater("Late", 1)).PlaceAtDesignTime(2, 0, Eater("Early", 0)).PlaceAtDesignTime(1, 0, Sugar).Load();

            // The turn is initialised before consumption runs, in the same order a turn uses.
            State.ExecuteInitializeTurnLogic();
            State.ExecuteConsumptionPhaseLogic();

            Assert.True(TileAt(2, 0).AnyElementState.HasEaten);
            Assert.False(TileAt(0, 0).AnyElementState.HasEaten);
        }

        [Fact]
        public void FragmentLimitsPerPrefabAndInTotal()
        {
            Level.PlaceAtDesignTime(0, 0, Sugar).Load();
            var tile = Level.Tiles[0, 0];
            // Tile (0,0) gets a limit of one sugar and a total limit of two fragments.
            var limit = new LimitByFragment();
            Serialized.Set(limit, "fragment", Sugar);
            Serialized.Set(limit, "maxAmount", 1);
            Serialized.Set(tile, "fragmentsAndLimits", ListOf(limit));
            Serialized.Set(tile, "totalLimitForFragments", 2);

            // The sugar already placed meets its limit of 1. Salt is allowed until one salt brings
            // the total to 2. Tile (1,0) has no limits set and still accepts sugar.
            Assert.False(TileAt(0, 0).CanPlaceFragment(Sugar));
            Assert.True(TileAt(0, 0).CanPlaceFragment(Salt));
            Salt.SpawnInitialState(TileAt(0, 0), SpawnType.Placement);
            Assert.False(TileAt(0, 0).CanPlaceFragment(Salt));
            Assert.True(TileAt(1, 0).CanPlaceFragment(Sugar));
        }

        [Fact]
        public void TilesWithoutOxygenShowItsAbsenceAndWallsTowardOxygenFromTheStart()
        {
            Level.PlaceAtDesignTime(1, 0, Level.Prefabs.Oxygen).Load();

            // Tiles without oxygen use a ground material named OxygenAbsent.
            Renderer Ground(int x, int z) => Level.Tiles[x, z].transform.Find("Ground").GetComponent<Renderer>();
            Assert.Equal("OxygenAbsent", Ground(0, 0).material.name);
            Assert.Equal("Ground", Ground(1, 0).material.name);
            GameObject Wall(int x, string direction) => Level.Tiles[x, 0].transform.Find("Wall " + direction).gameObject;
            // Tile (0,0) shows a wall facing +X toward the oxygen at (1,0) but none toward +Z, and
            // the oxygen tile shows no wall back toward −X.
            Assert.True(Wall(0, "XPos").activeSelf);
            Assert.False(Wall(0, "ZPos").activeSelf);
            Assert.False(Wall(1, "XNeg").activeSelf);
        }
    }
}
