/*
 * Serializable set of shared timing values and curves that AnimHDRPhase copies or reads in place
 * of its own fields when UseDefaults is on.
 */
using System;
using UnityEngine;
using Utilities.CameraEffects;

[Serializable]
public class AnimHDRPhaseDefault 
{
    public float Duration = 1f;
    public float ScaledTimeDelay;

    public AnimationCurveWrapper HDRPhaseCurve    = new AnimationCurveWrapper("HDRPhase", Color.magenta);
    public AnimationCurveWrapper ScaleCurve       = new AnimationCurveWrapper("Scale", Color.magenta);
}
