// Stand-in for the Unity engine's Physics, RaycastHit, Collision, ContactPoint and QueryTriggerInteraction: queries
// test the enabled colliders of active GameObjects; each fixed step moves the rigidbodies and sends OnTrigger*/OnCollision*.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's Collide value, and UseGlobal always lets queries hit triggers here, whereas
    /// Unity's follows Physics.queriesHitTriggers.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        internal Collision(Collider self, Collider other, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.contacts = contacts;
            relativeVelocity = Physics.VelocityOf(other) - Physics.VelocityOf(self);
        }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        const float Inf = float.PositiveInfinity;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray.origin, ray.direction, 0, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>
        /// Hits come back sorted nearest first here; Unity's RaycastAll gives them in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray.origin, ray.direction, 0, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(start, end - start, 0, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            return found.ToArray();
        }

        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        static List<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore))
                    list.Add(c);
            return list;
        }

        static List<RaycastHit> CastAll(Vector3 o, Vector3 dir, float radius, float max, int mask, QueryTriggerInteraction q, bool startInside)
        {
            var hits = new List<RaycastHit>();
            if (dir.sqrMagnitude < 1e-12f) return hits;
            dir = dir.normalized;
            foreach (Collider c in Candidates(mask, q))
                if (c.Cast(o, dir, radius, max, startInside, out RaycastHit h)) hits.Add(h);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static bool First(Vector3 o, Vector3 dir, float radius, float max, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            List<RaycastHit> hits = CastAll(o, dir, radius, max, mask, q, false);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        internal static Vector3 VelocityOf(Collider c)
        {
            Rigidbody rb = c != null ? c.attachedRigidbody : null;
            return rb != null ? rb.velocity : Vector3.zero;
        }

        // ---- the fixed step ----

        struct Entry { public Collider c; public Shape s; public Vector3 min, max; public Rigidbody rb; public bool dyn; }
        struct Contact { public Collider a, b; public bool trigger; public Vector3 point, normal; } // normal points from b to a

        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
        static readonly Dictionary<Rigidbody, List<Vector3>> blocked = new Dictionary<Rigidbody, List<Vector3>>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.PhysicsStep += Step;

        static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!rb.gameObject.activeInHierarchy) continue;
                ConstantForce cf = rb.GetComponent<ConstantForce>();
                if (cf != null && cf.enabled) rb.AddForce(cf.force);
                blocked.TryGetValue(rb, out List<Vector3> normals);
                rb.Integrate(dt, normals);
            }
            blocked.Clear();

            var live = new List<Entry>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                var e = new Entry { c = c, s = c.GetShape(), rb = c.attachedRigidbody };
                e.dyn = e.rb != null && !e.rb.isKinematic;
                e.s.Aabb(out e.min, out e.max);
                live.Add(e);
            }

            var found = new List<Contact>();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Entry A = live[i], B = live[j];
                    if ((A.rb == null && B.rb == null) || A.rb == B.rb) continue;
                    bool trigger = A.c.isTrigger || B.c.isTrigger;
                    if (!trigger && !A.dyn && !B.dyn) continue;
                    if (A.max.x < B.min.x || B.max.x < A.min.x || A.max.y < B.min.y || B.max.y < A.min.y || A.max.z < B.min.z || B.max.z < A.min.z) continue;
                    if (ignored.Contains((A.c, B.c)) || Shape.Distance(A.s, B.s, out Vector3 pa, out Vector3 pb) > 1e-4f) continue;
                    // Cores overlapping (box in box): take the normal off the larger shape's face.
                    bool apart = (pa - pb).sqrMagnitude > 1e-10f;
                    Vector3 n = apart ? (pa - pb).normalized : (B.max - B.min).sqrMagnitude >= (A.max - A.min).sqrMagnitude ? B.s.Outward(A.s.Center) : -A.s.Outward(B.s.Center);
                    // Each touching pair gets a single contact point here; Unity may report
                    // several for one collision.
                    found.Add(new Contact { a = A.c, b = B.c, trigger = trigger, point = apart ? pb + n * B.s.r : pa, normal = n });
                    now[Key(A.c, B.c)] = trigger;
                    if (trigger) continue;
                    if (A.dyn && !B.dyn) Block(A.rb, n);
                    if (B.dyn && !A.dyn) Block(B.rb, -n);
                }

            var before = touching;
            touching = now;
            foreach (Contact k in found)
            {
                string phase = before.ContainsKey(Key(k.a, k.b)) ? "Stay" : "Enter";
                Send(k.a, k.b, k.trigger, phase, new[] { new ContactPoint(k.point, k.normal) });
                Send(k.b, k.a, k.trigger, phase, new[] { new ContactPoint(k.point, -k.normal) });
            }
            foreach (var old in before)
            {
                (Collider a, Collider b) = old.Key;
                if (now.ContainsKey(old.Key) || !Alive(a) || !Alive(b)) continue;
                Send(a, b, old.Value, "Exit", new ContactPoint[0]);
                Send(b, a, old.Value, "Exit", new ContactPoint[0]);
            }
            ignored.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static void Block(Rigidbody rb, Vector3 n)
        {
            if (!blocked.TryGetValue(rb, out List<Vector3> list)) blocked[rb] = list = new List<Vector3>();
            list.Add(n);
        }

        static void Send(Collider self, Collider other, bool trigger, string phase, ContactPoint[] contacts)
        {
            if (self == null || other == null) return;
            object arg = trigger ? other : new Collision(self, other, contacts);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
