/*
 * Serializable probe point with a score; TacticalUtility returns the stored value scaled by
 * Multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class EnvironmentProbe
{
    public Vector3 Position;
    public float Multiplier = 1f;

    private float tacticalUtility;

    public EnvironmentProbe(Vector3 position)
    {
        Position = position;
    }

    public bool LineOfSightToPlayer { get; set; }

    public bool ObstacleOnWayToPlayer { get; set; }

    public bool IsTaken { get; set; }

    /// <summary>
    /// The setter stores the raw value, so with Multiplier 2, setting 0.5 reads back as 1.
    /// </summary>
    public float TacticalUtility
    {
        get
        {
            return tacticalUtility * Multiplier;
        }
        set
        {
            tacticalUtility = value;
        }
    }
}
