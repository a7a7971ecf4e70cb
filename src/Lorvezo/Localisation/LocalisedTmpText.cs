using System;
using TMPro;
using UnityEngine;

namespace Lorvezo.Localisation
{
	/// <summary>
	/// Shows the text of its id in the active language, formatted with its arguments, and follows
	/// language changes.
	/// </summary>
	public class LocalisedTmpText : MonoBehaviour
	{
		[SerializeField]
		private SharedLocaliser localiser;

		[SerializeField]
		private TMP_Text textField;

		[SerializeField]
		private string textId;

		[NonSerialized]
		private object[] args = new object[0];

		public TMP_Text TextField => textField;

		public string TextId => textId;

		public void SetTextId(string value)
		{
			textId = value;
			Render();
		}

		public void SetArgs(params object[] value)
		{
			args = value;
			Render();
		}

		private void OnEnable()
		{
			localiser.OnLanguageChanged += OnLanguageChanged;
			Render();
		}

		private void OnDisable()
		{
			localiser.OnLanguageChanged -= OnLanguageChanged;
		}

		private void OnLanguageChanged(Localisation localisation)
		{
			Render();
		}

		/// <summary>
		/// An empty id shows nothing from the localiser, so the text field can be set directly.
		/// </summary>
		private void Render()
		{
			if (string.IsNullOrEmpty(textId))
			{
				return;
			}

			textField.text = args.Length == 0 ? localiser.Get(textId) : localiser.GetFormat(textId, args);
		}
	}
}
