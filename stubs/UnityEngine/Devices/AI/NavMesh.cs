// Stand-in for the Unity engine's NavMesh queries: the whole world is walkable and open, so points sample
// to themselves and paths are straight lines.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static NavMeshTriangulation triangulation = new NavMeshTriangulation { vertices = new Vector3[0] };

        // Stand-in setter: the walkable area CalculateTriangulation reports (empty at first; only its vertices are kept).
        public static void SetTriangulation(Vector3[] vertices, int[] indices)
        {
            triangulation = new NavMeshTriangulation { vertices = vertices };
        }

        public static NavMeshTriangulation CalculateTriangulation() => triangulation;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition };
            return false;
        }
    }
}
