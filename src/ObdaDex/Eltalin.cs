using UnityEngine;
using UnityEngine.VR;
using ObdaDex.Core;

namespace ObdaDex
{
    /// <summary>
    /// This class exposes all functionality available in the ObdaDex
    /// </summary>
    [System.Serializable]
    public class Eltalin
    {
        /// <summary>
        /// If Logging is enabled, Eltalin will print information to the console
        /// </summary>
        public static bool LogToConsole = false;

        /// <summary>
        /// If setting to true, Eltalin will pause all Data collection and data upload to server
        /// </summary>
        public static bool Disabled = false;

        /// <summary>
        /// Should data be turned into a Zip-archive. This improves upload speed to server a lot.
        /// </summary>
        public static bool UseCompression = true;

        /// <summary>
        /// Activate moment collection for this user on this device
        /// </summary>
        public static bool MomentCollectionOn = true;

        /// <summary>
        /// Starts a session, and activates data collection.
        /// </summary>
        public static void StartSession()
        {
            // Only the first call creates and initializes the core; later calls do nothing, so a
            // second StartSession never resets a session already running.
            if (Eltalin_Core._Instance == null)
            {
                Eltalin_Core._Instance = new Eltalin_Core();
                Eltalin_Core._Instance.Initialize();
            }
        }

        /// <summary>
        /// If Analyze is called, Eltalin will compare all Sensors to existing Moments, and record if they match
        /// Call this function in a Update function in a Monobehaviour.
        /// </summary>
        public static void Analyze()
        {
            // Every public entry point below checks the core instance first, so calls made before
            // StartSession are silently ignored rather than throwing.
            if (Eltalin_Core._Instance != null)
            {
                Eltalin_Core._Instance.Analyze_Internal();
            }
        }

        /// <summary>
        /// Sets a bookmark which allows you to find the timestamp for a specific segment in your app
        /// </summary>
        /// <param name="Name"></param>
        public static void SetStateContext(string Name)
        {
            if (Eltalin_Core._Instance != null)
            {
                Eltalin_Core._Instance.SetContext_Internal(Name);
            }
        }

        /// <summary>
        /// Explicitly defines a Moment at the current timestamp.
        /// Optionally sets values for Dynamic and Static Sensor data. 
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="DynamicSensors"></param>
        /// <param name="StaticSensors"></param>
        public static void RecordMoment(string Name, Eltalin_TrackedObject DynamicSensors = null, Eltalin_TrackedObject StaticSensors = null)
        {
            // MomentCollectionOn is checked on each call, so turning it off drops moments recorded
            // from then on without stopping actions or context.
            if (Eltalin_Core._Instance != null && MomentCollectionOn)
            {
                // This overload always passes a duration of 15 seconds; use the other overload to
                // choose the duration.
                Eltalin_Core._Instance.RecordMoment_Internal(Name, Eltalin_Core._CONST_defaultMomentLength, Eltalin_Core.Category.None, DynamicSensors, StaticSensors);
            }
        }

        /// <summary>
        /// Explicitly defines a Moment at the current timestamp.
        /// Optionally sets values for Dynamic and Static Sensor data. 
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Duration"></param>
        /// <param name="DynamicSensors"></param>
        /// <param name="StaticSensors"></param>
        public static void RecordMoment(string Name, float Duration, Eltalin_TrackedObject DynamicSensors = null, Eltalin_TrackedObject StaticSensors = null)
        {
            if (Eltalin_Core._Instance != null && MomentCollectionOn)
            {
                Eltalin_Core._Instance.RecordMoment_Internal(Name, Duration, Eltalin_Core.Category.None, DynamicSensors, StaticSensors);
            }
        }


        /// <summary>
        /// Explicitly record an Action performed in the app - as they happen
        /// </summary>
        public static void Action(string Name)
        {
            if (Eltalin_Core._Instance != null)
            {
                // The flag false marks the default Vector3 as carrying no position, so the zero
                // vector is not taken as a real location.
                Eltalin_Core._Instance.Action_Internal(Name, Eltalin_Core.Category.None, default(Vector3), false);
            }
        }

        /// <summary>
        /// Explicitly record an Action performed in the app - as they happen
        /// </summary>
        public static void Action(string Name, Vector3 Position)
        {
            if (Eltalin_Core._Instance != null)
            {
                // The flag true marks Position as meaningful, even when it is Vector3.zero.
                Eltalin_Core._Instance.Action_Internal(Name, Eltalin_Core.Category.None, Position, true);
            }
        }


        /// <summary>
        /// This can be called manually to submit all data to server
        /// </summary>
        public static void SubmitSession()
        {
            if (Eltalin_Core._Instance != null)
            {
                Eltalin_Core._Instance.SubmitSession_Internal();
            }
        }

        /// <summary>
        /// Zero-Point of User and Eye-Camera Transforms
        /// If UserRoot is set, Eltalin will track the User's position and rotation relative to the World
        /// If EyeCamera is set, Eltalin will save more accurate Spatial Data by tracking the user's eye position
        /// </summary>
        /// <param name="UserRoot"></param>
        /// <param name="EyeCamera"></param>
        public static void SetUserTransforms(Transform UserRoot, Transform EyeCamera)
        {
            if (Eltalin_Core._Instance != null)
            {
                Eltalin_Core._Instance.SetTransforms_Internal(UserRoot, EyeCamera);
            }
        }

        /// <summary>
        /// Returns false if the ObdaDex is yet to be initialized or it's paused.
        /// </summary>
        /// <returns></returns>
        public static bool IsActive()
        {
            // True only once a core exists and it reports a session in progress; a created core
            // with no session running still returns false.
            if (Eltalin_Core._Instance != null && Eltalin_Core._Instance._SessionInProgress)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the core's distance from Point to the device chosen by Trigger.
        /// </summary>
        public static float DistanceBetweenPointAndDevice(Vector3 Point, Eltalin_Core.TriggerType Trigger)
        {
            if (Eltalin_Core._Instance != null)
            {
                return Eltalin_Core._Instance.DistanceBetweenPointAndDevice_Internal(Point, Trigger);
            }
            // With no core there is no device to measure against, so the result is infinite; any
            // "closer than" test then fails.
            return float.PositiveInfinity;
        }
    }
}
