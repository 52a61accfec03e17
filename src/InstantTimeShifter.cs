using UnityEngine;

/// <summary>
/// A time shifter whose modifier its owner sets whenever it likes and which never ends. A smooth one
/// moves its modifier toward the value set at a steady rate per second of real time, a different
/// rate up than down.
/// </summary>
public class InstantTimeShifter : ITimeShifter
{
    private readonly bool smooth;
    private readonly float riseSpeed;
    private readonly float fallSpeed;
    private float targetModifier;
    private float currentModifier;
    private float lastReadTime;

    public InstantTimeShifter()
    {
    }

    public InstantTimeShifter(float riseSpeed, float fallSpeed)
    {
        smooth = true;
        this.riseSpeed = riseSpeed;
        this.fallSpeed = fallSpeed;
        lastReadTime = Time.unscaledTime;
    }

    public float CurrentTimeModifier
    {
        get
        {
            if (smooth)
            {
                // The step covers the real time since the last read, so reading twice in a frame
                // does not move it twice.
                float step = (targetModifier > currentModifier ? riseSpeed : fallSpeed) * (Time.unscaledTime - lastReadTime);
                currentModifier = Mathf.MoveTowards(currentModifier, targetModifier, step);
                lastReadTime = Time.unscaledTime;
            }
            return currentModifier;
        }
        set
        {
            targetModifier = value;
            if (!smooth)
            {
                currentModifier = value;
            }
        }
    }

    public bool IsTerminated
    {
        get { return false; }
    }
}
