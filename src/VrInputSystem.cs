using System;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

/// <summary>
/// Hand input, read through the touch controller that each hand uses for the detected headset.
/// Readings are taken once a frame per controller; Down and Up compare them with the reading taken
/// the last time that controller was asked for. AnyController takes the stronger of the two hands.
/// </summary>
public static class VrInputSystem
{
    /// <summary>
    /// Trigger and grip count as pressed from this reading up.
    /// </summary>
    private const float PressThreshold = 0.9f;
    private const int ButtonCount = 3;

    private class ControllerInput
    {
        public int frame = -1;
        public float trigger, grip, lastTrigger, lastGrip;
        public bool[] buttons = new bool[ButtonCount], lastButtons = new bool[ButtonCount];
    }

    private static readonly Dictionary<Controller, ControllerInput> inputs = new Dictionary<Controller, ControllerInput>();

    public static float GetTrigger(Controller controller)
    {
        return Read(controller).trigger;
    }

    public static float GetGrip(Controller controller)
    {
        return Read(controller).grip;
    }

    public static bool GetTriggerDown(Controller controller)
    {
        ControllerInput input = Read(controller);
        return input.trigger >= PressThreshold && input.lastTrigger < PressThreshold;
    }

    public static bool GetTriggerUp(Controller controller)
    {
        ControllerInput input = Read(controller);
        return input.trigger < PressThreshold && input.lastTrigger >= PressThreshold;
    }

    public static bool GetGripDown(Controller controller)
    {
        ControllerInput input = Read(controller);
        return input.grip >= PressThreshold && input.lastGrip < PressThreshold;
    }

    public static bool GetGripUp(Controller controller)
    {
        ControllerInput input = Read(controller);
        return input.grip < PressThreshold && input.lastGrip >= PressThreshold;
    }

    /// <summary>
    /// Button ids as the touch controllers number them: 0 system, 1 pad or lower face button, 2 menu
    /// or upper face button.
    /// </summary>
    public static bool GetButton(Controller controller, int buttonId)
    {
        return Read(controller).buttons[buttonId];
    }

    /// <summary>
    /// SteamVR button names mapped onto the touch controllers' ids; other buttons never report.
    /// </summary>
    public static bool GetButtonUp(Controller controller, EVRButtonId button)
    {
        int buttonId = button == EVRButtonId.k_EButton_System ? 0 : button == EVRButtonId.k_EButton_Axis0 ? 1 : button == EVRButtonId.k_EButton_ApplicationMenu ? 2 : -1;
        ControllerInput input = Read(controller);
        return buttonId >= 0 && !input.buttons[buttonId] && input.lastButtons[buttonId];
    }

    private static ControllerInput Read(Controller controller)
    {
        ControllerInput input;
        if (!inputs.TryGetValue(controller, out input))
        {
            input = new ControllerInput();
            inputs.Add(controller, input);
        }
        if (input.frame != Time.frameCount)
        {
            input.frame = Time.frameCount;
            input.lastTrigger = input.trigger;
            input.lastGrip = input.grip;
            Array.Copy(input.buttons, input.lastButtons, ButtonCount);
            input.trigger = 0f;
            input.grip = 0f;
            Array.Clear(input.buttons, 0, ButtonCount);
            foreach (TouchController hand in Hands(controller))
            {
                input.trigger = Mathf.Max(input.trigger, hand.GetTrigger());
                input.grip = Mathf.Max(input.grip, hand.GetGrip());
                for (int i = 0; i < ButtonCount; i++)
                {
                    input.buttons[i] |= hand.GetButton(i);
                }
            }
        }
        return input;
    }

    private static IEnumerable<TouchController> Hands(Controller controller)
    {
        VrPlayerAvatar avatar = VrTrackingSystem.Avatar;
        if (controller == Controller.LeftController || controller == Controller.AnyController)
        {
            yield return avatar.LeftController.CurrentController;
        }
        if (controller == Controller.RightController || controller == Controller.AnyController)
        {
            yield return avatar.RightController.CurrentController;
        }
    }
}
