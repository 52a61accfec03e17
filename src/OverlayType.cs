/*
 * Overlay content kinds: text, image, movie, or TextMeshPro text.
 */
using UnityEngine;

public enum OverlayType
{
    Text,
    Image,
    Movie,
    TextMeshPro
}
