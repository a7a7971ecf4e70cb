using System;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes {
	[Serializable]
	public class AvailableElementDefinition {
		[SerializeField]
        private bool isUnlimited;

        [SerializeField]
		private int amount;

        [SerializeField]
		[NonNull]
		private PlaceableObject prefab = default!;

        /// <summary>
        /// Returns a new AvailableElementState with the current amounts as specified in this definition instance.
        /// </summary>
        public AvailableElementState InitialState() {
			return new AvailableElementState(this);
		}

		/// <summary>
		/// Represents the state of the inventory of a business logic level in a particular game state.
		/// </summary>
		public class AvailableElementState {
			private int currentlyAvailable;
			private readonly AvailableElementDefinition definition;

			/// <summary>
			/// True if this definition still has inventory left.
			/// </summary>
			public bool AnyAvailable => currentlyAvailable > 0 || definition.isUnlimited;

			public bool IsUnlimited => definition.isUnlimited;
			public PlaceableObject Prefab => definition.prefab;
            /// <summary>
            /// Adds one for unlimited entries so an unlimited stock never reads as zero even after
            /// its count drops.
            /// </summary>
            public int CurrentlyAvailable => currentlyAvailable + (definition.isUnlimited ? 1 : 0);

            /// <summary>
            /// The counter is copied from the definition so each level state consumes its own stock
            /// without altering the serialized amount.
            /// </summary>
            public AvailableElementState(AvailableElementDefinition availableElementDefinition) {
				definition = availableElementDefinition;
				currentlyAvailable = availableElementDefinition.amount;
			}

			/// <summary>
			/// Copy used when cloning a level state; both copies share the definition but decrement
			/// independently.
			/// </summary>
			public AvailableElementState(AvailableElementState availableElementState) {
				definition = availableElementState.definition;
				currentlyAvailable = availableElementState.currentlyAvailable;
			}
			
			public void PlacedOne() {
				// Unlimited entries keep their count, so it never reads as zero or below.
				if (!definition.isUnlimited) currentlyAvailable--;
			}

            public void IncreaseAvailability(int amount) {
                currentlyAvailable += amount;
            }
		}
	}
}
