// Stand-in for the Typogenic text asset (TypogenicText, TypogenicFont, TTextAlignment): keeps text,
// font and alignment; RebuildMesh builds no glyphs and only measures the text as fixed-width
// characters (0.6 x Size wide, Size + Leading per line) into Width and Height.
using UnityEngine;

public enum TTextAlignment { Center = 1 }

public class TypogenicFont : ScriptableObject
{
    public Material material;
}

public class TypogenicText : MonoBehaviour
{
    public TypogenicFont Font;
    public string Text = "";
    public float Size = 16f, Leading;
    public TTextAlignment Alignment;
    public float Width { get; private set; }
    public float Height { get; private set; }

    public void RebuildMesh()
    {
        var lines = (Text ?? "").Split('\n');
        int longest = 0;
        foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
        Width = longest * Size * 0.6f;
        Height = lines.Length * Size + (lines.Length - 1) * Leading;
    }
}
