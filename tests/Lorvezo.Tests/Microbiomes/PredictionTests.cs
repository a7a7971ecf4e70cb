/*
 * Checks the prediction indicators that each entry of Level.Prefabs.ShowIndicators toggles. The
 * constructor loads, on (0,0), a muncher that eats sugar in range 1, seeks sugar, duplicates and
 * produces salt. It also places a starver with one turn to live on (0,2). DropSugar places the
 * single stock sugar on (2,0) and applies it. Shown counts sprite indicators under the muncher's
 * Predictions child by name prefix.
 */
using System.Linq;
using Lorvezo.Microbiomes;
using UnityEngine;
using Xunit;
using static Example.Prefabs;

namespace Lorvezo.Tests.Microbiomes
{
    public class PredictionTests : GameTest
    {
        private readonly ElementView view;

        public PredictionTests()
        {
            var organism = Organism("Muncher",
                Ability<ConsumptionView>(0, Set("range", 1), Set("placeableType", PlaceableTypes.Fragments), Set("fragmentPrefabsToEat", ListOf(Sugar))),
                Ability<PlaceableSeekingMovementView>(1, Set("range", 0), Set("placeableTypeToSeek", PlaceableTypes.Fragments), Set("fragmentPrefabToSeek", Sugar)),
                Ability<RestrictedDuplicationView>(2, Set("ghostMaterial", new Material("Ghost"))),
                Ability<PlaceableFragmentProductionView>(3, Set("fragmentToProduce", Salt), Set("tilePrefabsToProduceOn", ListOf<TileView>())));
            var starver = Organism("Starver", Ability<StarvingView>(0, Set("starvesAfterNTurns", 1)));
            Level.PlaceAtDesignTime(0, 0, organism).PlaceAtDesignTime(0, 2, starver).AddStock(Sugar, 1).AddStock(Salt, 0).Load();
            view = TileAt(0, 0).AnyElementState.ElementView;
        }

        private void DropSugar()
        {
            Host.Drag("Sugar", 2, 0);
            Host.RunUntilWaiting();
        }

        /// <summary>
        /// Finds a child of the element view on tile (0, z) by a two-part path such as
        /// "Health/willDieIndicator"; the path must contain a slash.
        /// </summary>
        private GameObject Part(string path, int z = 0) =>
            TileAt(0, z).AnyElementState.ElementView.transform.Find(path.Split('/')[0]).Find(path.Split('/')[1]).gameObject;

        private int Shown(string template) => view.transform.Find("Predictions").GetComponentsInChildren<SpriteRenderer>().Count(r => r.name.StartsWith(template));

        [Fact]
        public void EachPhaseToggleShowsItsIndicatorsAndClearsThemAgain()
        {
            DropSugar();
            var show = Level.Prefabs.ShowIndicators;

            // Judging by what each toggle changes, index 0 shows production, 1 movement, 2
            // consumption, 3 division and 4 death.
            show[0].Value = true;
            Assert.Equal(1, Shown("produceIndicatorTemplate"));
            show[0].Value = false;
            Assert.Equal(0, Shown("produceIndicatorTemplate"));

            show[1].Value = true;
            Assert.Equal(1, Shown("moveIndicatorTemplate"));
            show[1].Value = false;

            show[2].Value = true;
            Assert.True(Part("Predictions/consumeIndicatorTemplate").activeSelf);
            show[2].Value = false;
            Assert.False(Part("Predictions/consumeIndicatorTemplate").activeSelf);

            show[3].Value = true;
            // The division preview adds one disabled ElementView. Once it is turned off and a
            // frame passes, only the 2 placed views remain.
            Assert.Single(Object.FindObjectsOfType<ElementView>(), e => !e.enabled);
            show[3].Value = false;
            EngineLoop.Frame();
            Assert.Equal(2, Object.FindObjectsOfType<ElementView>().Length);

            show[4].Value = true;
            // The starver on (0,2) has one turn to live, so its will-die indicator shows.
            Assert.True(Part("Health/willDieIndicator", 2).activeSelf);
            show[4].Value = false;
            Assert.False(Part("Health/willDieIndicator", 2).activeSelf);
        }

        [Fact]
        public void TurningOnAnotherPhaseReplacesTheShownIndicators()
        {
            DropSugar();
            var show = Level.Prefabs.ShowIndicators;

            // Turning on consumption after movement leaves no movement indicators, only the
            // consumption one.
            show[1].Value = true;
            show[2].Value = true;

            Assert.Equal(0, Shown("moveIndicatorTemplate"));
            Assert.True(Part("Predictions/consumeIndicatorTemplate").activeSelf);
        }

        [Fact]
        public void APlacementRefreshesThePrediction()
        {
            var showMovement = Level.Prefabs.ShowIndicators[1];
            showMovement.Value = true;
            // With no sugar on the board there is nothing to move toward; after the drop, toggling
            // again shows one move indicator.
            Assert.Equal(0, Shown("moveIndicatorTemplate"));
            showMovement.Value = false;

            DropSugar();
            showMovement.Value = true;

            Assert.Equal(1, Shown("moveIndicatorTemplate"));
        }
    }
}
