using System;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
	/// <summary>
	/// Base for views that remember the prefab they were made from. In play mode with nothing
	/// stored, the getter returns the object itself when it is a prefab asset, and otherwise
	/// throws. The serialization callbacks are empty.
	/// </summary>
	public abstract class ViewIdentifiedByPrefab<TView> : MonoBehaviour, ISerializationCallbackReceiver
		where TView : ViewIdentifiedByPrefab<TView>
	{
		[SerializeField, HideInInspector] private TView prefabForInitialState;
		public TView PrefabForInitialState
		{
			get
			{
				if (prefabForInitialState == null && Application.isPlaying)
				{
					if (gameObject.scene.name == null) // This means it's a prefab
					{
						return this as TView;
					}
					
					throw new InvalidOperationException(
						"You've called for PrefabForInitialState on a object which has neither PrefabForInitialState set, nor is a Prefab itself.");
				}

				return prefabForInitialState;
			}
		}

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
		}
	}
}
