/*
 * Sends two Unity Analytics custom events, each tagged with the device ID from Preloader: a
 * per-level playthrough report and a hardware and settings survey. The playthrough event takes its
 * numbers from the point passed in. Its action text comes from the shared static
 * ActionListBuilder, which other code fills during a level. After sending, both that builder and
 * CurrentPlaythrough are replaced with fresh instances, so the next level starts from empty state.
 * A static flag guards the survey, so later calls return at once after one call has completed.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using System.Text;

public static class AnalProbe
{
    /// <summary>
    /// generic function that pushes a point of level playthrough. To be used at the end of each level. Not reason really to overload it (opposed to overloading when setting levelrelated statistics)
    /// </summary>
    public static void PushProbeAsync(SUPERHOTSPY.Models.LevelPlaythroughPoint point)
    {
        UnityEngine.Debug.Log("Pushing analytics probe - Level Playthrough");
        string eventName = "LevelPlaythrough";
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("UserID", Preloader.deviceID);
        eventParams.Add("AttemptGametime", point.AttemptGametime);
        eventParams.Add("AttemptRealtime", point.AttemptRealtime);
        eventParams.Add("AttemptNumber", point.AttemptNumber);
        eventParams.Add("AttemptSuccessful", point.AttemptSuccessful);
        eventParams.Add("FPSAverage", point.FPSAverage);
        eventParams.Add("FinishedBefore", point.FinishedBefore);
        eventParams.Add("LevelName", point.LevelName);
        // A level played outside any challenge reports an empty string rather than null for
        // Challenge.
        eventParams.Add("Challenge", GameplayModifiers.CurrentChallenge == null ? string.Empty : GameplayModifiers.CurrentChallenge.Name);
        // The builder's whole accumulated text is sent, and it is cleared only after the event
        // call below.
        eventParams.Add("ActionList", ActionListBuilder.ToString());

        Analytics.CustomEvent(eventName, eventParams);

        // Resetting here ties the accumulated playthrough data and action list to a single pushed
        // event, so calling code must fill them again before the next push.
        CurrentPlaythrough = new SUPERHOTSPY.Models.LevelPlaythroughPoint();
        ActionListBuilder = new StringBuilder();
    }

    /// <summary>
    /// Pushing a single Environment survey data for every session. Ideally it would be always in a way that won't spam event storage
    /// </summary>
    static bool _environmentSurveySent = false;
    public static void PushEnvironmentSurvey()
    {
        // The flag is static, so it lasts across scenes for the life of the process, and it is set
        // only after the event call returns.
        if (_environmentSurveySent)
            return;

        UnityEngine.Debug.Log("Pushing analytics probe - Environment Survey");
        string eventName = "EnvironmentSurvey";
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("UserID", Preloader.deviceID);
        eventParams.Add("DeviceModel", UnityEngine.SystemInfo.deviceModel);
        eventParams.Add("CPUName", UnityEngine.SystemInfo.processorType);
        eventParams.Add("CPUCores", UnityEngine.SystemInfo.processorCount);
        eventParams.Add("Memory", UnityEngine.SystemInfo.systemMemorySize);
        eventParams.Add("GPUName", UnityEngine.SystemInfo.graphicsDeviceName);
        eventParams.Add("GPUMemory", UnityEngine.SystemInfo.graphicsMemorySize);
        eventParams.Add("ScreenWidth", UnityEngine.Screen.width);
        eventParams.Add("ScreenHeight", UnityEngine.Screen.height);
        // The quality index is sent as a string: level 2 becomes "2".
        eventParams.Add("GameQuality", UnityEngine.QualitySettings.GetQualityLevel().ToString());
        eventParams.Add("OSVersion", UnityEngine.SystemInfo.operatingSystem);
        eventParams.Add("Language", Settings.Instance.CurrentLanguage);

        Analytics.CustomEvent(eventName, eventParams);

        _environmentSurveySent = true;
    }

    //Level playthrough
    public static SUPERHOTSPY.Models.LevelPlaythroughPoint CurrentPlaythrough = new SUPERHOTSPY.Models.LevelPlaythroughPoint();
    public static StringBuilder ActionListBuilder = new StringBuilder();
}
