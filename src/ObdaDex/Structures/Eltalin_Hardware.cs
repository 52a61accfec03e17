namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The hardware of the computer hosting the session, read from SystemInfo when created.
    /// </summary>
    [Serializable]
    internal class Eltalin_Hardware
    {
        [SerializeField]
        internal string OperatingSystem;

        [SerializeField]
        internal string DeviceModel;

        [SerializeField]
        internal string CPU;

        [SerializeField]
        internal int CPUCores;

        /// <summary>
        /// Megabytes, as SystemInfo reports them; so is GPUMemory.
        /// </summary>
        [SerializeField]
        internal int SystemMemory;

        [SerializeField]
        internal string GPU;

        [SerializeField]
        internal string GPUVersion;

        [SerializeField]
        internal int GPUMemory;

        internal Eltalin_Hardware()
        {
            OperatingSystem = SystemInfo.operatingSystem;
            DeviceModel = SystemInfo.deviceModel;
            CPU = SystemInfo.processorType;
            CPUCores = SystemInfo.processorCount;
            SystemMemory = SystemInfo.systemMemorySize;
            GPU = SystemInfo.graphicsDeviceName;
            GPUVersion = SystemInfo.graphicsDeviceVersion;
            GPUMemory = SystemInfo.graphicsMemorySize;
        }
    }
}
