using System;
using System.IO;
using Lorvezo.JsonUtils;
using UnityEngine;

namespace Lorvezo.Persistence
{
    /// <summary>
    /// Asset that keeps its information in a JSON file named after the asset in the persistent
    /// data folder.
    /// </summary>
    public abstract class PersistenceInformationContainer<TPI> : ScriptableObject where TPI : PersistenceInformation, new()
    {
        [NonSerialized]
        private TPI persistenceInformation;

        /// <summary>
        /// Raised whenever the information is loaded, from its file or new when there is none.
        /// </summary>
        protected event Action OnNewPersistenceInformation;

        private string FilePath => Path.Combine(Application.persistentDataPath, name + ".json");

        /// <summary>
        /// Loaded on first use.
        /// </summary>
        public TPI PersistenceInformation
        {
            get
            {
                if (persistenceInformation == null)
                {
                    persistenceInformation = File.Exists(FilePath) ? JsonReader.ReadJson<TPI>(FilePath) : new TPI();
                    OnNewPersistenceInformation?.Invoke();
                }

                return persistenceInformation;
            }
        }

        public void SavePersistenceInformation()
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(PersistenceInformation, true));
        }
    }
}
