/*
 * Holds one hand's death-wave state: use counts, grip and trigger release flags, the band's line
 * renderer and curve, and the current and previous enemy targets. Awake fills in missing
 * references from the same GameObject, and Reset returns the gameplay fields to their starting
 * values.
 */
using UnityEngine;

[System.Serializable]
public class MindDeathWaveComponent : HandActionComponent
{
    public int deathWaveUses;
    public bool gripReleased = true;
    public bool triggerReleased = true;

    [HideInInspector]
    public float deathWaveCounter;

    public bool renderDeathWaveBand = true;
    public bool deathWaveActivated;
    public LineRenderer deathWaveRenderer;
    public BezierCurve deathwaveCurve = new BezierCurve();

    [HideInInspector]
    public EvneTiaController currEnemyTarget;
    [HideInInspector]
    public FogOverrider currEnemyFogOverrider;
    [HideInInspector]
    public EvneTiaController lastEnemyTarget;
    [HideInInspector]
    public FogOverrider lastEnemyFogOverrider;
    [HideInInspector]
    public bool triggerPressedPreviousFrame;
    [HideInInspector]
    public float triggerValueOnPreviousFrame;

    /// <summary>
    /// Missing references are taken from this GameObject. If it has no LineRenderer, one is added,
    /// so deathWaveRenderer is never null after Awake.
    /// </summary>
    void Awake()
    {
        if (handController == null)
        {
            handController = GetComponent<VrHandController>();
        }

        if (deathWaveRenderer == null)
        {
            deathWaveRenderer = gameObject.GetComponent<LineRenderer>();
            if (deathWaveRenderer == null)
            {
                deathWaveRenderer = gameObject.AddComponent<LineRenderer>();
            }
        }
    }

    /// <summary>
    /// The release flags go back to true and the targets are cleared. renderDeathWaveBand, the
    /// curve and the previous-frame trigger fields keep their current values.
    /// </summary>
    public override void Reset()
    {
        deathWaveCounter = 0;
        deathWaveUses = 0;
        deathWaveActivated = false;
        gripReleased = true;
        triggerReleased = true;
        currEnemyTarget = null;
        currEnemyFogOverrider = null;
        lastEnemyTarget = null;
        lastEnemyFogOverrider = null;
    }
}
