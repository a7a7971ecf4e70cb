/*
 * Renders one ability entry. Each part's panel opens only when the entry has data for it, and the
 * highlight, exposed for others to open, is closed on every Reload and Reset.
 */
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.Panels;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class InfoPanelAbilityTemplate : ATemplateWContent<ElementViewAbilityEntry>
	{
		[SerializeField] [NonNull] private Panel       iconPanel;
		[SerializeField] [NonNull] private Image    image;
		[SerializeField] [NonNull] private Panel       textPanel;
		[SerializeField] [NonNull] private LocalisedTmpText localisedTmpText;
		[SerializeField] [NonNull] private Panel       highlight;

		public Panel Highlight => highlight;
		public object TextId => localisedTmpText.TextId;
		public override void Reload()
		{
			// A null Sprite closes the icon panel; a null or empty DescriptionId closes the text
			// panel.
			iconPanel.SetOpen(content.Sprite != null);
			image.sprite = content.Sprite;
			textPanel.SetOpen(!string.IsNullOrEmpty(content.DescriptionId));
			localisedTmpText.SetTextId(content.DescriptionId);
			highlight.Close();
		}

		public override void Reset()
		{
			iconPanel.Close();
			textPanel.Close();
			highlight.Close();
		}
	}
}
