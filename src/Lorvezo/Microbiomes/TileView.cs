/*
 * A grid tile in the level, with its serialized neighbours and its design-time contents. It
 * handles pointer hover, drop and click: it asks stateManager to place the held element, shows a
 * highlight, and on repeated clicks cycles selection through the tile's element and its selectable
 * fragments. It draws oxygen feedback as a swapped material and as gas walls facing oxygenated
 * neighbours. The nested TileState is the model behind it: element and fragment states, neighbour
 * links, placement limits and copies for new level states. FindNeighbours must run once every
 * TileState of a level exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Audio;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.MemoryManagement;
using Lorvezo.Primitives.Events;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorvezo.Microbiomes
{
	[RequireComponent(typeof(TileInEditor))]
	public class TileView : ViewIdentifiedByPrefab<TileView>, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		/// <summary>
		/// Raised at the end of each successful Selected call.
		/// </summary>
		public event Action OnSelectedE;
		
		public bool Interactable { get; set; } = true;
		public IEnumerable<TileView> Neighbours => neighbours.Select(kv => kv.tileView);
		
		[SerializeField, NonNull] private StateManager stateManager;
		[SerializeField, NonNull] private Renderer oxygenAbsenceRenderer;
		[SerializeField, NonNull] private Material oxygenAbsenceMaterial;
		[SerializeField, NonNull] private Material originalMaterial;
		[SerializeField, NonNull] private GameObject highlighter;
		[SerializeField, NonNull] private SharedEvent playClick;
		[SerializeField, NonNull] private FragmentView oxygenPrefab;
		[SerializeField] private List<NeighbourDirectionTileView> neighbours = new List<NeighbourDirectionTileView>();
		[SerializeField, HideInInspector] private ElementView elementForInitialState;
		[SerializeField, HideInInspector] private List<FragmentView> fragmentsForInitialState = new List<FragmentView>();

		/// <summary>
		/// A negative value means no total limit; CanPlaceFragment then allows any fragment count.
		/// </summary>
		[SerializeField] private int totalLimitForFragments = -1;
		/// <summary>
		/// Per-fragment caps, checked in CanPlaceFragment before the total limit.
		/// </summary>
		[SerializeField] private List<LimitByFragment> fragmentsAndLimits = new List<LimitByFragment>();

		[NonSerialized] private TileState appliedState;
		[SerializeField] private List<GameObjectByDirection> gasWalls = new List<GameObjectByDirection>();

		/// <summary>
		/// Only one highlight reason is active at a time: ActivateHighlight works only from None,
		/// and DeactivateHighlight clears only the matching reason, so a hover exit cannot remove a
		/// selection highlight.
		/// </summary>
		[NonSerialized] private HighlightType highlightType;
		private enum HighlightType
		{
			None,
			PlaceableHover,
			SelectedForInfo
		}
		
		/// <summary>
		/// -1 means the next click shows the element; 0 and up index SelectableFragmentStates. For
		/// example, a tile with an element and two selectable fragments shows -1, 0, 1 on
		/// successive clicks, then wraps back to -1.
		/// </summary>
		[NonSerialized] private int stateToShowInfoForIndex;

		private Coroutine waitForDeselectRoutine;
		[NonSerialized] private RectTransform panelIfClickedOnToKeepOpen;

		protected void Start()
		{
			// The design-time placeholder views and gas walls are hidden only in play mode, so
			// they stay visible while editing.
			if (Application.isPlaying)
			{
				if (elementForInitialState != null)
					elementForInitialState.gameObject.SetActive(false);
				
				fragmentsForInitialState.ForEach(fi => fi.gameObject.SetActive(false));
				
				gasWalls.ForEach(gd => gd.GameObject.SetActive(false));
			}
		}

		public bool HasNeighbour(NeighbourDirection.Direction direction)
		{
			// SingleOrDefault throws if two entries share a direction.
			return neighbours.SingleOrDefault(kv => kv.neighbourDirection == direction)?.tileView != null;
		}
		
		public TileView GetNeighbour(NeighbourDirection.Direction direction)
		{
			return neighbours.SingleOrDefault(kv => kv.neighbourDirection == direction)?.tileView;
		}
		
		public TileState InitialState(LevelView.LevelState levelState)
		{
			return new TileState(this, levelState);
		}
		
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (stateManager.HighlightEnabled && stateManager.AvailableElementState != null)
			{
				// Element prefabs highlight only on tiles with no element at all, destroyed ones
				// included. Comparing with == false makes a null ActiveState or missing TileState
				// count as not placeable. Fragment prefabs highlight when the tile's
				// CanPlaceFragment allows them.
				if((stateManager.AvailableElementState.Prefab is ElementView && stateManager.ActiveState?.TileStates?.SingleOrDefault(ts => ts.TileView == this)?.HasAnyElement == false) || 
				   (stateManager.AvailableElementState.Prefab is FragmentView && stateManager.ActiveState.TileStates.SingleOrDefault(ts => ts.TileView == this).CanPlaceFragment(stateManager.AvailableElementState.Prefab as FragmentView)))
					ActivateHighlight(HighlightType.PlaceableHover);
			}
		}

		private void ActivateHighlight(HighlightType value)
		{
			if (highlightType == HighlightType.None)
			{
				highlighter.SetActive(true);
				highlightType = value;
			}
		}

		private void DeactivateHighlight(HighlightType value)
		{
			if (highlightType == value)
			{
				highlighter.SetActive(false);
				highlightType = HighlightType.None;
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			DeactivateHighlight(HighlightType.PlaceableHover);
		}
		
		public void OnDrop(PointerEventData eventData)
		{
			stateManager.PlaceElement(this);
		}

		public void SetAppliedState(TileState tileState)
		{
			appliedState = tileState;
			// A new state restarts the click cycle at the element, or at fragment 0 if there is no
			// element.
			ResetStateToShowInfoForIndex();
		}

		private void ResetStateToShowInfoForIndex()
		{
			if (appliedState?.HasAnyElement == true)
				stateToShowInfoForIndex = -1;
			else
				stateToShowInfoForIndex = 0;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// This stops a pending wait for the next click. waitForDeselectRoutine keeps its
			// reference, so Selected still calls Deselected for the previous selection.
			StopAllCoroutines();
			
			// A click that places the held element is used up and does not select the tile.
			if (stateManager.PlaceElement(this))
			{
				return;
			}
			
			if (Interactable)
			{
				if (appliedState != null)
				{
					// Tiles with neither an element nor a selectable fragment give no selection
					// feedback.
					if (appliedState.HasAnyElement || appliedState.SelectableFragmentStates.Any())
					{
						Selected();
					}
				}
				else
				{
					Debug.LogWarning($"{nameof(TileView)}.{nameof(OnPointerClick)} but AppliedState is null.");
				}
			}
		}

		private void Selected()
		{
			if (!isActiveAndEnabled)
				return;
			
			// Clicking an already selected tile clears the shown item before showing the next one
			// in the cycle.
			if (waitForDeselectRoutine != null)
			{
				StopCoroutine(waitForDeselectRoutine);
				Deselected();
			}
			
			playClick.Invoke();
			
			ActivateHighlight(HighlightType.SelectedForInfo);
			
			// This wraps the index once it passes the fragment count. With two selectable
			// fragments and index 2, it resets to -1, or to 0 if there is no element.
			if(stateToShowInfoForIndex >= (appliedState?.SelectableFragmentStates?.Count() ?? 0))
				ResetStateToShowInfoForIndex();
			
			if (appliedState != null)
			{
				if (appliedState.HasAnyElement && stateToShowInfoForIndex == -1 && appliedState.AnyElementState?.ElementView != null)
				{
					appliedState.AnyElementState.ElementView.Selected();
				}
				else if (appliedState.SelectableFragmentStates?.Count() >= stateToShowInfoForIndex + 1)
				{
					if (appliedState.SelectableFragmentStates.ToArray()[stateToShowInfoForIndex].FragmentView != null)
						appliedState.SelectableFragmentStates.ToArray()[stateToShowInfoForIndex].FragmentView.Selected();
				}
			}
			
			// Advances the cycle so the next click shows the next item.
			stateToShowInfoForIndex = stateToShowInfoForIndex + 1;
			
			// The cast selects the Vector2 overload, which receives the position of the next
			// click.
			waitForDeselectRoutine = StartCoroutine(ClickUtils.WaitUntilNextClick((Action<Vector2>)Deselected));
			
			OnSelectedE?.Invoke();
		}

		/// <summary>
		/// A click inside the HUD info panel keeps the selection and waits for another click. A
		/// click anywhere else deselects. When the tile is not Interactable, nothing happens and no
		/// new wait starts.
		/// </summary>
		private void Deselected(Vector2 pos)
		{
			if (!isActiveAndEnabled)
				return;
			
			if (Interactable)
			{
				if (panelIfClickedOnToKeepOpen == null)
					panelIfClickedOnToKeepOpen = FindObjectOfType<HUDInfoPanel>().GetComponent<RectTransform>();
	
				if (panelIfClickedOnToKeepOpen == null)
					return;
	
				// Converts the click position into the panel's local space so it can be tested
				// against the panel's rect.
				var localPosition = (Vector2)panelIfClickedOnToKeepOpen.InverseTransformPoint(pos);
	
				if (panelIfClickedOnToKeepOpen.rect.Contains(localPosition))
				{
					waitForDeselectRoutine = StartCoroutine(ClickUtils.WaitUntilNextClick((Action<Vector2>)Deselected));
				}
				else
				{
					Deselected();
				}
			}
		}

		/// <summary>
		/// Clears the selection highlight and deselects the element and every selectable fragment
		/// view, not just the one last shown.
		/// </summary>
		public void Deselected()
		{
			DeactivateHighlight(HighlightType.SelectedForInfo);
			
			if (appliedState != null)
			{
				if (appliedState.HasAnyElement)
				{
					if (appliedState?.AnyElementState?.ElementView != null)
					{
						appliedState.AnyElementState.ElementView.Deselected();
					}
				}
				
				if (appliedState.SelectableFragmentStates?.Count() >= 1)
				{
					appliedState.SelectableFragmentStates
					    .Where(fs => fs.FragmentView != null)
					    .ForEach(fs => fs.FragmentView.Deselected());
				}
			}
		}
		
		/// <summary>
		/// The neighbours' walls are refreshed too, because a neighbour's gas walls depend on
		/// whether this tile has oxygen.
		/// </summary>
		public void UpdateFragmentVisualisation()
		{
			UpdateOxygenWalls();

			if (appliedState != null)
			{
				if (appliedState.GetNeighbour(NeighbourDirection.Direction.XPos)?.TileView != null)
					appliedState.GetNeighbour(NeighbourDirection.Direction.XPos).TileView.UpdateOxygenWalls();

				if (appliedState.GetNeighbour(NeighbourDirection.Direction.XNeg)?.TileView != null)
					appliedState.GetNeighbour(NeighbourDirection.Direction.XNeg).TileView.UpdateOxygenWalls();

				if (appliedState.GetNeighbour(NeighbourDirection.Direction.ZPos)?.TileView != null)
					appliedState.GetNeighbour(NeighbourDirection.Direction.ZPos).TileView.UpdateOxygenWalls();

				if (appliedState.GetNeighbour(NeighbourDirection.Direction.ZNeg)?.TileView != null)
					appliedState.GetNeighbour(NeighbourDirection.Direction.ZNeg).TileView.UpdateOxygenWalls();
			}

			
			UpdateOxygenAbsenceVisualization();
		}
		
		private void UpdateOxygenAbsenceVisualization()
		{
			// The absence material is used when the tile has no live oxygen fragment. Without an
			// applied state, the original material is restored if one is set.
			if (appliedState != null && appliedState.NotDestroyedFragmentStates.None(fs => fs.FragmentPrefab == oxygenPrefab))
			{
				oxygenAbsenceRenderer.material = oxygenAbsenceMaterial;
			}
			else
			{
				if (originalMaterial != null) 
					oxygenAbsenceRenderer.material = originalMaterial;
			}
		}
		
		[ContextMenu(nameof(UpdateOxygenWalls))]
		private void UpdateOxygenWalls()
		{
			if (appliedState != null && appliedState.NotDestroyedFragmentStates.None(fs => fs.FragmentPrefab == oxygenPrefab))
			{
				gasWalls.ForEach(gd => gd.GameObject.SetActive(appliedState.HasNeighbour(gd.Direction)
				                                               && appliedState.GetNeighbour(gd.Direction).NotDestroyedFragmentStates
				                                                              .Any(fs => fs.FragmentPrefab == oxygenPrefab)));
			}
			else
			{
				gasWalls.ForEach(gd => gd.GameObject.SetActive(false));
			}
		}

		public class TileState
		{
			/// <summary>
			/// This is true for a destroyed element as well; HasNotDestroyedElement excludes it.
			/// </summary>
			public bool HasAnyElement => AnyElementState != null;
			public ElementView.ElementState AnyElementState { get; set; }
			
			public bool HasNotDestroyedElement => AnyElementState is {IsDestroyed: false};
			public ElementView.ElementState NotDestroyedElementState => HasNotDestroyedElement ? AnyElementState : null;
			
			public IEnumerable<TileState> Neighbours => neighbours.Values;
			
			public TileView TileView { get; }
			public TileView TilePrefab { get; }
			
			public IReadOnlyList<FragmentView.FragmentState> AllFragmentStates => fragmentStates;
			public IEnumerable<FragmentView.FragmentState> NotDestroyedFragmentStates => fragmentStates.Where(fs => !fs.IsDestroyed);
			/// <summary>
			/// This includes destroyed fragments, so selection can cycle through them.
			/// </summary>
			public IEnumerable<FragmentView.FragmentState> SelectableFragmentStates => fragmentStates.Where(fs => fs.FragmentPrefab.Selectable);
			public LevelView.LevelState LevelState { get; }
			
			/// <summary>
			/// Filled only by FindNeighbours. The copy constructor leaves it empty.
			/// </summary>
			private readonly Dictionary<NeighbourDirection.Direction, TileState> neighbours = new Dictionary<NeighbourDirection.Direction, TileState>();
			
			private readonly List<FragmentView.FragmentState> fragmentStates = new List<FragmentView.FragmentState>();

			public FragmentView.FragmentState GetFragmentStateOfPrefab(FragmentView fragmentPrefab)
			{
				return NotDestroyedFragmentStates.FirstOrDefault(fs => fs.FragmentPrefab == fragmentPrefab);
			}
			
			/// <summary>
			/// A per-fragment cap is applied only when at least one of that fragment is already
			/// present, counting destroyed ones. For example, with MaxAmount 2, counts of 1 and 2
			/// give true and false. With a count of 0 the total limit decides: totalLimit 3 with 3
			/// fragments gives false, and -1 always gives true.
			/// </summary>
			public bool CanPlaceFragment(FragmentView fragmentPrefabToPlace)
			{
				foreach (var restriction in TileView.fragmentsAndLimits)
				{
					if (restriction.Fragment == fragmentPrefabToPlace)
					{
						var currentStatesWithThisAmount = fragmentStates.Count(fs => fs.FragmentPrefab == restriction.Fragment);

						if (currentStatesWithThisAmount != 0)
						{
							if (currentStatesWithThisAmount < restriction.MaxAmount)
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}	
				}
				
				if (fragmentStates.Count < TileView.totalLimitForFragments || TileView.totalLimitForFragments < 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			
			/// <summary>
			/// Builds the initial state from the view's design-time contents. The view is bound,
			/// and spawned fragments applied, only when a level state is given. Fragments over the
			/// limits are logged and skipped.
			/// </summary>
			public TileState(TileView tileView, LevelView.LevelState levelState)
			{
				LevelState = levelState;
				TileView = tileView;

				if (levelState != null)
					TileView.SetAppliedState(this);
				
				TilePrefab = tileView.PrefabForInitialState;
				
				if (tileView.elementForInitialState != null)
				{
					tileView.elementForInitialState.SpawnInitialState(this, SpawnType.DesignTime);
				}

				foreach (var fragmentOnTileView in tileView.fragmentsForInitialState)
				{
					if (CanPlaceFragment((FragmentView)fragmentOnTileView.PrefabForInitialState))
					{
						var fs = (FragmentView.FragmentState)fragmentOnTileView.SpawnInitialState(this, SpawnType.DesignTime);

						if (levelState != null)
							fs.ApplySpawn();
					}
					else
					{
						Debug.LogError($"Trying to spawn initial state with illegal fragment count on {tileView.transform.GetPath()}!");
					}
				}
			}

			/// <summary>
			/// Copies fragment states and clones the element so that they refer to the new
			/// TileState. Neighbours are not copied, and the view is not rebound to the copy.
			/// </summary>
			public TileState(TileState tileState, LevelView.LevelState levelState)
			{
				LevelState = levelState;
				TileView = tileState.TileView;
				TilePrefab = tileState.TilePrefab;
				fragmentStates.AddRange(tileState.fragmentStates.Select(fs => new FragmentView.FragmentState(fs, this, fs.FragmentOrigin)));
				
				if (tileState.AnyElementState != null)
				{
					AnyElementState = tileState.AnyElementState.Clone(this);
				}
			}

			public bool HasNeighbour(NeighbourDirection.Direction direction)
			{
				return neighbours.ContainsKey(direction) && neighbours[direction] != null;
			}
			
			public TileState GetNeighbour(NeighbourDirection.Direction direction)
			{
				return neighbours.ContainsKey(direction) ? neighbours[direction] : null;
			}

			/// <summary>
			/// Dictionary.Add throws if this runs twice, and First throws if a neighbouring view
			/// has no TileState in tiles.
			/// </summary>
			public void FindNeighbours(IReadOnlyList<TileState> tiles)
			{
				foreach (NeighbourDirection.Direction dir in Enum.GetValues(typeof(NeighbourDirection.Direction)))
				{
					if (TileView.HasNeighbour(dir))
					{
						neighbours.Add(dir, tiles.First(ts => ts.TileView == TileView.GetNeighbour(dir)));
					}
				}
			}
			
			/// <summary>
			/// Returns the first neighbour in DirectionsInOrder without a live element, which also
			/// covers one with no element at all, or null if there is none.
			/// </summary>
			public TileState FindNextEmptyNeighbour(bool includeDestroyed = false)
			{
				foreach (var dir in NeighbourDirection.DirectionsInOrder)
				{
					if (HasNeighbour(dir))
					{
						if (includeDestroyed && !GetNeighbour(dir).HasAnyElement)
						{
							return GetNeighbour(dir);
						}
						else if(!GetNeighbour(dir).HasNotDestroyedElement)
						{
							return GetNeighbour(dir);
						}
					}
				}

				return null;
			}

			public void Clear()
			{
				TileView.SetAppliedState(null);
				// Iterates over a copy, so changes to fragmentStates made during ApplyDestruction
				// cannot break the loop.
				fragmentStates.ToArray().ForEach(fs => fs.ApplyDestruction());
				AnyElementState?.ApplyDestruction();
			}

			public void AddFragmentState(FragmentView.FragmentState fragmentState)
			{
				fragmentStates.Add(fragmentState);
			}

			public bool RemoveFragmentState(FragmentView.FragmentState fragmentState)
			{
				return fragmentStates.Remove(fragmentState);
			}
			
			/// <summary>
			/// Breadth-first rings that include this tile. Range 0 gives only this tile, range 1
			/// adds direct neighbours, and range 2 adds their neighbours that are not already
			/// listed.
			/// </summary>
			public IReadOnlyList<TileState> GetNeighbours(int range)
			{
				var res = new List<TileState> {this};

				var prev = new List<TileState> {this};

				for (var i = 0; i < range; i++)
				{
					prev = prev.SelectMany(ts => ts.neighbours.Values).Where(ts => !res.Contains(ts)).Distinct().ToList();
					res.AddRange(prev);
				}
				
				return res;
			}
			
			public NeighbourDirection.Direction? GetNeighbourDir(TileState tileState)
			{
				// With no match, the default pair has a null Value, so the result is null.
				// SingleOrDefault throws if the same state sits under two directions.
				var neighbour = neighbours.SingleOrDefault(pair => pair.Value == tileState);
				return neighbour.Value != null ? neighbour.Key : null;
			}
		}
	}
}
