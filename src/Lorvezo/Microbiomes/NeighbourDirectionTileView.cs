/*
 * Serializable pairing of a neighbour direction with a tile view. Two entries compare equal when
 * both direction and tile view match, and the hash is built from the same two fields.
 */
using System;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class NeighbourDirectionTileView : IEquatable<NeighbourDirectionTileView>
    {
        [SerializeField]
        public NeighbourDirection.Direction neighbourDirection;
        [SerializeField]
        public TileView tileView;

        public bool Equals(NeighbourDirectionTileView other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return neighbourDirection == other.neighbourDirection && Equals(tileView, other.tileView);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps equality symmetric between this class and any subclass.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((NeighbourDirectionTileView) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads the direction before the XOR. A tile view that tests
                // false contributes 0.
                return ((int) neighbourDirection * 397) ^ (tileView? tileView.GetHashCode() : 0);
            }
        }
    }
}
