/*
 * Shows one language choice as a button. Reload points the image at the sprite for the current
 * localisation and adds the click listener, and Reset undoes both. A click makes that localisation
 * active and confirms the language in the settings system.
 */
using Lorvezo.AssetManagement;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.UIUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class LanguageButtonTemplate : ATemplateWContent<Localisation.Localisation>
	{
		[SerializeField, NonNull] private Button button;
		[SerializeField, NonNull] private Image image;
		[SerializeField, NonNull] private SpriteAssetProvider spriteAssetProvider;
		[SerializeField, NonNull] private SharedLocaliser sharedLocaliser;
		[SerializeField, NonNull] private SettingsSystem settingsSystem;

		public override void Reload()
		{
			// Reset must run before the next Reload, because each Reload adds another OnClick
			// listener and repeated calls would make one click run it several times.
			button.onClick.AddListener(OnClick);
			image.sprite = spriteAssetProvider.GetAsset(content.Sprite);
		}

		public override void Reset()
		{
			button.onClick.RemoveListener(OnClick);
			image.sprite = null;
		}

		private void OnClick()
		{
			sharedLocaliser.SetActiveLocalisation(content);
			settingsSystem.LanguageConfirmed();
		}
	}
}
