/*
 * Finds the TileView next to this detector. It scans the scene for a TileDetectorCollider whose
 * bounds intersect this object's box collider bounds.
 */
using System.Linq;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [RequireComponent(typeof(BoxCollider))]
    public class TileDetector : MonoBehaviour
    {
        [SerializeField] private NeighbourDirection.Direction direction;
        public NeighbourDirection.Direction Direction => direction;

        private Bounds ColliderBounds => GetComponent<BoxCollider>().bounds;

        public TileView FindNeighbour()
        {
            Bounds bounds = ColliderBounds;
            // Every call searches all loaded TileDetectorCollider objects. The first intersecting
            // one in the returned array wins, and the result is null when none intersect.
            TileDetectorCollider firstNeighbourInBounds = FindObjectsOfType<TileDetectorCollider>()
                .FirstOrDefault(t => t.TileDetectorColliderBounds.Intersects(bounds));

            return firstNeighbourInBounds?.TileView;
        }
    }
}
