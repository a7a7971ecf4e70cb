/*
 * Lifts a Vector2 into a Vector3, keeping x and y and taking z from the caller.
 */
namespace Lorvezo.Extensions
{
    using UnityEngine;

    public static class Vector2Extensions
    {
        public static Vector3 ToVector3(this Vector2 vector, float z)
        {
            // For example, (1, 2) with z = 5 gives (1, 2, 5).
            return new Vector3(vector.x, vector.y, z);
        }
    }
}
