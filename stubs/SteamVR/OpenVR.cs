// Stand-in for the OpenVR C# binding (Valve.VR): OpenVR.System/Chaperone/ChaperoneSetup/Settings are
// plain state holders that a test or the host sets (controller roles, play area, bounds, settings).
using System.Collections.Generic;

namespace Valve.VR
{
    /// <summary>
    /// Each struct keeps only the fields this program reads, and each interface is a static object
    /// whose public fields a test sets. Its getters return those fields with success and call no
    /// runtime.
    /// </summary>
    public enum EVRButtonId { k_EButton_System = 0, k_EButton_ApplicationMenu = 1, k_EButton_Grip = 2, k_EButton_Axis0 = 32 }
    public enum ETrackedControllerRole { LeftHand = 1, RightHand = 2 }
    public enum EVRSettingsError { None = 0, UnsetSettingHasNoDefault = 5 }

    public struct HmdVector3_t { public float v0, v2; }
    public struct HmdQuad_t { public HmdVector3_t vCorners0; }
    public struct HmdMatrix34_t { public float m1, m2, m3, m5, m6, m7, m9, m10, m11; }
    public struct TrackedDevicePose_t { public HmdMatrix34_t mDeviceToAbsoluteTracking; }
    public struct VRControllerAxis_t { public float x; }
    public struct VRControllerState_t
    {
        public ulong ulButtonPressed;
        public VRControllerAxis_t rAxis1;
    }

    public class CVRSystem
    {
        public uint leftHandIndex = 1, rightHandIndex = 2;

        public uint GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole unDeviceType) =>
            unDeviceType == ETrackedControllerRole.LeftHand ? leftHandIndex :
            unDeviceType == ETrackedControllerRole.RightHand ? rightHandIndex : OpenVR.k_unTrackedDeviceIndexInvalid;
    }

    public class CVRChaperone
    {
        public bool boundsVisible;
        public float playAreaSizeX, playAreaSizeZ;

        public bool AreBoundsVisible() => boundsVisible;
        /// <summary>
        /// This always returns true here, so no caller sees the failure OpenVR reports when the
        /// play area is not calibrated.
        /// </summary>
        public bool GetPlayAreaSize(ref float pSizeX, ref float pSizeZ) { pSizeX = playAreaSizeX; pSizeZ = playAreaSizeZ; return true; }
    }

    public class CVRChaperoneSetup
    {
        public HmdQuad_t[] liveCollisionBounds = new HmdQuad_t[0];

        public bool GetLiveCollisionBoundsInfo(out HmdQuad_t[] pQuadsBuffer) { pQuadsBuffer = (HmdQuad_t[])liveCollisionBounds.Clone(); return true; }
    }

    public class CVRSettings
    {
        // Keyed by "section/key".
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();

        T Read<T>(string section, string key, ref EVRSettingsError error)
        {
            if (values.TryGetValue(section + "/" + key, out var v) && v is T t) { error = EVRSettingsError.None; return t; }
            error = EVRSettingsError.UnsetSettingHasNoDefault;
            return default;
        }

        public float GetFloat(string pchSection, string pchSettingsKey, ref EVRSettingsError peError) => Read<float>(pchSection, pchSettingsKey, ref peError);
        public bool GetBool(string pchSection, string pchSettingsKey, ref EVRSettingsError peError) => Read<bool>(pchSection, pchSettingsKey, ref peError);
    }

    public class OpenVR
    {
        public const uint k_unTrackedDeviceIndexInvalid = 0xFFFFFFFF;
        public const uint k_unMaxTrackedDeviceCount = 16;
        public const string k_pch_SteamVR_Section = "steamvr";

        public static CVRSystem System { get; } = new CVRSystem();
        public static CVRChaperone Chaperone { get; } = new CVRChaperone();
        public static CVRChaperoneSetup ChaperoneSetup { get; } = new CVRChaperoneSetup();
        public static CVRSettings Settings { get; } = new CVRSettings();
    }
}
