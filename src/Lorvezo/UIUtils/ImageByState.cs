/*
 * Sets an image's sprite to the one paired with the last listed state entered. Awake builds one
 * delegate per entry, and OnEnable and OnDisable add and remove that same stored delegate on the
 * state's OnEnterState. Only entry events change the sprite, so a state already active when the
 * component is enabled is not applied.
 */
using System;
using System.Collections.Generic;
using Lorvezo.Extensions;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.UIUtils
{
    [Serializable]
    public class ImageByStateEntry
    {
        [NonNull] public FiniteState.FiniteState state;
        [NonNull] public Sprite image;

        [NonSerialized] public Action Action;
    }

    [RequireComponent(typeof(Image))]
    public class ImageByState : MonoBehaviour
    {
        [SerializeField, NonNull] List<ImageByStateEntry> imagesByStates = new List<ImageByStateEntry>();

        [SerializeField, NonNull] Image image;

        void Awake()
        {
            foreach (var imageByStateEntry in imagesByStates)
            {
                // foreach gives each iteration its own variable, so each delegate sets its own
                // entry's sprite.
                imageByStateEntry.Action = () => image.sprite = imageByStateEntry.image;
            }
        }

        void OnEnable()
        {
            foreach (var e in imagesByStates)
                e.state.OnEnterState += e.Action;
        }

        void OnDisable()
        {
            foreach (var e in imagesByStates)
                e.state.OnEnterState -= e.Action;
        }

        public void OnValidate()
        {
            if (imagesByStates.Count == 0)
                Debug.LogWarning("ImageByState on " + gameObject.name + " has imagesByStates.Count == 0, making the component obsolete. Consider removing it.");
        }
    }
}
