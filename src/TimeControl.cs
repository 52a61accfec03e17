using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the game's time scale each frame: the minimum plus the modifiers of every live time shifter
/// (player motion, shots, punches, pickups...), capped at the maximum, unless a time scale is
/// forced. The shifters handed out belong to the scene and are dropped with its time control.
/// </summary>
public class TimeControl : MonoBehaviourSingleton<TimeControl>
{
    /// <summary>
    /// Used as the time scale while zero or more; -1 lets the shifters decide.
    /// </summary>
    public static float forcedTimeScale = -1f;

    private static readonly List<ITimeShifter> timeShifters = new List<ITimeShifter>();
    private static float baseFixedDeltaTime = -1f;

    public float minTimescale = 0.01f;
    public float maxTimescale = 1f;

    /// <summary>
    /// Gives a fixed modifier for a set time in real seconds.
    /// </summary>
    private class SimplifiedTimeShifter : ITimeShifter
    {
        private readonly float endTime;
        private readonly float amount;

        public SimplifiedTimeShifter(float duration, float amount)
        {
            endTime = Time.unscaledTime + duration;
            this.amount = amount;
        }

        public float CurrentTimeModifier
        {
            get { return IsTerminated ? 0f : amount; }
        }

        public bool IsTerminated
        {
            get { return Time.unscaledTime >= endTime; }
        }
    }

    public override void Init()
    {
        // Taken once, before any time control has scaled it.
        if (baseFixedDeltaTime < 0f)
        {
            baseFixedDeltaTime = Time.fixedDeltaTime;
        }
    }

    public static InstantTimeShifter GetNewInstantTimeShifter()
    {
        var shifter = new InstantTimeShifter();
        timeShifters.Add(shifter);
        return shifter;
    }

    /// <summary>
    /// The modifier rises toward the value set by riseSpeed per second and falls by fallSpeed.
    /// </summary>
    public static InstantTimeShifter GetNewAsymmetricSmoothLinearInstantTimeShifter(float riseSpeed, float fallSpeed)
    {
        var shifter = new InstantTimeShifter(riseSpeed, fallSpeed);
        timeShifters.Add(shifter);
        return shifter;
    }

    /// <summary>
    /// Speeds time up by amount for duration real seconds.
    /// </summary>
    public static ITimeShifter GetNewSimplifiedTimeShifter(float duration, float amount)
    {
        var shifter = new SimplifiedTimeShifter(duration, amount);
        timeShifters.Add(shifter);
        return shifter;
    }

    /// <summary>
    /// Maps value from one range onto another, linearly and without clamping.
    /// </summary>
    public static float MapRange(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
    }

    /// <summary>
    /// The time scale the game should run at. With no time control in the scene, time runs as it
    /// is set.
    /// </summary>
    public static float GetAggregateTargetTimescale()
    {
        if (forcedTimeScale >= 0f)
        {
            return forcedTimeScale;
        }
        TimeControl control = Instance;
        if (control == null)
        {
            return Time.timeScale;
        }
        timeShifters.RemoveAll(shifter => shifter.IsTerminated);
        float timescale = control.minTimescale;
        for (int i = 0; i < timeShifters.Count; i++)
        {
            timescale += timeShifters[i].CurrentTimeModifier;
        }
        return Mathf.Clamp(timescale, control.minTimescale, control.maxTimescale);
    }

    /// <summary>
    /// Public so a scene can apply a new forced time scale at once. The physics step follows the
    /// time scale, so slowed objects still move every frame.
    /// </summary>
    public void LateUpdate()
    {
        Time.timeScale = GetAggregateTargetTimescale();
        Time.fixedDeltaTime = baseFixedDeltaTime * Time.timeScale;
    }

    /// <summary>
    /// Leaving with the scene, the time control drops its shifters and puts time back to normal.
    /// </summary>
    public override void OnDestroy()
    {
        if (Instance == this)
        {
            timeShifters.Clear();
            Time.timeScale = 1f;
            Time.fixedDeltaTime = baseFixedDeltaTime;
        }
        base.OnDestroy();
    }
}
