using System;
using Lorvezo.Persistence;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    /// <summary>
    /// Persisted settings: the language the player confirmed.
    /// </summary>
    [Serializable]
    public class SettingsSystemPI : PersistenceInformation
    {
        [SerializeField]
        private string languageId;

        public string LanguageId
        {
            get => languageId;
            set => languageId = value;
        }
    }
}
