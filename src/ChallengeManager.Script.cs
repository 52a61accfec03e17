using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Owns the challenges, runs the current one across scene loads and switches the VR modifiers that
/// its Mods name. Progress and best times are saved by the challenges themselves.
/// </summary>
public class ChallengeManager : MonoBehaviourSingleton<ChallengeManager>
{
    public static bool InChallenge;

    private List<Challenge> challenges;
    private Challenge current;

    /// <summary>
    /// Built on first use, after the save has been loaded, because each challenge reads its
    /// progress when it is made.
    /// </summary>
    private List<Challenge> Challenges
    {
        get
        {
            if (challenges == null)
            {
                var lose = Texts("YOU FAILED", "CHALLENGE;FAILED", "TRY;AGAIN", string.Empty);
                challenges = new List<Challenge>
                {
                    new TenMinChallenge("10 MINUTES", "Finish every level in ten minutes", "10MinChallange", new[] { "TenMinRun" }, Texts("You Have Won", "You Have Won", string.Empty, string.Empty), lose, null, null, 600f),
                    new Challenge("NO GUNS ALLOWED", "Guns have no ammo", "NoGunsAllowed", new[] { "NoAmmo" }, Texts("You Have Won", "NO GUNS;ALLOWED", "COMPLETE", string.Empty), lose),
                    new NoDeathChallenge("NO DEATH", "One death sends you back to the start", "NoDeath", new string[0], Texts("You Have Won", "NO DEATH", "COMPLETE", string.Empty), lose),
                    new Challenge("SNIPER", "One bullet a gun, only headshots kill", "SniperChallenge", new[] { "OneShoot", "HeadshotOnly" }, Texts("You Have Won", "SNIPER", "COMPLETE", string.Empty), lose),
                    new Challenge("HARDCORE", "Faster time and the mind wave", "Hardcore", new[] { "FasterTimescale", "MindWaveOn" }, Texts("You Have Won", "HARDCORE", "COMPLETE", string.Empty), lose),
                    new SpeedrunChallenge("SPEEDRUN", "Beat each level's real time", "SpeedrunRT", new[] { "SpeedrunRT" }, Texts("You Have Won", "SPEEDRUN", "COMPLETE", string.Empty), lose),
                    new SpeedrunChallenge("SPEEDRUN GAME TIME", "Beat each level's game time", "SpeedrunGT", new[] { "SpeedrunGT" }, Texts("You Have Won", "SPEEDRUN;GAME TIME", "COMPLETE", string.Empty), lose),
                    new EndlessChallenge("ENDLESS", "Beat the kill count of each arena", "Endless", new[] { "Endless" }, Texts("You Have Won", "ENDLESS", "COMPLETE", string.Empty), lose),
                };
            }
            return challenges;
        }
    }

    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private static Dictionary<MonitorEnum, string> Texts(string nearWindow, string frontLeft, string frontRight, string frontMiddle)
    {
        return new Dictionary<MonitorEnum, string>
        {
            { MonitorEnum.NearWindow, nearWindow },
            { MonitorEnum.FrontLeft, frontLeft },
            { MonitorEnum.FrontRight, frontRight },
            { MonitorEnum.FrontMiddle, frontMiddle },
        };
    }

    public Challenge GetChallengeByName(string name)
    {
        return Challenges.Find(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public Challenge GetCurrent()
    {
        return current;
    }

    /// <summary>
    /// Only the challenge's modifiers are on while it runs.
    /// </summary>
    public void StartNewChallenge(Challenge challenge)
    {
        ClearMods();
        current = challenge;
        foreach (var mod in challenge.Mods)
        {
            typeof(VRModifiers).GetField(mod).SetValue(VRModifiers.Instance, true);
        }
        InChallenge = true;
        current.ChallengeStart();
    }

    public void ClearMods()
    {
        foreach (var field in typeof(VRModifiers).GetFields())
        {
            if (field.FieldType == typeof(bool) && !field.IsStatic)
            {
                field.SetValue(VRModifiers.Instance, false);
            }
        }
    }

    /// <summary>
    /// Ends the run; the challenge stays current so the hub can still show its result.
    /// </summary>
    public void FinishChallenge()
    {
        InChallenge = false;
    }

    public void NullCurrent()
    {
        current = null;
    }

    /// <summary>
    /// The level a challenge load goes to, picked by the current challenge.
    /// </summary>
    public string NextLevel()
    {
        return current.GetLevel();
    }

    private void Update()
    {
        if (!InChallenge)
        {
            return;
        }
        current.Update();
        // The clock starts once the level itself runs, not while its sub-scene waits in the
        // Zwischenplatz; the challenges ignore repeated triggers and the hub room.
        if (!OmniVRSubScene.Pause)
        {
            current.Trigger();
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!LevelSelect.LevelLoaded)
        {
            return;
        }
        LevelSelect.LevelLoaded = false;
        if (InChallenge)
        {
            current.OnLevelLoadFromSelection(scene.name);
        }
    }
}
