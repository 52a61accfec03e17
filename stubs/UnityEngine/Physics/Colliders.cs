// Stand-in for the Unity engine's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and
// PhysicMaterial: world-space shapes from the transform (position, rotation, lossy scale) that queries and contacts test.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// Reads and writes the shared material itself, whereas Unity duplicates a shared material
        /// for this collider when this property is used.
        /// </summary>
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Shape GetShape();

        public Vector3 ClosestPoint(Vector3 position) => GetShape().Closest(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray.origin, ray.direction.normalized, 0, maxDistance, false, out hitInfo);

        // A ray (radius 0) or a swept sphere; a start inside the collider counts only when startInside.
        internal bool Cast(Vector3 o, Vector3 d, float radius, float maxDistance, bool startInside, out RaycastHit hit)
        {
            hit = default;
            Shape s = GetShape();
            if (!s.Cast(o, d, radius, out float t) || t > maxDistance || (t <= 0 && !startInside)) return false;
            Vector3 c = o + d * t;
            hit.point = radius > 0 ? s.Closest(c) : c;
            hit.normal = t <= 0 ? -d : s.Outward(c);
            hit.distance = t;
            hit.m_Collider = this;
            return true;
        }

        internal static Shape Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            return new Shape { kind = 2, a = t.TransformPoint(center), rot = t.rotation, ext = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Shape GetShape() => Box(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape { kind = 0, a = transform.TransformPoint(center), r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Mathf.Max(sy, sz) : direction == 2 ? Mathf.Max(sx, sy) : Mathf.Max(sx, sz);
            float r = radius * across, half = Mathf.Max(height * along * 0.5f - r, 0);
            Vector3 c = transform.TransformPoint(center), w = transform.rotation * axis * half;
            return new Shape { kind = 1, a = c - w, b = c + w, r = r };
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        /// <summary>
        /// Tests only the mesh's bounding box, not its triangles or convex hull as Unity does; with
        /// no mesh it is a zero-size box at the transform.
        /// </summary>
        internal override Shape GetShape()
        {
            if (sharedMesh == null) return Box(transform, Vector3.zero, Vector3.zero);
            Bounds b = sharedMesh.bounds;
            return Box(transform, b.center, b.size);
        }
    }

    public class PhysicMaterial : Object { }
}
