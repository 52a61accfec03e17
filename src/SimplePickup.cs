using UnityEngine;

/// <summary>
/// A plain item held as it is, with no weapon behind it. It glows (_Focus) in each frame that a
/// hand is in reach of it and asks for the highlight.
/// </summary>
public class SimplePickup : Pickup
{
    /// <summary>
    /// Set by a hand in reach for the current frame; LateUpdate shows it, then clears it.
    /// </summary>
    [HideInInspector]
    public bool hoverDesiredState;

    private Renderer[] renderers;
    private float shownFocus = -1f;

    public override void Awake()
    {
        base.Awake();
        renderers = GetComponentsInChildren<Renderer>();
    }

    public override void AvailablePickupEffectFadeIn()
    {
        hoverDesiredState = true;
    }

    public override void OnPickup(TouchController controller)
    {
        base.OnPickup(controller);
        OnPickup();
    }

    /// <summary>
    /// Runs once the hand holds the item.
    /// </summary>
    public virtual void OnPickup()
    {
        hoverDesiredState = false;
    }

    /// <summary>
    /// The materials are written only when the highlight changes.
    /// </summary>
    public virtual void LateUpdate()
    {
        float focus = hoverDesiredState ? 1f : 0f;
        if (focus != shownFocus && renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                {
                    renderers[i].material.SetFloat("_Focus", focus);
                }
            }
            shownFocus = focus;
        }
        hoverDesiredState = false;
    }
}
