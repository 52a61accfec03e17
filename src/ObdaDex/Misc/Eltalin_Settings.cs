/*
 * Holds the SDK configuration as a ScriptableObject: token, build ID, VR platforms, project type
 * and the logging and disable flags. GetCopy builds a new instance through CreateInstance and
 * fills it through Init. IsEqual and IsValid compare or check the fields that matter to callers.
 */
namespace ObdaDex.Misc
{
    using ObdaDex.Core;
    using System.Collections.Generic;
    using UnityEngine;

    public class Eltalin_Settings : ScriptableObject
    {
        public List<Eltalin_Core.VRPlatform> VR_Platforms;
        public Eltalin_Core.ProjectType ProjectType;
        public bool LogToConsole;
        public bool Disable;
        public string Token = string.Empty;
        public string BuildID = string.Empty;
        public string UploadURL = "https://api.telemetry.example/";

        internal Eltalin_Settings() { }

        /// <summary>
        /// Copies the platforms into a new list, so a copy and its source never share one list. A
        /// null platforms argument throws in the foreach.
        /// </summary>
        internal void Init(string aToken, string aBuildID, bool logToConsole, List<Eltalin_Core.VRPlatform> platforms, Eltalin_Core.ProjectType projectType, bool disable)
        {
            Token = aToken;
            BuildID = aBuildID;
            LogToConsole = logToConsole;

            VR_Platforms = new List<Eltalin_Core.VRPlatform>();
            foreach (Eltalin_Core.VRPlatform platform in platforms)
            {
                VR_Platforms.Add(platform);
            }

            ProjectType = projectType;
            Disable = disable;
        }

        public Eltalin_Settings GetCopy()
        {
            Eltalin_Settings copy = Eltalin_Settings.CreateInstance<Eltalin_Settings>();
            copy.Init(Token, BuildID, LogToConsole, VR_Platforms, ProjectType, Disable);
            return copy;
        }

        /// <summary>
        /// Compares platforms only by whether Oculus and OpenVR are each present. Order, duplicates
        /// and any other enum values are ignored. UploadURL is not compared.
        /// </summary>
        public bool IsEqual(Eltalin_Settings other)
        {
            bool oculusIn = VR_Platforms.Contains(Eltalin_Core.VRPlatform.Oculus);
            bool otherOculusIn = other.VR_Platforms.Contains(Eltalin_Core.VRPlatform.Oculus);

            bool vrIn = VR_Platforms.Contains(Eltalin_Core.VRPlatform.OpenVR);
            bool otherVrIn = other.VR_Platforms.Contains(Eltalin_Core.VRPlatform.OpenVR);

            if (Token == other.Token && BuildID == other.BuildID && LogToConsole == other.LogToConsole
                && oculusIn == otherOculusIn && vrIn == otherVrIn && ProjectType == other.ProjectType
                && Disable == other.Disable)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Token and BuildID are checked only against string.Empty, so null or whitespace values
        /// count as set. At least one platform entry is required, and a null VR_Platforms list
        /// throws.
        /// </summary>
        public bool IsValid()
        {
            if (Token != string.Empty && BuildID != string.Empty && VR_Platforms.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
