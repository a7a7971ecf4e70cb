/*
 * Defines a placeable fragment prefab and a nested FragmentState that tracks one fragment of a
 * tile separately from its visuals. SpawnInitialState builds a state that registers itself with
 * its TileState, and ApplySpawn then instantiates the view under the tile. Destroy only records a
 * DestructionType, and ApplyDestruction later removes both the view and the state from the tile.
 * Selection writes this fragment into a shared placeable slot used for info display.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using UnityEngine;

namespace Lorvezo.Microbiomes {
	/// <summary>
	/// This class represents individual fragments within tiles (think core. outer wall, storage area).
	/// </summary>
	/// <seealso cref="FragmentView"/>
	/// <seealso cref="PlaceableObject"/>
	[RequireComponent(typeof(FragmentInEditor))]
	public class FragmentView : PlaceableObject {
		/// <summary>
		/// ApplySpawn disables each of these renderers on the spawned copy when the prefab's
		/// hideInLevel is set, so the fragment stays in the level without being drawn.
		/// </summary>
		[SerializeField] [HideInInspector]
		private List<MeshRenderer> renderers = new List<MeshRenderer>();

		[SerializeField]
		private bool hideInLevel;
		
		[SerializeField] [NonNull]
		private bool selectable = true;

		[SerializeField] [NonNull]
		private SharedPlaceableObject sharedPlaceableForInfo = null!;

		/// <summary>
		/// FragmentState instances track the state of a fragment within a level.
		/// Does not necessarily mean that any visuals need to be instantiated 
		/// </summary>
		public class FragmentState {
			public readonly SpawnType FragmentOrigin;
			public DestructionType DestructionType { get; private set; }
			public bool IsDestroyed => DestructionType != DestructionType.None;
			public FragmentView FragmentView { get; private set; } = null!;
			public FragmentView FragmentPrefab { get; }
			public TileView.TileState TileState { get; }

			/// <summary>
			/// Registers itself with tileState at once, so the tile knows the fragment before any
			/// view exists; FragmentView stays null until ApplySpawn.
			/// </summary>
			public FragmentState(FragmentView fragmentPrefab, TileView.TileState tileState, SpawnType fragmentOrigin) {
				FragmentPrefab = fragmentPrefab;
				TileState = tileState;
				tileState.AddFragmentState(this);
				FragmentOrigin = fragmentOrigin;
			}

			/// <summary>
			/// Shares the prefab and the same view reference as fragmentState, but under a new tile
			/// state and origin; it does not call AddFragmentState, and DestructionType starts at
			/// None.
			/// </summary>
			public FragmentState(FragmentState fragmentState,
				TileView.TileState tileState, SpawnType fragmentOrigin) {
				FragmentView = fragmentState.FragmentView;
				FragmentPrefab = fragmentState.FragmentPrefab;
				TileState = tileState;
				FragmentOrigin = fragmentOrigin;
			}

			public void ApplySpawn() {
				// A second call only logs, and the hide and visualisation steps below still run on
				// the existing view.
				if (FragmentView != null) {
					Debug.LogError($"Called Spawn() on {FragmentView.transform.GetPath()}, but View is already instantiated.");
				} else {
					FragmentView = Instantiate(FragmentPrefab, Vector3.zero, FragmentPrefab.transform.rotation);
					// Passing false for worldPositionStays keeps the zero position and prefab
					// rotation as local values under the tile view.
					FragmentView.transform.SetParent(TileState.TileView.transform, false);
					FragmentView.gameObject.SetActive(true);
				}

				if (FragmentPrefab.hideInLevel) {
					FragmentView.renderers.ForEach(r => r.enabled = false);
				}

				TileState.TileView.UpdateFragmentVisualisation();
			}

			/// <summary>
			/// Only records the cause; the GameObject and the tile registration stay until
			/// ApplyDestruction.
			/// </summary>
			public void Destroy(DestructionType type) {
				DestructionType = type;
			}

			public void ApplyDestruction() {
				// A fragment torn down without a recorded cause is marked OutsideGameLogic, so
				// IsDestroyed reads true afterwards.
				if (DestructionType == DestructionType.None) {
					Destroy(DestructionType.OutsideGameLogic);
				}
				
				if (FragmentView != null) { 
					UnityEngine.Object.Destroy(FragmentView.gameObject);
					FragmentView = null!;
				}
				
				TileState.RemoveFragmentState(this);

				if (TileState.TileView != null) {
					TileState.TileView.UpdateFragmentVisualisation();
				}
			}
		}

		public override object SpawnInitialState(TileView.TileState tileState,
			SpawnType fragmentOrigin) {
			return new FragmentState((FragmentView)PrefabForInitialState, tileState, fragmentOrigin);
		}

		public bool Selectable => selectable;

		public void Selected() {
			sharedPlaceableForInfo.Value = this;
		}
        
		public void Deselected() {
			// Clears the shared slot only while it still holds this fragment, so a fragment
			// selected later is not wiped.
			if (sharedPlaceableForInfo.Value == this) {
				sharedPlaceableForInfo.Value = null;
			}
		}
	}
}
