/*
 * Shows a health value as text plus a sprite, along with status icons and predictions of death or
 * life loss. isShown records whether Show or Hide came last. That lets ResetPredictions hide the
 * prediction indicators and bring the text and sprite back only when they were visible.
 * Predictions hide the health text and sprite without touching isShown. The three icon pairs are
 * independent, and ResetPredictions leaves them alone.
 */
using System;
using Lorvezo.Extensions;
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using UnityEngine;
using UnityEngine.UI;
using NonSerializedAttribute = System.NonSerializedAttribute;

namespace Lorvezo.Microbiomes
{
	public class HealthDisplay : MonoBehaviour
	{
		[SerializeField] [NonNull] private TextMesh textMesh;
		[SerializeField] [NonNull] private SpriteRenderer spriteRenderer;
		[SerializeField] [NonNull] private GameObject willDieIndicator;
		[SerializeField] [NonNull] private GameObject willLooseLifeIndicator;
		[SerializeField] [NonNull] private GameObject outOfOrderIcon;
		[SerializeField] [NonNull] private GameObject produceComplexFoodNextTurnIcon;
		[SerializeField] [NonNull] private GameObject noLightIcon;

		/// <summary>
		/// Set only by Show and Hide.
		/// </summary>
		[NonSerialized] private bool isShown = false;

		void Start()
		{
			willDieIndicator.gameObject.SetActive(false);
			produceComplexFoodNextTurnIcon.gameObject.SetActive(false);
			noLightIcon.gameObject.SetActive(false);
			willLooseLifeIndicator.gameObject.SetActive(false);
			outOfOrderIcon.gameObject.SetActive(false);
			// A Show made before Start keeps the health visible; otherwise the health starts
			// hidden.
			if (!isShown) {
				Hide();
			}
		}

		[ContextMenu(nameof(Hide))]
		public void Hide()
		{
			textMesh.gameObject.SetActive(false);
			spriteRenderer.gameObject.SetActive(false);
			isShown = false;
		}
		public void Show(string value)
		{
			textMesh.text = value;
			textMesh.gameObject.SetActive(true);
			spriteRenderer.gameObject.SetActive(true);
			isShown = true;
		}
		/// <summary>
		/// Leaves the life-loss indicator as it is; both indicators can be active until
		/// ResetPredictions.
		/// </summary>
		public void ShowWillDiePrediction()
		{
			textMesh.gameObject.SetActive(false);
			spriteRenderer.gameObject.SetActive(false);
			willDieIndicator.gameObject.SetActive(true);
		}
		public void ShowWillLooseLifePrediction()
		{
			textMesh.gameObject.SetActive(false);
			spriteRenderer.gameObject.SetActive(false);
			willLooseLifeIndicator.gameObject.SetActive(true);
		}

		public void ShowNoLightIcon()                { noLightIcon.gameObject.SetActive(true); }
		public void HideNoLightIcon()                { noLightIcon.gameObject.SetActive(false); }
		public void ShowOutOfOrderIcon()                { outOfOrderIcon.gameObject.SetActive(true); }
		public void HideOutOfOrderIcon()                { outOfOrderIcon.gameObject.SetActive(false); }
		public void ShowWillProduceComplexFoodIcon()    { produceComplexFoodNextTurnIcon.gameObject.SetActive(true); }
		public void HideWillProduceComplexFoodIcon()    { produceComplexFoodNextTurnIcon.gameObject.SetActive(false); }

		// Needs to be called at the start of each display reload
		public void ResetPredictions()
		{
			willDieIndicator.gameObject.SetActive(false);
			willLooseLifeIndicator.gameObject.SetActive(false);
			// E.g. Show("3"), then ShowWillDiePrediction, then this call brings back "3" and its
			// sprite with the indicator off; after Hide they stay hidden.
			if (isShown) {
				textMesh.gameObject.SetActive(true);
				spriteRenderer.gameObject.SetActive(true);
			}
		}
	}
}
