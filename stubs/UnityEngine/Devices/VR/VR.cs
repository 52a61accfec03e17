// Stand-in for the Unity engine's UnityEngine.VR (VRSettings, VRDevice, InputTracking, VRNode): no headset is
// read; the values are the ones the host or a test sets (none loaded, zero pose at first).
namespace UnityEngine.VR
{
    public enum VRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand, GameController, TrackingReference, HardwareTracker }

    public static class VRSettings
    {
        // Settable by the host or a test (the engine sets it from the loaded VR SDK).
        public static string loadedDeviceName { get; set; } = "";
        public static bool enabled { get; set; }
        public static float renderScale { get; set; } = 1f;
    }

    public static class VRDevice
    {
        // Settable by the host or a test.
        public static bool isPresent { get; set; }
        public static string model { get; set; } = "";
        public static float refreshRate { get; set; }
    }

    public static class InputTracking
    {
        static readonly Vector3[] positions = new Vector3[9];
        static readonly Quaternion[] rotations = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity,
            Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };

        // Stand-in setter: the tracked pose of a node, as the device would report it.
        public static void SetLocal(VRNode node, Vector3 position, Quaternion rotation)
        {
            positions[(int)node] = position;
            rotations[(int)node] = rotation;
        }

        public static Vector3 GetLocalPosition(VRNode node) => positions[(int)node];
        public static Quaternion GetLocalRotation(VRNode node) => rotations[(int)node];
        public static void Recenter() { }
    }
}
