/*
 * Two overlay delta modes, normal and unscaled, Normal being zero.
 */
using UnityEngine;

public enum OverlayDelta
{
    Normal,
    Unscaled
};
