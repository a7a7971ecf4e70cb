using UnityEngine;

namespace Lorvezo.ScriptableObjects
{
    public static class ScriptableObjectUtils
    {
        /// <summary>
        /// Logs an error unless exactly one asset of the type is loaded.
        /// </summary>
        public static void ValidateOneInResources<T>() where T : ScriptableObject
        {
            var count = Resources.FindObjectsOfTypeAll<T>().Length;
            if (count != 1)
            {
                Debug.LogError($"There must be exactly one {typeof(T).Name}, but {count} are loaded.");
            }
        }
    }
}
