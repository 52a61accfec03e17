/*
 * Holds the player's headset and two hand controllers, which are handed in through Initialize. It
 * exposes their transforms and offers switches that act on both hands at once. Every getter reads
 * fields set by Initialize, so nothing here is usable before that call.
 */
using DG.Tweening;
using UnityEngine;

public class VrPlayerAvatar : MonoBehaviour
{

    public VrHandController handPrefab;
    public VrHmdController hmdPrefab;

    private VrHmdController hmdController;
    private VrHandController leftHandController;
    private VrHandController rightHandController;

    public Transform basePivot;

    public Transform LeftHand
    {
        get
        {
            // Resolves through CurrentController on each call, so it follows the model that the
            // hand's Init kept for the platform.
            return leftHandController.CurrentController.transform;
        }
    }

    public Transform RightHand
    {
        get
        {
            return rightHandController.CurrentController.transform;
        }
    }

    public Transform Head
    {
        get
        {
            return hmdController.transform;
        }
    }

    public VrHandController LeftController
    {
        get
        {
            return leftHandController;
        }
    }
    public VrHandController RightController
    {
        get
        {
            return rightHandController;
        }
    }
    public VrHmdController HmdController
    {
        get
        {
            return hmdController;
        }
    }

    public void Initialize(VrHandController leftHandController, VrHandController rightHandController, VrHmdController hmdController)
    {
        this.leftHandController = leftHandController;
        this.rightHandController = rightHandController;
        this.hmdController = hmdController;
    }
    /// <summary>
    /// Visibility is set on each hand's current controller model only.
    /// </summary>
    public void SetVisibile(bool visible)
    {
        LeftController.CurrentController.SetHandVisibility(visible);
        RightController.CurrentController.SetHandVisibility(visible);
    }
    /// <summary>
    /// Sets only the isActive flag that InteractionReady reads; the hand actions are untouched.
    /// </summary>
    public void SetInteractive(bool enabled)
    {
        LeftController.isActive = enabled;
        RightController.isActive = enabled;
    }
}
