// Stand-in helper for the Unity engine's physics: a collider's world-space shape (point, segment or oriented box,
// grown by a radius) with the closest-point, distance and ray-cast maths the colliders and queries use.
namespace UnityEngine
{
    internal struct Shape
    {
        public int kind; // 0 sphere (a), 1 capsule (a..b), 2 oriented box (centre a, rot, half extents ext)
        public Vector3 a, b, ext;
        public Quaternion rot;
        public float r;

        public Vector3 Center => kind == 1 ? (a + b) * 0.5f : a;

        public Vector3 Core(Vector3 p)
        {
            if (kind == 0) return a;
            if (kind == 1) return OnSegment(a, b, p);
            Vector3 l = Quaternion.Inverse(rot) * (p - a);
            return a + rot * new Vector3(Mathf.Clamp(l.x, -ext.x, ext.x), Mathf.Clamp(l.y, -ext.y, ext.y), Mathf.Clamp(l.z, -ext.z, ext.z));
        }

        public Vector3 Closest(Vector3 p)
        {
            Vector3 q = Core(p), d = p - q;
            float m = d.magnitude;
            return m <= r ? p : q + d * (r / m);
        }

        // Unit direction out of the shape towards p (a face normal when p is inside a box).
        public Vector3 Outward(Vector3 p)
        {
            Vector3 d = p - Core(p);
            if (d.sqrMagnitude > 1e-10f) return d.normalized;
            if (kind != 2) return Vector3.up;
            Vector3 l = Quaternion.Inverse(rot) * (p - a);
            float fx = Mathf.Abs(l.x) / Mathf.Max(ext.x, 1e-6f), fy = Mathf.Abs(l.y) / Mathf.Max(ext.y, 1e-6f), fz = Mathf.Abs(l.z) / Mathf.Max(ext.z, 1e-6f);
            Vector3 n = fx >= fy && fx >= fz ? new Vector3(Mathf.Sign(l.x), 0, 0) : fy >= fz ? new Vector3(0, Mathf.Sign(l.y), 0) : new Vector3(0, 0, Mathf.Sign(l.z));
            return rot * n;
        }

        public void Aabb(out Vector3 min, out Vector3 max)
        {
            Vector3 h;
            if (kind == 2)
            {
                Vector3 x = rot * new Vector3(ext.x, 0, 0), y = rot * new Vector3(0, ext.y, 0), z = rot * new Vector3(0, 0, ext.z);
                h = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
                min = a - h; max = a + h; return;
            }
            h = new Vector3(r, r, r);
            Vector3 e = kind == 1 ? b : a;
            min = Vector3.Min(a, e) - h; max = Vector3.Max(a, e) + h;
        }

        // Distance between the surfaces (<= 0 when touching), by alternating projections between the two convex cores.
        public static float Distance(Shape A, Shape B, out Vector3 pa, out Vector3 pb)
        {
            pa = A.Core(B.Center); pb = B.Core(pa);
            for (int i = 0; i < 32; i++)
            {
                Vector3 na = A.Core(pb), nb = B.Core(na);
                bool done = (na - pa).sqrMagnitude + (nb - pb).sqrMagnitude < 1e-12f;
                pa = na; pb = nb;
                if (done) break;
            }
            return (pa - pb).magnitude - A.r - B.r;
        }

        // First t >= 0 at which a sphere of radius rad moving from o along unit d touches the shape; t = 0 if it starts inside.
        public bool Cast(Vector3 o, Vector3 d, float rad, out float t)
        {
            float R = r + rad;
            if (kind == 0) return RaySphere(o, d, a, R, out t);
            if (kind == 2) return RayBox(Quaternion.Inverse(rot) * (o - a), Quaternion.Inverse(rot) * d, ext + new Vector3(R, R, R), out t);
            t = 0;
            if ((o - OnSegment(a, b, o)).sqrMagnitude <= R * R) return true;
            float best = float.PositiveInfinity, s;
            if (RaySphere(o, d, a, R, out s)) best = s;
            if (RaySphere(o, d, b, R, out s) && s < best) best = s;
            Vector3 u = b - a;
            float L = u.magnitude;
            if (L > 1e-6f)
            {
                u /= L;
                Vector3 m = o - a, dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - R * R, disc = qb * qb - qa * qc;
                if (qa > 1e-10f && disc >= 0)
                {
                    s = (-qb - Mathf.Sqrt(disc)) / qa;
                    float along = Vector3.Dot(m + d * s, u);
                    if (s >= 0 && along >= 0 && along <= L && s < best) best = s;
                }
            }
            t = best;
            return best < float.PositiveInfinity;
        }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float R, out float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - R * R;
            t = 0;
            if (q <= 0) return true;
            float disc = b * b - q;
            if (b > 0 || disc < 0) return false;
            t = -b - Mathf.Sqrt(disc);
            return true;
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 e, out float t)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            t = 0;
            if (!Slab(o.x, d.x, e.x, ref tmin, ref tmax) || !Slab(o.y, d.y, e.y, ref tmin, ref tmax) || !Slab(o.z, d.z, e.z, ref tmin, ref tmax)) return false;
            t = tmin;
            return true;
        }

        static bool Slab(float o, float d, float e, ref float tmin, ref float tmax)
        {
            if (Mathf.Abs(d) < 1e-9f) return Mathf.Abs(o) <= e;
            float t1 = (-e - o) / d, t2 = (e - o) / d;
            if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
            tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
            return tmin <= tmax;
        }
    }
}
