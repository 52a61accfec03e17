/*
 * Overlay callback drawers: none, or a screen blit.
 */
using UnityEngine;

public enum OverlayCallbackDrawer
{
    None,
    BlitScreen
};
