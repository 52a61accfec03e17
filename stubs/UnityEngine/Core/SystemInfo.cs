// Stand-in for the Unity engine's SystemInfo and LayerMask (with the fixed table of the layer names the game uses).
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// Gives the process architecture name, where the engine gives the processor's model name.
        /// </summary>
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        /// <summary>
        /// These are fixed values here, while the engine reports the real device model, graphics
        /// device and graphics memory.
        /// </summary>
        public static string deviceModel => "PC";
        public static string deviceUniqueIdentifier => Environment.MachineName.Aggregate(17L, (h, c) => h * 31 + c).ToString("x16");
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "NULL 1.0 [stand-in]";
        public static int graphicsMemorySize => 0;
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            var user = new[] { "Player", "Enemies", "DeadEnemies", "Environment", "ShootThroughEnvironment", "Pickups", "Weapon", "MeleeWeapon",
                "Debris", "Props", "Smashers", "Hotswitchable", "Text", "NoCollision" };
            for (int i = 0; i < user.Length; i++) s_Names[8 + i] = user[i];
        }

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
