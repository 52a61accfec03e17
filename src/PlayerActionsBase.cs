using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's life: Kill starts dying, the end of the death effect makes the player really dead
/// and restarts the level, or fails a no-death challenge. Also the player's reaction to hits and
/// the god mode of the debug keys.
/// </summary>
public class PlayerActionsBase : MonoBehaviourSingleton<PlayerActionsBase>
{
    public PlayerState state = PlayerState.None;
    /// <summary>
    /// Taken from the children when not set.
    /// </summary>
    public CustomCollider customCollider;
    /// <summary>
    /// God mode: Kill does nothing unless told to ignore it.
    /// </summary>
    public bool LaughsInTheFaceOfDeath;
    public bool ULTRA;

    public override void Init()
    {
        if (customCollider == null)
        {
            customCollider = GetComponentInChildren<CustomCollider>();
        }
    }

    /// <summary>
    /// True from the moment of death, while dying as well.
    /// </summary>
    public bool IsDead()
    {
        return state == PlayerState.Dying || state == PlayerState.Dead;
    }

    /// <summary>
    /// True only once the death effect has finished.
    /// </summary>
    public bool IsReallyDead()
    {
        return state == PlayerState.Dead;
    }

    /// <summary>
    /// Ignored when already dead, after winning the level, or in god mode unless ignoreGodMode is
    /// set. instant skips the death effect.
    /// </summary>
    public virtual void Kill(Vector3 killerPosition, bool instant, bool silent, bool ignoreGodMode)
    {
        if (IsDead() || state == PlayerState.LevelWin || (LaughsInTheFaceOfDeath && !ignoreGodMode))
        {
            return;
        }
        state = PlayerState.Dying;
        if (!silent)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/player_death", null, 0.8f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true);
        }
        if (instant)
        {
            OnCameraDeathComplete();
        }
    }

    /// <summary>
    /// End of the death effect. In a no-death challenge the challenge fails; otherwise the
    /// challenge is told and the level is loaded again.
    /// </summary>
    public void OnCameraDeathComplete()
    {
        if (state != PlayerState.Dying)
        {
            return;
        }
        state = PlayerState.Dead;
        if (ChallengeManager.InChallenge)
        {
            Challenge challenge = ChallengeManager.Instance.GetCurrent();
            if (challenge is NoDeathChallenge)
            {
                challenge.Fail();
                return;
            }
            challenge.LevelRestart();
        }
        LevelSetupVR.CurrentLevelPlaycount++;
        MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(SceneManager.GetActiveScene().name, false, true, true);
    }

    /// <summary>
    /// Reaction to a hit, a throw or a shot, stronger with power.
    /// </summary>
    public virtual void ShakeGlowReaction(float power = 1f)
    {
        CameraShaker.Shake(power);
    }

    public void GodMode(bool enabled, bool silent)
    {
        LaughsInTheFaceOfDeath = enabled;
        if (!silent)
        {
            Debug.Log("God mode " + (enabled ? "on" : "off"));
        }
    }
}
