// Stand-in for Unity's physics queries and colliders (UnityEngine.Physics, Collider, BoxCollider, …) (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds => WorldBounds();
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // World AABB of a local box (center, size) through the transform.
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            var lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) / 2, hi - lo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // As Unity, a box added next to a mesh fits the mesh's bounds.
        internal override void OnAdded()
        {
            var mf = GetComponent<MeshFilter>();
            if (mf == null || mf.shared == null) return;
            var b = mf.shared.LocalBounds();
            center = b.center;
            size = b.size;
        }

        internal override Bounds WorldBounds() => WorldBox(center, size);
    }

    public class SphereCollider : Collider
    {
        const float radius = 0.5f;

        internal override Bounds WorldBounds()
        {
            var c = transform.TransformPoint(Vector3.zero);
            float r = radius * Math.Max((transform.TransformPoint(Vector3.right) - c).magnitude,
                Math.Max((transform.TransformPoint(Vector3.up) - c).magnitude, (transform.TransformPoint(Vector3.forward) - c).magnitude));
            return new Bounds(c, Vector3.one * (2 * r));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    // Rays are tested against the world bounds of the enabled colliders of active objects, nearest hit first.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) => Hits(ray, float.PositiveInfinity, ~(1 << 2)).ToArray(); // all but "Ignore Raycast"

        static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (c.enabled && Intersect(ray, c.bounds, out float d) && d <= maxDistance)
                        hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // A ray starting inside the box does not hit it (as Unity's colliders).
        static bool Intersect(Ray ray, Bounds b, out float dist) => b.IntersectRay(ray, out dist) && dist >= 0;
    }
}
