/*
 * Serializable Inspector entry pairing one neighbour direction with one GameObject, both exposed
 * read-only to other code.
 */
using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class GameObjectByDirection
    {
        public NeighbourDirection.Direction Direction => direction;
        public GameObject GameObject => gameObject;
        
        [SerializeField]
        private NeighbourDirection.Direction direction = NeighbourDirection.Direction.XNeg;
        [SerializeField, NonNull]
        private GameObject gameObject;
    }
}
