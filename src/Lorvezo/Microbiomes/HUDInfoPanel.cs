/*
 * Shows the icon, name and ability entries of the placeable held by sharedPlaceableForInfo, and
 * refreshes on each OnChange while enabled. A non-null change closes the panel and refills it
 * either at once or after its close animation ends; a null change only closes it.
 */
using System.Collections.Generic;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Lorvezo.Microbiomes
{
  public class HUDInfoPanel : APoolControllerWContent<InfoPanelAbilityTemplate, ElementViewAbilityEntry>
  {
    [SerializeField] [NonNull] private Panels.Panel panel;
    [SerializeField] [NonNull] private SharedPlaceableObject    sharedPlaceableForInfo;
    [SerializeField] [NonNull] private Image                 iconImage;
    [SerializeField] [NonNull] private LocalisedTmpText      nameText;

    public System.Collections.ObjectModel.ReadOnlyCollection<InfoPanelAbilityTemplate> PublicIter => Iter;

    private void OnEnable()
    { sharedPlaceableForInfo.OnChange += Reload; }

    private void OnDisable()
    { sharedPlaceableForInfo.OnChange -= Reload; }

    private void Reload(PlaceableObject view) {
      if (view != null) {
        if (panel.IsOpen) {
        	panel.Close();
        }

        if (panel.IsAnimating) {
        	// While the close animation runs, SetContent waits for OnCloseCompleteE.
        	panel.OnCloseCompleteE += SetContent;
        }
        else {
        	// SetContent unsubscribes itself first, so subscribing and then calling it at once
        	// leaves no handler behind.
        	panel.OnCloseCompleteE += SetContent;
	        SetContent();
        }
      }
      else {
      	panel.Close();
      }
    }

    private void SetContent()
    {
	    panel.OnCloseCompleteE -= SetContent;
	    // Reads the shared value at call time, not the view given to Reload, so a value cleared in
	    // between leaves the panel closed.
	    if (sharedPlaceableForInfo.Value != null) {
	    	Reload();
	    	iconImage.sprite  = sharedPlaceableForInfo.Value.Icon;
	    	nameText.SetTextId(sharedPlaceableForInfo.Value.Name);
	    	panel.Open();
	    }
    }

    protected override IEnumerable<ElementViewAbilityEntry> GetContent()
    {
	    // Falls back to an empty array, so there are no entries rather than a null sequence.
	    return (sharedPlaceableForInfo.Value != null) ? sharedPlaceableForInfo.Value.Descriptions: new ElementViewAbilityEntry[]{};
    }
  }
}
