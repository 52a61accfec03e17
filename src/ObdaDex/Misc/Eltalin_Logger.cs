using UnityEngine;
using ObdaDex;

namespace ObdaDex.Misc
{
    /// <summary>
    /// Class to handle all logging for Eltalin
    /// </summary>
    internal static class Eltalin_Logger
    {
        /// <summary>
        /// Every message is prefixed so its lines are easy to find in the Unity console.
        /// </summary>
        private static string _prefix = "--Eltalin-- ";
        internal static void LogToConsole(string Message)
        {
            // Logging is off unless Eltalin.LogToConsole is set.
            if (Eltalin.LogToConsole)
            {
                Debug.Log(_prefix + Message);
            }
        }
    }
}
