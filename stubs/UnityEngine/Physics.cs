// Stand-in for Unity's physics queries: rays against box, sphere and mesh colliders, and capsule casts, worked out in each collider's space.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit { public Vector3 point, normal; public float distance; public Collider collider; }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        internal override void OnAttached() => Physics.colliders.Add(this);
        internal override void OnDestroyed() { base.OnDestroyed(); Physics.colliders.Remove(this); }
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default; var m = transform.localToWorldMatrix; var inv = m.inverse;
            Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
            if (!LocalRaycast(o, d, out float t, out Vector3 n)) return false;
            Vector3 point = m.MultiplyPoint3x4(o + d * t); float distance = Vector3.Distance(ray.origin, point);
            if (distance > maxDistance) return false;
            hit = new RaycastHit { point = point, normal = Transpose(inv, n).normalized, distance = distance, collider = this };
            return true;
        }
        static Vector3 Transpose(Matrix4x4 inv, Vector3 n) { Vector3 x = inv.MultiplyVector(Vector3.right), y = inv.MultiplyVector(Vector3.up), z = inv.MultiplyVector(Vector3.forward); return new Vector3(Vector3.Dot(x, n), Vector3.Dot(y, n), Vector3.Dot(z, n)); }
        // Ray parameter and normal in local space, the ray starting outside.
        internal abstract bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal);
        // World distance from a segment to the collider's surface, with the nearest points.
        internal virtual float Distance(Vector3 a, Vector3 b, out Vector3 onSegment, out Vector3 onCollider, float reach = float.MaxValue) { onSegment = a; onCollider = transform.position; return float.MaxValue; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            float near = float.MinValue, far = float.MaxValue; normal = Vector3.zero; t = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = center[i] - size[i] / 2, hi = center[i] + size[i] / 2;
                if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i]; Vector3 n = Vector3.zero; n[i] = t1 < t2 ? -1 : 1;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; normal = n; }
                far = Mathf.Min(far, t2);
            }
            t = near; return near <= far && near >= 0;
        }
        // The box's half sizes and pose in world units (scale follows the box's own axes).
        internal override float Distance(Vector3 a, Vector3 b, out Vector3 onSegment, out Vector3 onCollider, float reach = float.MaxValue)
        {
            Vector3 scale = transform.lossyScale, half = Vector3.Scale(size, scale) * .5f, mid = transform.localToWorldMatrix.MultiplyPoint3x4(center); Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
            for (int i = 0; i < 3; i++) half[i] = Mathf.Abs(half[i]);
            Vector3 la = inv * (a - mid), lb = inv * (b - mid); onSegment = a; onCollider = mid;
            if ((la + lb).magnitude / 2 > half.magnitude + (la - lb).magnitude / 2 + reach) return float.MaxValue;
            Vector3 Clamp(Vector3 p) => new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
            float Gap(float s) { var p = Vector3.Lerp(la, lb, s); return (p - Clamp(p)).sqrMagnitude; }
            float best = Physics.Minimize(Gap, 0, 1); Vector3 ls = Vector3.Lerp(la, lb, best);
            onSegment = mid + rot * ls; onCollider = mid + rot * Clamp(ls); return Mathf.Sqrt(Gap(best));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = .5f;
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            Vector3 oc = o - center; float a = Vector3.Dot(d, d), b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - radius * radius, disc = b * b - a * c;
            t = disc < 0 ? -1 : (-b - Mathf.Sqrt(disc)) / a; normal = (oc + d * t).normalized; return t >= 0;
        }
    }

    // Created with capsule and cylinder primitives; the game removes them all.
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Rays never hit this collider here. Because it has no Distance override, capsule casts
        /// never report it either, unlike Unity, where capsule colliders are hit.
        /// </summary>
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal) { t = 0; normal = Vector3.up; return false; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = float.MaxValue; normal = Vector3.up; if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.sharedVertices; int[] tri = sharedMesh.sharedTriangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 p0 = v[tri[i]], e1 = v[tri[i + 1]] - p0, e2 = v[tri[i + 2]] - p0, p = Vector3.Cross(d, e2); float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = o - p0; float u = Vector3.Dot(s, p) / det; if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1); float w = Vector3.Dot(d, q) / det; if (w < 0 || u + w > 1) continue;
                float hit = Vector3.Dot(e2, q) / det;
                // Both faces of a triangle count here, and the normal is turned to face the ray,
                // whereas Unity by default ignores the back faces of mesh colliders.
                if (hit >= 0 && hit < t) { t = hit; normal = Vector3.Cross(e1, e2).normalized; if (Vector3.Dot(normal, d) > 0) normal = -normal; }
            }
            return t < float.MaxValue;
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<Collider> colliders = new HashSet<Collider>();
        /// <summary>
        /// Every live collider is tested here regardless of layer, whereas Unity's overload without
        /// a mask skips the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default; bool any = false;
            foreach (var c in colliders.ToArray()) if (c.Live && c.Raycast(ray, out var h, maxDistance) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
            return any;
        }
        // The first collider in the mask that the capsule meets along the way; ones it already touches are left out, as in Unity.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = default; bool any = false; direction = direction.normalized;
            foreach (var c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Sphere and mesh colliders keep the base Distance of float.MaxValue, so this cast
                // never reports them, unlike Unity. The query argument is ignored.
                float start = c.Distance(point1, point2, out _, out _, maxDistance + radius) - radius;
                if (start <= 0 || start > maxDistance) continue;
                float Gap(float s) => c.Distance(point1 + direction * s, point2 + direction * s, out _, out _) - radius;
                float closest = Minimize(Gap, 0, maxDistance); if (Gap(closest) > 0) continue;
                float lo = 0, hi = closest; for (int i = 0; i < 40; i++) { float mid = (lo + hi) / 2; if (Gap(mid) > 0) lo = mid; else hi = mid; }
                if (any && lo >= hit.distance) continue;
                c.Distance(point1 + direction * lo, point2 + direction * lo, out var onSegment, out var onCollider);
                hit = new RaycastHit { distance = lo, point = onCollider, normal = (onSegment - onCollider).normalized, collider = c }; any = true;
            }
            return any;
        }
        /// <summary>
        /// Empty here because the queries read each Transform when they run, whereas Unity's
        /// SyncTransforms pushes pending Transform changes into the physics scene.
        /// </summary>
        public static void SyncTransforms() { }
        // Minimum of a convex function on [lo, hi].
        internal static float Minimize(System.Func<float, float> f, float lo, float hi)
        {
            for (int i = 0; i < 40; i++) { float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3; if (f(a) <= f(b)) hi = b; else lo = a; }
            return (lo + hi) / 2;
        }
    }
}
