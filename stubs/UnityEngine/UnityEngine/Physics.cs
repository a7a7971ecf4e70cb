// Stand-in for Unity's physics queries: box colliders as axis-aligned bounds, and rays against them.
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents => size / 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        /// <summary>World-space bounds; rotation is not taken into account.</summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public struct LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get; set; }

        public static int NameToLayer(string layerName) => System.Array.IndexOf(Names, layerName);

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    /// <summary>
    /// Raycast tests only box colliders and does not skip the Ignore Raycast layer, unlike Unity.
    /// </summary>
    public static class Physics
    {
        /// <summary>True when the ray from origin along direction hits the bounds of an active box collider.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) =>
            Object.FindObjectsOfType<BoxCollider>().Any(c => c.enabled && Hits(c.bounds, origin, direction.normalized, maxDistance));

        /// <summary>
        /// A ray whose origin is inside the box counts as a hit, whereas Unity ignores such
        /// colliders.
        /// </summary>
        private static bool Hits(Bounds box, Vector3 origin, Vector3 direction, float maxDistance)
        {
            float near = 0f, far = maxDistance;
            for (var axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(direction, axis), lo = Axis(box.min, axis), hi = Axis(box.max, axis);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
                if (near > far) return false;
            }
            return true;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
