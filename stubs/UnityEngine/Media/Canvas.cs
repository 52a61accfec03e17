// Stand-in for the Unity engine's Canvas and RenderMode: settings kept, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }
}
