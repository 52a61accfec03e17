// Stand-ins for the Oculus Utilities' OVRManager, OVRPlugin, OVRHaptics, OVRCameraRig, OVROverlay and
// their small types: plain state holders a test or the host sets (user present, boundary, trackers).
using System;
using UnityEngine;

/// <summary>
/// The getters return fields that the host or a test sets and never query a headset runtime;
/// OVRPlugin takes hand presence from OVRInput's touch states and counts every present node as
/// position-tracked.
/// </summary>
public class OVRManager : MonoBehaviour
{
    public static OVRManager instance { get; private set; }
    public static OVRProfile profile = new OVRProfile();
    public static OVRBoundary boundary = new OVRBoundary();
    public static OVRTracker tracker = new OVRTracker();
    public static event Action VrFocusAcquired;
    public static event Action VrFocusLost;

    public bool isUserPresent = true;

    void Awake() { instance = this; }
}

public class OVRProfile { public float ipd = 0.064f; }

public class OVRBoundary
{
    public enum BoundaryType { OuterBoundary = 1, PlayArea = 256 }

    public bool configured;
    public Vector3 playAreaDimensions, outerBoundaryDimensions;
    public Vector3[] playAreaGeometry = new Vector3[0], outerBoundaryGeometry = new Vector3[0];

    public bool GetConfigured() => configured;
    public Vector3 GetDimensions(BoundaryType boundaryType) => boundaryType == BoundaryType.PlayArea ? playAreaDimensions : outerBoundaryDimensions;
    public Vector3[] GetGeometry(BoundaryType boundaryType) => boundaryType == BoundaryType.PlayArea ? playAreaGeometry : outerBoundaryGeometry;
}

public class OVRTracker
{
    public int count;
    public readonly OVRPose[] poses = new OVRPose[4];

    public bool GetPresent(int tracker) => tracker >= 0 && tracker < count;
    public OVRPose GetPose(int tracker) => poses[tracker];
}

public struct OVRPose
{
    public Vector3 position;
    public Quaternion orientation;
}

public class OVRCameraRig : MonoBehaviour
{
    public Transform trackingSpace, centerEyeAnchor;
}

public class OVROverlay : MonoBehaviour { }

public static class OVRHaptics
{
    /// <summary>
    /// This is empty here, while OVRHaptics.Process sends queued haptic clips to the controllers.
    /// </summary>
    public static void Process() { }
}

public static class OVRPlugin
{
    public enum Node { HandLeft = 3, HandRight = 4, Head = 9 }
    public enum TrackingOrigin { FloorLevel = 1 }

    public static TrackingOrigin trackingOriginType;
    public static bool useIPDInPositionTracking = true;
    public static bool headPresent = true, boundaryVisible;
    public static float appCpuStartToGpuEndTime;

    public static bool SetTrackingOriginType(TrackingOrigin originType) { trackingOriginType = originType; return true; }

    public static bool GetNodePresent(Node nodeId) =>
        nodeId == Node.HandLeft ? OVRInput.LTouchState.connected : nodeId == Node.HandRight ? OVRInput.RTouchState.connected : headPresent;

    public static bool GetNodePositionTracked(Node nodeId) => GetNodePresent(nodeId);
    public static bool GetBoundaryVisible() => boundaryVisible;
    public static float GetAppCpuStartToGpuEndTime() => appCpuStartToGpuEndTime;
}
