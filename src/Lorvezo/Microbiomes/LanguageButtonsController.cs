/*
 * Gives the generic pooled controller the shared localiser's localisations as the content items
 * for LanguageButtonTemplate instances.
 */
using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.UIUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvezo.Microbiomes
{
	public class LanguageButtonsController : APoolControllerWContent<LanguageButtonTemplate, Localisation.Localisation>
	{
		[SerializeField, NonNull] private SharedLocaliser sharedLocaliser;

		protected override IEnumerable<Localisation.Localisation> GetContent() => sharedLocaliser.Localisations;
	}
}
