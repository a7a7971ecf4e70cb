using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Extensions;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.Extensions
{
    public class GameObjectExtensionsTests : EngineTest
    {
        private class Marker : MonoBehaviour
        {
        }

        [Fact]
        public void ComponentsOnlyInChildrenLeaveOutTheObjectAndInactiveChildrenUnlessAsked()
        {
            var root = new GameObject("Root");
            root.AddComponent<Marker>();
            var active = new GameObject("Active");
            active.transform.SetParent(root.transform, false);
            var activeMarker = active.AddComponent<Marker>();
            var inactive = new GameObject("Inactive");
            inactive.transform.SetParent(active.transform, false);
            var inactiveMarker = inactive.AddComponent<Marker>();
            inactive.SetActive(false);

            Assert.Equal(new[] { activeMarker }, root.GetComponentsOnlyInChildren<Marker>());
            Assert.Equal(new[] { activeMarker, inactiveMarker }, root.GetComponentsOnlyInChildren<Marker>(true));
            Assert.Empty(inactive.GetComponentsOnlyInChildren<Marker>(true));
            Assert.Throws<ArgumentNullException>(() => ((GameObject)null).GetComponentsOnlyInChildren<Marker>());
        }

        [Fact]
        public void GetPathNamesTheTransformFromItsRoot()
        {
            var board = new GameObject("Board");
            var tile = new GameObject("Tile");
            tile.transform.SetParent(board.transform);
            var element = new GameObject("Element");
            element.transform.SetParent(tile.transform);

            Assert.Equal("Board/Tile/Element", element.transform.GetPath());
            Assert.Equal("Board", board.transform.GetPath());
        }

        [Fact]
        public void ToVector3KeepsXAndYAndTakesZ()
        {
            var v = new Vector2(1.5f, -2f).ToVector3(3f);

            Assert.Equal((1.5f, -2f, 3f), (v.x, v.y, v.z));
        }
    }

    public class EnumerableExtensionsTests : EngineTest
    {
        [Fact]
        public void ForEachRunsEagerlyInOrderOnAnySequence()
        {
            var seen = new List<int>();
            new[] { 3, 1, 2 }.Where(i => i > 0).ForEach(seen.Add);

            Assert.Equal(new[] { 3, 1, 2 }, seen);
        }

        [Fact]
        public void NoneWithAndWithoutPredicate()
        {
            Assert.True(Enumerable.Empty<int>().None());
            Assert.False(new[] { 1 }.None());
            Assert.True(new[] { 1, 3 }.None(i => i % 2 == 0));
            Assert.False(new[] { 1, 2 }.None(i => i % 2 == 0));
        }

        [Fact]
        public void ToStringElementWiseRendersEveryElement()
        {
            Assert.Equal("[a, null, c]", new[] { "a", null, "c" }.ToStringElementWise());
            Assert.Equal("[]", new int[0].ToStringElementWise());
        }

        [Fact]
        public void SetEqualsIgnoresOrderAndRepetition()
        {
            Assert.True(new[] { 1, 2, 2 }.SetEquals(new[] { 2, 1 }));
            Assert.False(new[] { 1, 2 }.SetEquals(new[] { 1, 3 }));
        }

        [Fact]
        public void ValidationLogsAnEmptySequenceAndEachNullEntry()
        {
            var destroyed = new GameObject("Destroyed");
            UnityEngine.Object.DestroyImmediate(destroyed);

            new List<GameObject>().ValidateNonEmpty();
            new[] { new GameObject("Kept"), null, destroyed }.ValidateNoNullEntries();
            new[] { 1 }.ValidateNonEmpty();
            new[] { 0 }.ValidateNoNullEntries();

            Assert.Equal(3, Errors().Count());
            Assert.Contains("index 1", Errors().ElementAt(1));
            Assert.Contains("index 2", Errors().ElementAt(2));
        }

        [Fact]
        public void EqualAndUniqueValues()
        {
            Assert.True(new[] { 4, 4, 4 }.HasOnlyEqualValues());
            Assert.True(new int[0].HasOnlyEqualValues());
            Assert.False(new[] { 4, 5 }.HasOnlyEqualValues());
            Assert.True(new[] { "a", "b" }.HasOnlyUniqueValues());
            Assert.False(new[] { "a", "b", "a" }.HasOnlyUniqueValues());
        }
    }
}
