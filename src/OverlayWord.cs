using System;

/// <summary>
/// One word of a text trigger: the text and how much longer or shorter than usual it stays.
/// </summary>
[Serializable]
public class OverlayWord
{
    public string word;
    public float durationScale = 1f;
}
