/*
 * Adapts a SteamVR tracked controller to the TouchController calls. Grip and trigger are digital
 * and return only 0 or 1. Button ids 0, 1 and 2 map to the steam, pad and menu presses. Index
 * exposes the device index that VrHapticSystem uses for pulses.
 */
using UnityEngine;

public class ViveTouchController : TouchController
{
    [SerializeField]
    private SteamVR_TrackedController steamControllerInput;

    public float minGripFlex = 0.11f;

    void Awake()
    {
        // steamControllerInput must be assigned in the inspector, or this line throws on Awake.
        steamControllerInput.MenuButtonClicked += MenuButtonClicked;
    }

    void MenuButtonClicked(object sender, ClickedEventArgs e)
    {
    }

    public override float GetGrip()
    {
        return steamControllerInput.gripped?1:0;
    }

    public override float GetTrigger()
    {
        return steamControllerInput.triggerPressed?1:0;
    }

    public override bool GetButton(int buttonId)
    {
        if (buttonId == 2)
        {
            return steamControllerInput.menuPressed;
        }
        else if (buttonId == 1)
        {
            return steamControllerInput.padPressed;
        }
        else if (buttonId == 0)
        {
            return steamControllerInput.steamPressed;
        }

        return false;
    }

    public uint Index
    {
        // VrHapticSystem passes this index to SteamVR_Controller.Input to send haptic pulses.
        get { return steamControllerInput.controllerIndex; }
    }

}
