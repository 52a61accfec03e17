using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrambles the UI text on its object: FadeIn 1 shows the text as it is, and lower values replace
/// the text's last characters with random glyphs (0 scrambles every character). Spaces and line
/// breaks stay, so the text keeps its shape.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextScrambler : MonoBehaviour
{
    private const string Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789#%&*+=?<>/";

    private Text text;
    private string original;
    private string glyphs;
    private float fadeIn = 1f;

    public float FadeIn
    {
        get { return fadeIn; }
        set
        {
            fadeIn = Mathf.Clamp01(value);
            Apply();
        }
    }

    /// <summary>
    /// Picks new random glyphs for the scrambled characters.
    /// </summary>
    public void ResetState()
    {
        Prepare();
        StringBuilder builder = new StringBuilder(original.Length);
        for (int i = 0; i < original.Length; i++)
        {
            builder.Append(char.IsWhiteSpace(original[i]) ? original[i] : Glyphs[Random.Range(0, Glyphs.Length)]);
        }
        glyphs = builder.ToString();
        Apply();
    }

    private void Prepare()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
            original = text.text;
        }
    }

    private void Apply()
    {
        Prepare();
        if (glyphs == null)
        {
            ResetState();
            return;
        }
        int shown = Mathf.RoundToInt(fadeIn * original.Length);
        text.text = original.Substring(0, shown) + glyphs.Substring(shown);
    }
}
