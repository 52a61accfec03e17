// Stand-ins for the SteamVR Unity plugin: SteamVR, SteamVR_Controller (devices whose state a test sets
// through Input(i).state; haptic pulses kept on the device), SteamVR_TrackedController (public
// button flags a test sets), SteamVR_ControllerManager, SteamVR_Camera and SteamVR_Utils.RigidTransform.
using System;
using UnityEngine;
using Valve.VR;

public class SteamVR
{
    public static SteamVR instance { get; } = new SteamVR();
    public string hmd_ModelNumber = "Vive MV", hmd_TrackingSystemName = "lighthouse";
}

public class SteamVR_Controller
{
    public class Device
    {
        public readonly uint index;
        public bool connected, hasTracking, outOfRange;
        public VRControllerState_t state, prevState;
        public ushort lastHapticPulseDuration;
        public EVRButtonId lastHapticPulseButton;
        public int hapticPulseCount;

        public Device(uint i) { index = i; connected = hasTracking = i < 3; }

        public VRControllerState_t GetState() => state;
        public VRControllerState_t GetPrevState() => prevState;
        static ulong Mask(EVRButtonId b) => 1UL << (int)b;
        public bool GetPress(EVRButtonId buttonId) => (state.ulButtonPressed & Mask(buttonId)) != 0;
        public bool GetPressDown(EVRButtonId buttonId) => GetPress(buttonId) && (prevState.ulButtonPressed & Mask(buttonId)) == 0;
        public bool GetPressUp(EVRButtonId buttonId) => !GetPress(buttonId) && (prevState.ulButtonPressed & Mask(buttonId)) != 0;

        // Test helper: presses or releases a button in the current state.
        public void SetPress(EVRButtonId buttonId, bool pressed)
        {
            if (pressed) state.ulButtonPressed |= Mask(buttonId); else state.ulButtonPressed &= ~Mask(buttonId);
        }

        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0)
        {
            lastHapticPulseDuration = durationMicroSec; lastHapticPulseButton = buttonId; hapticPulseCount++;
        }
    }

    static readonly Device[] devices = new Device[OpenVR.k_unMaxTrackedDeviceCount];

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        Engine.FrameEnd += () => { foreach (var d in devices) if (d != null) d.prevState = d.state; };
    }

    public static Device Input(int deviceIndex) => devices[deviceIndex] ??= new Device((uint)deviceIndex);
}

public class SteamVR_TrackedController : MonoBehaviour
{
    // The game declares its own ClickedEventArgs/ClickedEventHandler (src/ClickedEventArgs.cs), which a
    // library assembly cannot name, so the event accepts any handler through += and -=.
    public struct ClickEvent
    {
        public Delegate handlers;
        public static ClickEvent operator +(ClickEvent e, Delegate d) => new ClickEvent { handlers = Delegate.Combine(e.handlers, d) };
        public static ClickEvent operator -(ClickEvent e, Delegate d) => new ClickEvent { handlers = Delegate.Remove(e.handlers, d) };
    }

    public uint controllerIndex;
    public bool triggerPressed, steamPressed, menuPressed, padPressed, padTouched, gripped;
    public ClickEvent MenuButtonClicked;
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public GameObject left, right;
    public GameObject[] objects = new GameObject[0];

    public void UpdateTargets() { objects = new[] { left, right }; }
    public void Refresh() { }
}

public class SteamVR_Camera : MonoBehaviour { }

public class SteamVR_Utils
{
    public struct RigidTransform
    {
        public Vector3 pos;
        public Quaternion rot;

        // OpenVR's right-handed 3x4 pose turned into Unity's left-handed position and rotation.
        public RigidTransform(HmdMatrix34_t pose)
        {
            pos = new Vector3(pose.m3, pose.m7, -pose.m11);
            var forward = new Vector3(-pose.m2, -pose.m6, pose.m10);
            var up = new Vector3(pose.m1, pose.m5, -pose.m9);
            rot = forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, up);
        }
    }
}
