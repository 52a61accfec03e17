using UnityEngine;

/// <summary>
/// All possible actions for hands
/// </summary>
public enum HandActionType
{
    /// <summary>
    /// Only one hand action exists.
    /// </summary>
    DeathWave
}
