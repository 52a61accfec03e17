// Stand-in for the Unity engine's Rigidbody (+ its enums) and ConstantForce: forces change velocity at the next
// fixed step, where the body moves by its velocity and gravity with drag; no inertia tensor (inertia taken as mass).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    /// <summary>
    /// Has no Extrapolate member, unlike Unity's RigidbodyInterpolation.
    /// </summary>
    public enum RigidbodyInterpolation { None, Interpolate }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// There are no None or FreezeAll members, unlike Unity, so "no constraints" is plain 0
        /// here.
        /// </summary>
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public int solverIterations { get; set; } = 6;
        /// <summary>
        /// Starts at zero, the transform's origin, and this class never works it out from
        /// colliders, unlike Unity, which derives it from the attached colliders until it is set.
        /// </summary>
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        Vector3 _dv, _dw; // velocity changes waiting for the next fixed step

        static Vector3 Change(Vector3 f, ForceMode mode, float m, float dt) =>
            mode == ForceMode.Force ? f * (dt / m) : mode == ForceMode.Acceleration ? f * dt : mode == ForceMode.Impulse ? f / m : f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => _dv += Change(force, mode, mass, Time.fixedDeltaTime);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => _dw += Change(torque, mode, mass, Time.fixedDeltaTime);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = worldCenterOfMass;
            float dist = Vector3.Distance(c, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * (explosionRadius > 0 ? explosionForce * (1 - dist / explosionRadius) : explosionForce), mode);
        }

        // One fixed step of motion; blocked holds the normals of static solids touched at the last step.
        internal void Integrate(float dt, System.Collections.Generic.List<Vector3> blocked)
        {
            Vector3 v = velocity + _dv, w = angularVelocity + _dw;
            _dv = _dw = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            // Contacts only strip the part of the velocity that points into each touched static
            // solid, with no bounce or friction, unlike Unity's solver, which applies the physic
            // materials of the colliders involved.
            if (blocked != null)
                foreach (Vector3 n in blocked)
                {
                    float into = Vector3.Dot(v, n);
                    if (into < 0) v -= n * into;
                }
            RigidbodyConstraints k = constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            velocity = v;
            angularVelocity = w;
            transform.position += v * dt;
            if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }

    public class ConstantForce : Behaviour
    {
        /// <summary>
        /// Only force exists here; Unity's ConstantForce also has relativeForce, torque and
        /// relativeTorque.
        /// </summary>
        public Vector3 force { get; set; }
    }
}
