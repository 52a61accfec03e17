// Stand-in for the Unity engine's Graphics, Screen, QualitySettings, Gizmos, Event and GUIStyle: settings are kept, drawing calls do nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public static class QualitySettings
    {
        // The game's quality levels, as SHQualitySettings expects them; the middle one is in use.
        public static string[] names { get { return new[] { "LowEnd", "HighEnd", "XboxOne" }; } }
        public static int GetQualityLevel() { return 1; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public sealed class Event
    {
        // Outside OnGUI there is no current event, and OnGUI is never called.
        public static Event current { get { return null; } }
        public EventType type { get; set; }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
    }
}
