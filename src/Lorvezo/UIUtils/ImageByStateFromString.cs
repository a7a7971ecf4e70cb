/*
 * Like ImageByState, but sprites are looked up by name from a sprite asset provider at the moment
 * a listed state is entered. Awake builds one delegate per entry, and OnEnable and OnDisable add
 * and remove that same delegate on the state's OnEnterState. OnValidate warns on an empty list and
 * runs ValidateNoNullEntries on it.
 */
using System;
using System.Collections.Generic;
using Lorvezo.AssetManagement;
using Lorvezo.Extensions;
using Lorvezo.FiniteState;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.UIUtils
{
    [Serializable]
    public class ImageByStateFromStringEntry
    {
        [NonNull] public FiniteState.FiniteState state;
        [NonNull] public string imageName;

        [NonSerialized] public Action Action;
    }

    [RequireComponent(typeof(Image))]
    public class ImageByStateFromString : MonoBehaviour
    {
        [Header("Settings by State")]
        [NonNull] [SerializeField] List<ImageByStateFromStringEntry> imagesByStates = new List<ImageByStateFromStringEntry>();

        [Header("Other Settings")]
        [SerializeField] bool applyLanguageIDPostfix;

        [Header("References")]
        [NonNull] [SerializeField] Image image;
        [NonNull] [SerializeField] SharedLocaliser localiser;
        [NonNull] [SerializeField] SpriteAssetProvider spriteAssetProvider;

        void Awake()
        {
            foreach (var imageByStateEntry in imagesByStates)
            {
                // The name and the language suffix are read when the state is entered, not in
                // Awake, so a language change in between is picked up. With the postfix on,
                // imageName "Banner" and localisation ID "en" request "Banner_en"; with it off,
                // the request is "Banner".
                imageByStateEntry.Action = () => image.sprite =
                    spriteAssetProvider.GetAsset(imageByStateEntry.imageName + (applyLanguageIDPostfix ? "_" + localiser.ActiveLocalisation.ID : string.Empty));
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
            imagesByStates.ValidateNoNullEntries();
        }
    }
}
