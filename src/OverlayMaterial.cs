/*
 * Overlay material modes, where Gama is an alias with the same value as Default.
 */
using UnityEngine;

public enum OverlayMaterial
{
    Default,
    Transparent,
    Add,
    Multiply,
    Blur,
    Bloom,
    Custom,
    Gama = Default,
}
