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
            // The root carries a Marker of its own, which must not appear in any result.
            root.AddComponent<Marker>();
            var active = new GameObject("Active");
            active.transform.SetParent(root.transform, false);
            var activeMarker = active.AddComponent<Marker>();
            var inactive = new GameObject("Inactive");
            inactive.transform.SetParent(active.transform, false);
            var inactiveMarker = inactive.AddComponent<Marker>();
            // The object is deactivated after its Marker is added; as a grandchild of root it also
            // shows that the search reaches below the direct children.
            inactive.SetActive(false);

            Assert.Equal(new[] { activeMarker }, root.GetComponentsOnlyInChildren<Marker>());
            Assert.Equal(new[] { activeMarker, inactiveMarker }, root.GetComponentsOnlyInChildren<Marker>(true));
            // This object has no children, so even with inactive objects included its own Marker
            // is left out and nothing remains.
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

            // The path runs from the topmost ancestor down, joined by '/'; an object with no
            // parent gives just its own name.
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
        public void ValidationLogsAnEmptySequenceAndEachNullEntry()
        {
            var destroyed = new GameObject("Destroyed");
            // A destroyed object counts as a null entry, which the "index 2" error below depends
            // on.
            UnityEngine.Object.DestroyImmediate(destroyed);

            new List<GameObject>().ValidateNonEmpty();
            new[] { new GameObject("Kept"), null, destroyed }.ValidateNoNullEntries();
            new[] { 1 }.ValidateNonEmpty();
            new[] { 0 }.ValidateNoNullEntries();

            // Three errors: the empty list, the null at index 1 and the destroyed object at index
            // 2. The int sequences add none, being non-empty and holding values that cannot be
            // null.
            Assert.Equal(3, Errors().Count());
            Assert.Contains("index 1", Errors().ElementAt(1));
            Assert.Contains("index 2", Errors().ElementAt(2));
        }
    }
}
