// Stand-in for the Unity engine's NavMeshObstacle and OffMeshLink: components that keep their settings.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform;
        public Transform endTransform;
        public bool biDirectional = true;
        public bool activated = true;
    }
}
