using System.Collections;
using UnityEngine;

/// <summary>
/// The player's life in VR: dying takes the hands out of play for a moment of real time before the
/// death completes, and hit reactions are felt in both controllers rather than seen.
/// </summary>
public class PlayerActionsVR : PlayerActionsBase
{
    /// <summary>
    /// Set while the hub room waits for the player to shoot himself in the head; shots aimed
    /// elsewhere then do not fire.
    /// </summary>
    public bool WaitingForHeadshot;
    public float deathDuration = 1.5f;
    public string shakeGlowHapticPreset = "Punch";

    public bool IsDying
    {
        get { return state == PlayerState.Dying; }
    }

    /// <summary>
    /// While the hub room waits for the headshot, the shot is the room's to play out, not a death.
    /// </summary>
    public override void Kill(Vector3 killerPosition, bool instant, bool silent, bool ignoreGodMode)
    {
        if (WaitingForHeadshot)
        {
            return;
        }
        bool wasDead = IsDead();
        base.Kill(killerPosition, instant, silent, ignoreGodMode);
        if (!wasDead && IsDying)
        {
            VrTrackingSystem.Avatar.SetInteractive(false);
            StartCoroutine(CompleteDeath());
        }
    }

    private IEnumerator CompleteDeath()
    {
        yield return new WaitForSecondsRealtime(deathDuration);
        OnCameraDeathComplete();
    }

    public override void ShakeGlowReaction(float power = 1f)
    {
        VrHapticSystem.SetVibration(Controller.AnyController, shakeGlowHapticPreset, power);
    }
}
