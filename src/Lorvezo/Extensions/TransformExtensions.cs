using System.Collections.Generic;
using UnityEngine;

namespace Lorvezo.Extensions
{
    /// <summary>
    /// Utility class with static methods for Transform
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// The names from the root down to this transform, e.g. "Root/Child/Leaf", for log messages.
        /// </summary>
        public static string GetPath(this Transform transform)
        {
            var names = new List<string>();
            for (var current = transform; current != null; current = current.parent)
            {
                names.Insert(0, current.name);
            }

            return string.Join("/", names);
        }
    }
}
