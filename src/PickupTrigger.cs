using NodeCanvas;
using UnityEngine;

/// <summary>
/// Sits on a pickup and lets a level timeline wait until a hand has taken that pickup.
/// </summary>
public class PickupTrigger : MonoBehaviour, LevelTimeline.ILevelTimelineCheckable
{
    private bool pickedUp;

    private void OnPickupMessage()
    {
        pickedUp = true;
    }

    public Status CheckStatus()
    {
        return pickedUp ? Status.Success : Status.Running;
    }
}
