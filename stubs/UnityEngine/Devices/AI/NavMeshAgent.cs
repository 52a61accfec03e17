// Stand-in for the Unity engine's NavMeshAgent: walks in a straight line to its destination at its speed in
// game time, turning to face its way if updateRotation.
using System.Runtime.CompilerServices;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool isStopped;
        public int areaMask = NavMesh.AllAreas;
        public Vector3 velocity;
        public Vector3 desiredVelocity { get; private set; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false here, because SetDestination takes effect at once. In Unity a path can
        /// still be pending for a while after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => true;
        Vector3 dest;

        public Vector3 destination { get => dest; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, dest) : 0f;

        public bool SetDestination(Vector3 target) { dest = target; hasPath = true; return true; }
        public void ResetPath() { hasPath = false; velocity = desiredVelocity = Vector3.zero; }
        public void Stop() { isStopped = true; velocity = desiredVelocity = Vector3.zero; }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);

        // The open world never stops the walk: the point maxDistance along the way (or its end), false.
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            Vector3 pos = transform.position, to = hasPath ? dest - pos : Vector3.zero;
            float d = Mathf.Min(maxDistance, to.magnitude);
            hit = new NavMeshHit { position = d > 0f ? pos + to.normalized * d : pos };
            return false;
        }

        void Step(float dt)
        {
            if (!hasPath || isStopped) return;
            Vector3 pos = transform.position, to = dest - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 0.001f)) { ResetPath(); return; }
            Vector3 dir = to / dist;
            // Velocity jumps straight to full speed toward the destination on the first step, with
            // no ramp-up, whereas Unity's agent accelerates toward speed by its acceleration
            // setting.
            velocity = desiredVelocity = dir * speed;
            transform.position = pos + dir * Mathf.Min(speed * dt, dist - stoppingDistance);
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            Engine.FrameUpdate += () =>
            {
                float dt = Time.deltaTime;
                foreach (var a in Object.FindObjectsOfType<NavMeshAgent>())
                    if (a.isActiveAndEnabled) a.Step(dt);
            };
        }
    }
}
