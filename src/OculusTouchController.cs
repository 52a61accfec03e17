/*
 * Adapts OVRInput to the game's TouchController calls for Oculus Touch. Grip and trigger read
 * one-dimensional axes on the mask of this hand's controller. Button ids 1 and 2 map to the face
 * buttons of each hand.
 */
using UnityEngine;

public class OculusTouchController : TouchController
{
    /// <summary>
    /// Added to every trigger reading, so the returned trigger ranges from 0.1 to 1.1 instead of 0
    /// to 1.
    /// </summary>
    private const float triggerInterpolationOffset = 0.1f;

    public override float GetGrip()
    {
        // For LTouch and RTouch masks, OVRInput resolves the "Primary" axes to that controller's
        // own trigger, so both hands can use the same axis.
        var gripMask = GetGripAxis(handControl.Controller);

        var controllerMask = GetControllerMask(handControl.Controller);

        return OVRInput.Get(gripMask, controllerMask);
    }

    public override float GetTrigger()
    {
        return OVRInput.Get(GetTriggerAxis(handControl.Controller), GetControllerMask(handControl.Controller)) + triggerInterpolationOffset;
    }

    public override bool GetButton(int buttonId)
    {
        // Left: id 2 is Button.Four and id 1 is Button.Three. Right: id 2 is Button.Two and id 1
        // is Button.One. All are queried on Controller.Active rather than the hand's mask.
        if(handControl.Controller == Controller.LeftController)
        {
            if (buttonId == 2)
            {
                return OVRInput.Get(OVRInput.Button.Four, OVRInput.Controller.Active);
            }
            else if (buttonId == 1)
            {
                return OVRInput.Get(OVRInput.Button.Three, OVRInput.Controller.Active);
            }
        }
        else if (handControl.Controller == Controller.RightController)
        {
            if (buttonId == 2)
            {
                return OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.Active);
            }
            else if (buttonId == 1)
            {
                return OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active);
            }
        }

        // Id 0, other ids and other controller values all read as not pressed.
        return false;
    }

    private OVRInput.Controller GetControllerMask(Controller controller)
    {
        switch (controller)
        {
            case Controller.LeftController:
                return OVRInput.Controller.LTouch;
            case Controller.RightController:
                return OVRInput.Controller.RTouch;
            case Controller.AnyController:
                return OVRInput.Controller.All;
        }
        // Controller values not listed, such as None, map to OVRInput.Controller.None.
        return OVRInput.Controller.None;
    }

    private OVRInput.Axis1D GetGripAxis(Controller controller)
    {
        switch (controller)
        {
            case Controller.LeftController:
                return OVRInput.Axis1D.PrimaryHandTrigger;
            case Controller.RightController:
                return OVRInput.Axis1D.PrimaryHandTrigger;
            default:
                // For AnyController or other values, grip reads the secondary index trigger axis.
                return OVRInput.Axis1D.SecondaryIndexTrigger;
        }
    }

    private OVRInput.Axis1D GetTriggerAxis(Controller controller)
    {
        switch (controller)
        {
            case Controller.LeftController:
                return OVRInput.Axis1D.PrimaryIndexTrigger;
            case Controller.RightController:
                return OVRInput.Axis1D.PrimaryIndexTrigger;
            default:
                return OVRInput.Axis1D.SecondaryIndexTrigger;

        }
    }

    /// <summary>
    /// Button-style masks: left maps to the primary trigger, right to the secondary, and others
    /// fall back to primary.
    /// </summary>
    private OVRInput.Button GetGripMask(Controller controller)
    {
        switch (controller)
        {
            case Controller.LeftController:
                return OVRInput.Button.PrimaryHandTrigger;
            case Controller.RightController:
                return OVRInput.Button.SecondaryHandTrigger;

            default:
                return OVRInput.Button.PrimaryHandTrigger;
        }
    }

    private OVRInput.Button GetTriggerMask(Controller controller)
    {
        switch (controller)
        {
            case Controller.LeftController:
                return OVRInput.Button.PrimaryIndexTrigger;
            case Controller.RightController:
                return OVRInput.Button.SecondaryIndexTrigger;

            default:
                return OVRInput.Button.PrimaryIndexTrigger;


        }
    }


}
