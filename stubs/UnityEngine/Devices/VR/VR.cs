// Stand-in for the Unity engine's UnityEngine.VR (VRSettings, VRDevice, InputTracking, VRNode): no headset is
// read; the values are the ones the host or a test sets (none loaded, zero pose at first).
namespace UnityEngine.VR
{
    public enum VRNode { Head = 3 }

    public static class VRSettings
    {
        // Settable by the host or a test (the engine sets it from the loaded VR SDK).
        public static string loadedDeviceName { get; set; } = "";
        public static float renderScale { get; set; } = 1f;
    }

    public static class VRDevice
    {
        // Settable by the host or a test.
        public static string model { get; set; } = "";
        public static float refreshRate { get; set; }
    }

    public static class InputTracking
    {
        static Vector3 position;
        static Quaternion rotation = Quaternion.identity;

        // Stand-in setter: the tracked pose of the head (the only node the code reads), as the device would report it.
        public static void SetLocal(VRNode node, Vector3 position, Quaternion rotation)
        {
            InputTracking.position = position;
            InputTracking.rotation = rotation;
        }

        public static Vector3 GetLocalPosition(VRNode node) => position;
        public static Quaternion GetLocalRotation(VRNode node) => rotation;
    }
}
