/*
 * Base for objects that can be placed on a tile. It carries a display name, an icon and ability
 * descriptions, and subclasses create the initial state for each spawn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using TMPro;

namespace Lorvezo.Microbiomes
{
    public abstract class PlaceableObject : ViewIdentifiedByPrefab<PlaceableObject>
    {
        [SerializeField, NonNull]
        private string name = String.Empty;

        [SerializeField, NonNull]
        private Sprite icon = null!;

        [SerializeField]
        private List<ElementViewAbilityEntry> descriptions = new List<ElementViewAbilityEntry>();

        public string Name { get => name; }
        public Sprite Icon { get => icon; }
        /// <summary>
        /// Exposes the same list instance, typed as read-only.
        /// </summary>
        public IReadOnlyList<ElementViewAbilityEntry> Descriptions { get => descriptions; }

        /// <summary>
        /// Returns object, so callers cast it to the state type the subclass produces.
        /// </summary>
        public abstract object SpawnInitialState(TileView.TileState tileState, SpawnType spawnType);
    }
}
