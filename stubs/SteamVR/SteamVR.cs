// Stand-ins for the SteamVR Unity plugin: SteamVR, SteamVR_Controller (devices whose state a test sets
// through Input(i).state; haptic pulses counted on the device), SteamVR_TrackedController (public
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
        public bool connected, hasTracking, outOfRange;
        public VRControllerState_t state, prevState;
        public int hapticPulseCount;

        public Device(uint i) { connected = hasTracking = i < 3; }

        public VRControllerState_t GetState() => state;
        public VRControllerState_t GetPrevState() => prevState;
        static ulong Mask(EVRButtonId b) => 1UL << (int)b;
        public bool GetPress(EVRButtonId buttonId) => (state.ulButtonPressed & Mask(buttonId)) != 0;
        public bool GetPressDown(EVRButtonId buttonId) => GetPress(buttonId) && (prevState.ulButtonPressed & Mask(buttonId)) == 0;

        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0)
        {
            hapticPulseCount++;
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
    // library assembly cannot name, so the event accepts any handler through +=.
    public struct ClickEvent
    {
        public Delegate handlers;
        public static ClickEvent operator +(ClickEvent e, Delegate d) => new ClickEvent { handlers = Delegate.Combine(e.handlers, d) };
    }

    public uint controllerIndex;
    public bool triggerPressed, steamPressed, menuPressed, padPressed, gripped;
    public ClickEvent MenuButtonClicked;
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public GameObject left, right;

    public void UpdateTargets() { }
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
