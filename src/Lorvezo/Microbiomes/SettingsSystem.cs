using Lorvezo.Internal.NonNull;
using Lorvezo.Localisation;
using Lorvezo.Persistence;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [CreateAssetMenu(menuName = "Lorvezo/Microbiomes/Systems/SettingsSystem", fileName = "SettingsSystem")]
    public class SettingsSystem : PersistenceInformationContainer<SettingsSystemPI>
    {
        [SerializeField, NonNull]
        private SharedLocaliser localiser;

        /// <summary>
        /// Makes the kept language active again when the asset is loaded.
        /// </summary>
        private void OnEnable() => localiser.SetActiveLocalisation(PersistenceInformation.LanguageId);

        /// <summary>
        /// Keeps the active language as the player's choice.
        /// </summary>
        public void LanguageConfirmed()
        {
            PersistenceInformation.LanguageId = localiser.ActiveLocalisation.ID;
            SavePersistenceInformation();
        }
    }
}
