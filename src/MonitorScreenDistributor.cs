using System;

/// <summary>
/// What a monitor screen shows: a named, timed run of frames. A switcher plays a copy of the
/// collector's definition, so OnFinish handlers belong to that one run.
/// </summary>
[Serializable]
public class MonitorScreenDistributor
{
    public string distributorName;
    public float framesPerSecond = 24f;
    public bool loop = true;
    public bool useUnscaledTime = true;

    /// <summary>
    /// Raised once when a run that does not loop has shown its last frame.
    /// </summary>
    public event Action OnFinish;

    public virtual int FrameCount
    {
        get { return 1; }
    }

    public MonitorScreenDistributor Clone()
    {
        MonitorScreenDistributor copy = (MonitorScreenDistributor)MemberwiseClone();
        copy.OnFinish = null;
        return copy;
    }

    /// <summary>
    /// Puts this distributor's picture on the screen; frames are then set one by one.
    /// </summary>
    public virtual void Apply(SingleSlotSpritesheetMaterialController screen)
    {
    }

    public void Finish()
    {
        if (OnFinish != null)
        {
            OnFinish();
        }
    }
}
