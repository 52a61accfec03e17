// Stand-in for the SteamVR Unity plugin's SteamVR_Events: the NewPoses event, sent once a frame at the frame's end
// (as the plugin's render loop does after it reads the poses) while the OpenVR device is loaded. The poses of the
// tracked devices are all zero, as every device value of the stand-ins is until a test sets it.
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using Valve.VR;

public static class SteamVR_Events
{
    public class Event<T>
    {
        UnityAction<T> listeners;

        public void Listen(UnityAction<T> action) => listeners += action;
        public void Send(T arg) => listeners?.Invoke(arg);
    }

    public static readonly Event<TrackedDevicePose_t[]> NewPoses = new Event<TrackedDevicePose_t[]>();
    static readonly TrackedDevicePose_t[] poses = new TrackedDevicePose_t[OpenVR.k_unMaxTrackedDeviceCount];

    [ModuleInitializer]
    internal static void Hook()
    {
        Engine.FrameEnd += () => { if (UnityEngine.VR.VRSettings.loadedDeviceName == "OpenVR") NewPoses.Send(poses); };
    }
}
