// Stand-in for the Unity engine's NavMeshObstacle and OffMeshLink: components; an OffMeshLink keeps its two ends.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour { }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform;
        public Transform endTransform;
    }
}
