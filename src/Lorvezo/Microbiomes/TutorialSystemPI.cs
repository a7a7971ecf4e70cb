/*
 * Persists which tutorials are completed, as a serialized list that never holds duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.Persistence;
using UnityEngine;

namespace Lorvezo.Microbiomes
{
    [Serializable]
    public class TutorialSystemPI : PersistenceInformation
    {
        /// <summary>
        /// Exposes the same list instance read-only, so it reflects later changes.
        /// </summary>
        public IReadOnlyList<TutorialEnums.Tutorial> CompletedTutorials => completedTutorials;
        
        public void AddCompletedTutorial(TutorialEnums.Tutorial completed)
        {
            // Adding an entry that is already saved leaves the list unchanged.
            if (!completedTutorials.Contains(completed))
            {
                completedTutorials.Add(completed);
            }
        }

        public void RemoveCompletedTutorial(TutorialEnums.Tutorial completed)
        {
            if (completedTutorials.Contains(completed))
            {
                completedTutorials.Remove(completed);
            }
        }
        
        [SerializeField] 
        private List<TutorialEnums.Tutorial> completedTutorials = new List<TutorialEnums.Tutorial>();
    }
}
