using System;
using System.Linq;
using UnityEngine;

namespace Lorvezo.Extensions
{
    /// <summary>
    /// Utility class with static methods for GameObject
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        ///  Gets all components on a game object without inlcuding on on the gameObject itself.
        /// </summary>
        public static T[] GetComponentsOnlyInChildren<T>(this GameObject gameObject, bool includeInactive = false) where T : Component
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject");
            }

            // GetComponentsInChildren also returns components on the object itself, so the filter
            // drops every component whose owner is this object, not just the first match. No
            // children yields an empty array.
            return gameObject.GetComponentsInChildren<T>(includeInactive)
                .Where(c => c.gameObject != gameObject).ToArray();
        }


    }
}
