/*
 * Tracks whether a modem has been snapped into place and pulses its lights while snapping is
 * enabled. CheckStatus reports Success once OnSnapComplete has run.
 */
using System.Collections.Generic;
using UnityEngine;
using static LevelTimeline;
using NodeCanvas;
using Utilities;

public class HackerRoomVRModem : MonoBehaviour, ILevelTimelineCheckable
{
    public bool IsSnapped { get; private set; }
    public bool IsSnapEnabled { get; private set; }
    public Transform Snap;
    public List<Light> Lights = new List<Light>();
    protected HackerRoomVRPhone Phone;
    public AnimationCurveEx LightAnimation = new AnimationCurveEx();


    public void Awake()
    {
        // The lights start dark and stay dark until EnableSnapping starts the animation.
        IsSnapped = false;
        IsSnapEnabled = false;

        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = 0f;
        }
    }

    public void EnableSnapping()
    {
        // Once snapped, later requests are ignored.
        if(IsSnapped) return;

        IsSnapEnabled = true;
        LightAnimation.Play();
        
    }

    public void Update()
    {
        // After OnSnapComplete this returns early, so the lights keep their last animated
        // intensity.
        if (!IsSnapEnabled) return;

        LightAnimation.Update();
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = LightAnimation.Value;
        }
    }

    public void OnSnapComplete()
    {
        IsSnapped = true;
        IsSnapEnabled = false;
    }

    public Status CheckStatus()
    {
        return IsSnapped ? Status.Success : Status.Failure;
    }
}
