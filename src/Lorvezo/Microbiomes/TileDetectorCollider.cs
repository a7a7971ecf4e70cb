/*
 * Pairs a box collider with the TileView it represents. TileDetector tests the bounds and returns
 * the tile.
 */
using UnityEngine;
using Lorvezo.Internal.NonNull;

namespace Lorvezo.Microbiomes
{
    public class TileDetectorCollider : MonoBehaviour
    {
        [SerializeField] [NonNull] private BoxCollider tileDetectorCollider;
        [SerializeField] [NonNull] private TileView tileView;

        public Bounds TileDetectorColliderBounds => tileDetectorCollider.bounds;
        public TileView TileView => tileView;
    }
}
