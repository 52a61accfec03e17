/*
 * Reads the quality level, vsync count and VR render scale once, in the constructor; later changes
 * to the engine's settings leave the stored values as they were.
 */
namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;
    using UnityEngine.VR;

    /// <summary>
    /// The engine's quality settings in use when the session started.
    /// </summary>
    [Serializable]
    internal class Eltalin_EngineQualitySettings
    {
        [SerializeField]
        internal string QualityLevel;

        [SerializeField]
        internal int VSyncCount;

        [SerializeField]
        internal float RenderScale;

        internal Eltalin_EngineQualitySettings()
        {
            // Stores the level's name, not its index.
            QualityLevel = QualitySettings.names[QualitySettings.GetQualityLevel()];
            VSyncCount = QualitySettings.vSyncCount;
            RenderScale = VRSettings.renderScale;
        }
    }
}
