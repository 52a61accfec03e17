// Stand-in for the Oculus Utilities' OVRInput: reads the state a test or the host sets on
// OVRInput.LTouchState / RTouchState (buttons, 1D axes, local pose, connected; all zero at first);
// SetControllerVibration is kept there too. "Down" compares with the previous frame's buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    [Flags]
    public enum Button
    {
        One = 1, Two = 2, Three = 4, Four = 8, Start = 0x100, PrimaryThumbstick = 0x400,
        PrimaryIndexTrigger = 0x2000, PrimaryHandTrigger = 0x4000, SecondaryIndexTrigger = 0x200000, SecondaryHandTrigger = 0x400000
    }

    public enum Axis1D { PrimaryIndexTrigger = 1, SecondaryIndexTrigger = 2, PrimaryHandTrigger = 4 }

    [Flags]
    public enum Controller { None = 0, LTouch = 1, RTouch = 2, Active = unchecked((int)0x80000000), All = ~None }

    public class ControllerState
    {
        public bool connected = true;
        public Button buttons, previousButtons;
        public readonly Dictionary<Axis1D, float> axis1D = new Dictionary<Axis1D, float>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public float vibrationFrequency, vibrationAmplitude;
    }

    public static readonly ControllerState LTouchState = new ControllerState(), RTouchState = new ControllerState();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        Engine.FrameEnd += () => { LTouchState.previousButtons = LTouchState.buttons; RTouchState.previousButtons = RTouchState.buttons; };
    }

    static IEnumerable<ControllerState> In(Controller mask, bool connectedOnly = true)
    {
        // Active selects both Touch controllers in this stub, unlike OVRInput, where Active reads
        // only the controller currently in use.
        bool any = (mask & Controller.Active) != 0;
        if ((any || (mask & Controller.LTouch) != 0) && (LTouchState.connected || !connectedOnly)) yield return LTouchState;
        if ((any || (mask & Controller.RTouch) != 0) && (RTouchState.connected || !connectedOnly)) yield return RTouchState;
    }

    public static bool Get(Button button, Controller controllerMask = Controller.Active)
    {
        foreach (var s in In(controllerMask)) if ((s.buttons & button) != 0) return true;
        return false;
    }

    public static bool GetDown(Button button, Controller controllerMask = Controller.Active)
    {
        foreach (var s in In(controllerMask)) if ((s.buttons & button) != 0 && (s.previousButtons & button) == 0) return true;
        return false;
    }

    public static float Get(Axis1D axis, Controller controllerMask = Controller.Active)
    {
        float v = 0f;
        foreach (var s in In(controllerMask)) if (s.axis1D.TryGetValue(axis, out var a) && Math.Abs(a) > Math.Abs(v)) v = a;
        return v;
    }

    public static Vector3 GetLocalControllerPosition(Controller controllerType)
    {
        foreach (var s in In(controllerType)) return s.localPosition;
        return Vector3.zero;
    }

    public static Quaternion GetLocalControllerRotation(Controller controllerType)
    {
        foreach (var s in In(controllerType)) return s.localRotation;
        return Quaternion.identity;
    }

    public static void SetControllerVibration(float frequency, float amplitude, Controller controllerMask = Controller.Active)
    {
        foreach (var s in In(controllerMask, false)) { s.vibrationFrequency = frequency; s.vibrationAmplitude = amplitude; }
    }

    public static Controller GetConnectedControllers()
    {
        return (LTouchState.connected ? Controller.LTouch : Controller.None) | (RTouchState.connected ? Controller.RTouch : Controller.None);
    }
}
