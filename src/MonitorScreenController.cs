using System;
using UnityEngine;

/// <summary>
/// The screen of a monitor: plays a distributor frame by frame on its sprite sheet material. All
/// screens share the clocks time and unscaledTime; setting them back moves every playing screen to
/// that point of its picture.
/// </summary>
[RequireComponent(typeof(SingleSlotSpritesheetMaterialController))]
public class MonitorScreenController : MonoBehaviour
{
    public static float time;
    public static float unscaledTime;
    private static int clockFrame = -1;

    /// <summary>
    /// Called with the frame index each time the shown frame changes.
    /// </summary>
    public Action<int> OnFrameSwitch;

    private MonitorScreenDistributor distributor;
    private float startClock;
    private float startTime;
    private int frame;
    private bool finished;

    public void Play(MonitorScreenDistributor distributor, float startTime)
    {
        this.distributor = distributor;
        this.startTime = startTime;
        startClock = Clock();
        frame = -1;
        finished = false;
        distributor.Apply(GetComponent<SingleSlotSpritesheetMaterialController>());
        UpdateFrame();
    }

    private float Clock()
    {
        return distributor.useUnscaledTime ? unscaledTime : time;
    }

    private void Update()
    {
        if (clockFrame != Time.frameCount)
        {
            clockFrame = Time.frameCount;
            time += Time.deltaTime;
            unscaledTime += Time.unscaledDeltaTime;
        }
        if (distributor != null && !finished)
        {
            UpdateFrame();
        }
    }

    private void UpdateFrame()
    {
        float clock = Clock();
        if (clock < startClock)
        {
            startClock = 0f;
        }
        int next = Mathf.FloorToInt((clock - startClock + startTime) * distributor.framesPerSecond);
        if (!distributor.loop && next >= distributor.FrameCount)
        {
            finished = true;
            distributor.Finish();
            return;
        }
        next %= distributor.FrameCount;
        if (next != frame)
        {
            frame = next;
            GetComponent<SingleSlotSpritesheetMaterialController>().setFrame(frame);
            if (OnFrameSwitch != null)
            {
                OnFrameSwitch(frame);
            }
        }
    }
}
