/*
 * Displays one available element as a button: ReloadText shows its remaining count, or ∞ when it
 * is unlimited, Reload also sets the prefab's icon and asks PlaceableButtonInteractability to
 * recompute interactivity, and Reset blanks the count and switches every kind of interaction off.
 */
using Lorvezo.UIUtils;
using Lorvezo.Internal.NonNull;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
    public class AvailableElementButton : ATemplateWContent<AvailableElementDefinition.AvailableElementState>
    {
        [SerializeField] [NonNull] private PlaceableButtonInteractability placeableButtonInteractability;
        [SerializeField] [NonNull] private Localisation.LocalisedTmpText localisedTmpText;
        [SerializeField] [NonNull] private Image icon;

        public override void Reload()
        {
            ReloadText();
            icon.sprite = content.Prefab.Icon;
            placeableButtonInteractability.Reload();
        }

        /// <summary>
        /// Public so the count can be refreshed on its own, leaving the icon and interactivity
        /// untouched.
        /// </summary>
        public void ReloadText()
        {
            localisedTmpText.TextField.text = content.IsUnlimited ? "∞" : content.CurrentlyAvailable.ToString();
        }

        public override void Reset()
        {
            localisedTmpText.TextField.text = "";
            placeableButtonInteractability.SetFullyNotInteractable();
        }
    }
}
