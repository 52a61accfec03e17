// Stand-in for the Unity engine's text components TextMesh and GUIText, and Font: they keep their settings; nothing draws.
namespace UnityEngine
{
    public class Font : Object
    {
        Material mat;
        public Font() { }
        // A font asset always comes with its material.
        public Material material { get { return mat ?? (mat = new Material(Shader.Find("GUI/Text Shader")) { name = name }); } set { mat = value; } }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;

        // Laid out with a fixed advance: each character 0.6 of the font size wide, each line 1.15 high (size 0 means 16).
        public Rect GetScreenRect()
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            float size = fontSize > 0 ? fontSize : 16f;
            float w = longest * size * 0.6f, h = lines.Length * size * 1.15f;
            Vector3 p = transform.position;
            int a = (int)anchor;
            float x = p.x * Screen.width - w * (a % 3) * 0.5f;
            float y = p.y * Screen.height - h * (2 - a / 3) * 0.5f;
            return new Rect(x, y, w, h);
        }
    }
}
