/*
 * Animates one renderer through a two-phase material transition and passes it on to neighbouring
 * effects, forming a graph that the manager drives from one starting effect each frame. Progress
 * runs from 0 to 1, and HDRProgress rises to 1 at the midpoint and falls back. BlackFocusProgress
 * is written to the renderer's material as the visible state. In the black direction a neighbour
 * starts only after this effect passes halfway, so the change spreads outward. In the red
 * direction a depth-limited walk visits neighbours on every call, and each waits on an accumulated
 * delay before moving.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitchEffect : MonoBehaviour 
{
    public MaterialSwitchEffectManager Manager;
    public RendererWrapper Renderer;
    public List<MaterialSwitchEffect> ConnectedEffects = new List<MaterialSwitchEffect>();

    public float Progress { get; protected set; }
    protected float prevProgress;
    public float HDRProgress { get; protected set; }
    public float BlackFocusProgress { get; protected set; }
    /// <summary>
    /// Time accumulated in the red direction before Progress may move.
    /// </summary>
    protected float delay;
    /// <summary>
    /// Set while this effect calls its neighbours, so a cycle leading back here returns at once
    /// instead of recursing without end.
    /// </summary>
    protected bool blackUpdating;

    /// <summary>
    /// With Speed 5 and a 0.02 s frame, Progress gains 0.1 per call. At Progress 0.3 both
    /// HDRProgress and BlackFocusProgress are 0.6; at 0.7 HDRProgress is 0.6 and BlackFocusProgress
    /// stays 1. The invoker is skipped so a neighbour does not call straight back into its caller.
    /// </summary>
    public void SwitchToBlackUpdate(MaterialSwitchEffect invoker = null)
    {
        if (Renderer != null && !blackUpdating)
        {
            Progress += Manager.Speed * Time.unscaledDeltaTime;
            Progress = Mathf.Clamp01(Progress);

            // Fires only on the call where Progress crosses the midpoint, because prevProgress is
            // updated afterwards.
            if (Progress > 0.5f && prevProgress <= 0.5f)
            {
                SetMaterialToDstMaterial();
            }

            if (Progress >= 0 && Progress < 0.5f)
            {
                float v = Progress * 2;
                HDRProgress = v;
                BlackFocusProgress = v;
            }
            else
            {
                HDRProgress = 1 - (Progress - 0.5f) * 2;
                BlackFocusProgress = 1;
            }

            Renderer.material.SetFloat(Manager.BlackFocusValueHandle, BlackFocusProgress);
            prevProgress = Progress;

            if (Progress > 0.5f)
            {
                blackUpdating = true;
                // The finally clears the guard even if a neighbour throws, so this effect is not
                // blocked on later frames.
                try
                {
                    int count = ConnectedEffects.Count;
                    for (int i = 0; i < count; i++)
                    {
                        MaterialSwitchEffect connectedEffect = ConnectedEffects[i];
                        if (connectedEffect != invoker)
                        {
                            connectedEffect.SwitchToBlackUpdate(this);
                        }
                    }
                }
                finally
                {
                    blackUpdating = false;
                }
            }
        }
    }

    /// <summary>
    /// Progress and delay both grow at a tenth of Speed. An effect reached at depth d waits until
    /// delay exceeds depthMax - d. With depthMax 5 and Speed 5, i.e. 0.5 per second, the starting
    /// effect waits over 10 s, while one reached at depth 5 starts after its first call. There is
    /// no re-entry guard; depthMax alone bounds the recursion, and the walk continues past effects
    /// without a Renderer.
    /// </summary>
    public void SwitchToRedUpdate(int depth, int depthMax, MaterialSwitchEffect invoker = null)
    {
        if (Renderer != null)
        {
            BlackFocusProgress = 1;

            if (delay > depthMax - depth)
            {
                Progress += Manager.Speed / 10 * Time.unscaledDeltaTime;
                Progress = Mathf.Clamp01(Progress);

                if (Progress > 0.5f && prevProgress <= 0.5f)
                {
                    SetMaterialToSrcMaterial();
                }

                if (Progress >= 0 && Progress < 0.5f)
                {
                    HDRProgress = Progress * 2;
                }
                else
                {
                    HDRProgress = 1 - (Progress - 0.5f) * 2;
                }

                // Fades the black focus out as Progress goes to 1.
                BlackFocusProgress = 1 - Progress;
                
                prevProgress = Progress;
            }
            else
            {
                delay += Manager.Speed / 10 * Time.unscaledDeltaTime;
            }

            Renderer.material.SetFloat(Manager.BlackFocusValueHandle, BlackFocusProgress);
        }

        if (depth < depthMax)
        {
            int count = ConnectedEffects.Count;
            for (int i = 0; i < count; i++)
            {
                MaterialSwitchEffect connectedEffect = ConnectedEffects[i];
                if (connectedEffect != invoker)
                {
                    connectedEffect.SwitchToRedUpdate(depth + 1, depthMax, this);
                }
            }
        }
    }

    public void SetMaterialToDstMaterial()
    {
        Renderer.material.SetFloat(Manager.BlackFocusValueHandle, 1);
    }

    public void SetMaterialToSrcMaterial()
    {
        Renderer.material.SetFloat(Manager.BlackFocusValueHandle, 0);
    }

    /// <summary>
    /// Acts only in play mode, and needs Renderer and Manager set. The small non-zero 0.01 makes
    /// the manager count this effect as running from the first frame. The HDR value is written
    /// through the manager's HDR curve.
    /// </summary>
    public void Reset()
    {
        if (Application.isPlaying)
        {
            Progress = 0.01f;
            prevProgress = 0;
            delay = 0;
            HDRProgress = 0.01f;
            Renderer.material.SetFloat(Manager.HDRValueHandle, Manager.HDR.Evaluate(HDRProgress));
            BlackFocusProgress = 0.01f;
            Renderer.material.SetFloat(Manager.BlackFocusValueHandle, BlackFocusProgress);
        }
    }
}
