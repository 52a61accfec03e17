// Stand-in for the Unity UI's graphics (UIBehaviour, Graphic, Text, RawImage, ILayoutElement): state holders, nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        protected Material m_Material;
        Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material defaultMaterial => s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic, ILayoutElement
    {
        protected string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        // Sizes measured as if each character were half the font size wide and each line one font size high.
        string[] Lines => Regex.Replace(m_Text, "<[^>]*>", "").Split('\n');
        public virtual float preferredWidth
        {
            get { int n = 0; foreach (var l in Lines) n = Mathf.Max(n, l.Length); return n * fontSize * 0.5f; }
        }
        public virtual float preferredHeight => Lines.Length * fontSize;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Texture mainTexture => texture;
    }
}
