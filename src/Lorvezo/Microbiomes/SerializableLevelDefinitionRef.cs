/*
 * Serializable reference to a LevelDefinition that also stores a CompletedIn integer next to it.
 */
using System;
using Lorvezo.AssetManagement;
using Lorvezo.Persistence;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class SerializableLevelDefinitionRef : SerializableScriptableObjectReference<LevelDefinition>
    {
        /// <summary>
        /// The constructor always overwrites this initializer, so -1 remains only on instances not
        /// built through it.
        /// </summary>
        [SerializeField] private int completedIn = -1;

        public int CompletedIn
        {
            get => completedIn;
            set => completedIn = value;
        }
        
        public SerializableLevelDefinitionRef(LevelDefinition value, int completedIn) : base(value) => this.completedIn = completedIn;
    }
}
