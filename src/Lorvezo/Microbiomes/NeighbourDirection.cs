/*
 * Defines the eight grid neighbour directions and a fixed cyclic order over them.
 * DirectionsInOrder starts at XPos, and each diagonal sits between its two axis neighbours. The
 * even list holds the axis-aligned entries found at even positions of that cycle, and the odd list
 * holds the diagonals at odd positions. Next and Previous step one place along the cycle, wrapping
 * at either end.
 */
using System;
using System.Collections.Generic;

namespace Lorvezo.Microbiomes
{
    public static class NeighbourDirection
    {
        /// <summary>
        /// Declaration order differs from the cyclic order, so the numeric values are not positions
        /// around the circle.
        /// </summary>
        public enum Direction
        {
            XPos,
            XNeg,
            ZPos,
            ZNeg,
            XPosZPos,
            XPosZNeg,
            XNegZPos,
            XNegZNeg
        }

        /// <summary>
        /// Order: XPos, then XPosZNeg, ZNeg, and so on. Next and Previous rely on this sequence.
        /// </summary>
        private static readonly List<Direction> _DirectionsInOrder = new()
        {
            Direction.XPos,
            Direction.XPosZNeg,
            Direction.ZNeg,
            Direction.XNegZNeg,
            Direction.XNeg,
            Direction.XNegZPos,
            Direction.ZPos,
            Direction.XPosZPos
        };
        
        private static readonly List<Direction> _EvenDirectionsInOrder = new()
        {
            Direction.XPos,
            Direction.ZNeg,
            Direction.XNeg,
            Direction.ZPos
        };
        private static readonly List<Direction> _OddDirectionsInOrder = new()
        {
            Direction.XPosZNeg,
            Direction.XNegZNeg,
            Direction.XNegZPos,
            Direction.XPosZPos
        };
        
        public static IReadOnlyList<Direction> DirectionsInOrder => _DirectionsInOrder;
        public static IReadOnlyList<Direction> EvenDirectionsInOrder => _EvenDirectionsInOrder;
        public static IReadOnlyList<Direction> OddDirectionsInOrder => _OddDirectionsInOrder;

        public static Direction Next(Direction dir)
        {
            for (int i = 0; i < _DirectionsInOrder.Count; i++)
            {
                if (_DirectionsInOrder[i] == dir)
                {
                    // Wraps past the last entry, so Next(XPosZPos) gives XPos.
                    return i < _DirectionsInOrder.Count - 1 ? _DirectionsInOrder[i + 1] : _DirectionsInOrder[0];
                }
            }

            // Only reached for values outside the enum, such as a cast integer.
            throw new ArgumentOutOfRangeException();
        }
        public static Direction Previous(Direction dir)
        {
            for (int i = 0; i < _DirectionsInOrder.Count; i++)
            {
                if (_DirectionsInOrder[i] == dir)
                {
                    // Wraps before the first entry, so Previous(XPos) gives XPosZPos.
                    return i > 0 ? _DirectionsInOrder[i - 1] : _DirectionsInOrder[_DirectionsInOrder.Count - 1];
                }
            }

            throw new ArgumentOutOfRangeException();
        }
    }
}
