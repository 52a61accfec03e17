/*
 * Registers the game's VR levels in a fixed order, restores each level's saved bests, and drives
 * scene transitions between levels. The list order is the progression. GetNextLevelName follows it
 * to pick the level after the last one played, and SaveIfHighest compares list positions to keep
 * the furthest level reached. LoadLevelInternal chooses the target scene (the challenge's next
 * level, the hacker room after the game is finished, or the next level in order). It then clears
 * held pickups, words and text, and schedules a reset, an async scene load and its activation
 * through DelayedInvokeMarshal. Static fields keep their values across scene loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Utilities;


using ObdaDex;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.CameraEffects;

using Debug=UnityEngine.Debug;

using Random= UnityEngine.Random;


public class LevelSetupVR : MonoBehaviourSingleton<LevelSetupVR>
{
    public static bool IsEndless;
    public static int CurrentLevelPlaycount;
    /// <summary>
    /// Ordered from first to last in progression. GetNextLevelName and SaveIfHighest both depend on
    /// index positions, so inserting or moving an entry changes which level follows which and which
    /// one counts as highest.
    /// </summary>
    public readonly List<LevelInfoVR> LevelsInfo = new List<LevelInfoVR>();
    public static int CurrentGameKills;
    public static LevelInfo CurrentLevelInfo;

    /// <summary>
    /// Holds the scene left by the most recent load, read from the active scene unless
    /// VRLaunch.loadedFromHackerRoom is set. Its start value "none" matches no level.
    /// </summary>
    public static string PreviousLevelName = "none";
    /// <summary>
    /// Holds the last level left that was not HackerRoomVR, so a visit to the hacker room does not
    /// break progression.
    /// </summary>
    private static string lastLevel = String.Empty;
    private static bool loadOnce;
    private static Action resetLoadingAction;

    public override void Awake()
    {
        base.Awake();

        // The arguments are a real time, a game time, whether the level is challenge-ready
        // (default true) and a kill count (default 0). Only the last five entries set a kill
        // count.
        LevelsInfo.Add(new LevelInfoVR("VRLaunch", 25, 25, false));
        LevelsInfo.Add(new LevelInfoVR("HackerRoomVR", 25, 25, false));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_ReverseFall", 25, 25, false));
        LevelsInfo.Add(new LevelInfoVR("CageFight_VR", 25, 25, false));

        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_Corridor", 25, 25, false));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_Dojo", 25, 25, false));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_AirportControl", 23, 10));
        LevelsInfo.Add(new LevelInfoVR("JalvazoVR_Test", 20, 6));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_TheBridge2", 23, 9));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_Helipad", 22, 8));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_NewDarkAlley", 26, 9));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_Graveyard", 27, 9));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_SHMUP", 29, 9));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_TheyAreYourTools", 999, 25, false));
        LevelsInfo.Add(new LevelInfoVR("JalvazoVR_Staircase", 38, 9));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_BreakIn", 20, 9));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_Airplane", 32, 11));
        LevelsInfo.Add(new LevelInfoVR("JalvazoVR_BeltatixDesperadosBar", 30, 8));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_OilTank2", 28, 8));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_TheRestaurant", 34, 13));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_TowerTop", 42, 15));

        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_TheRoomEndless", 25, 25, false, 80));
        LevelsInfo.Add(new LevelInfoVR("BeltatixVR_CeoSuite_Endless", 25, 25, false, 100));
        LevelsInfo.Add(new LevelInfoVR("JalvazoVr_EndlessLobby_P", 25, 25, false, 60));
        LevelsInfo.Add(new LevelInfoVR("DorbebexVR_TheLoftEndless", 25, 25, false, 80));
        LevelsInfo.Add(new LevelInfoVR("JalvazoVR_DinnerEndless", 25, 25, false, 70));

        // Saved data is loaded only after every entry is registered, replacing the zero bests with
        // any stored ones.
        foreach (var levelInfo in LevelsInfo)
        {
            levelInfo.Load();
        }
    }

    public void SaveLevels()
    {
        foreach (var levelInfo in LevelsInfo)
        {
            levelInfo.Save();
        }
    }

    /// <summary>
    /// Does a case-sensitive match and returns the first entry with that name, or null.
    /// GetNextLevelName ignores case, so the two can disagree on a name that differs only in case.
    /// </summary>
    public LevelInfoVR GetLevelByName(string name)
    {
        LevelInfoVR result = null;
        for (var i = 0; i < LevelsInfo.Count; i++)
        {
            if (LevelsInfo[i].Name.Equals(name))
            {
                result = LevelsInfo[i];
                break;
            }
        }
        return result;
    }

    public string GetNextLevelName(string levelName)
    {
        // The loop stops one short of the end so i + 1 is always a valid index. The last entry, an
        // unknown name or an empty name falls through to index 2, "BeltatixVR_ReverseFall".
        for (var i = 0; i < LevelsInfo.Count - 1; i++)
        {
            if (LevelsInfo[i].Name.Equals(levelName, StringComparison.OrdinalIgnoreCase))
            {
                // For example, "VRLaunch" at index 0 yields "HackerRoomVR".
                return LevelsInfo[i + 1].Name;
            }
        }

        Debug.LogError("First game start or level name not found: " + levelName);
        return LevelsInfo[2].Name;
    }

    public void LoadLevelInternal(string levelName = "", bool quickLoad = false, bool withWhiteout = true, bool forceLoad = false)
    {
        // In a challenge with no speedrun modifier and no forceLoad, the challenge's next level
        // replaces any name passed in.
        if (ChallengeManager.InChallenge && !forceLoad && !(VRModifiers.Instance.SpeedrunGT || VRModifiers.Instance.SpeedrunRT))
        {
            levelName = ChallengeManager.Instance.NextLevel();
        }
        else
        {
            // Once the game is finished and progress has not been restarted, outside demo mode, an
            // empty name leads back to HackerRoomVR. A given name is kept.
            if ((bool)VRSaveManager.Instance.GetValue("gameFinished", false) &&
               !(bool)VRSaveManager.Instance.GetValue("progressRestart", false) &&
               !VrGame.DemoMode)
            {
                if (levelName == string.Empty)
                    levelName = "HackerRoomVR";
            }
            else
            {
                if (!VRLaunch.loadedFromHackerRoom)
                    PreviousLevelName = SceneManager.GetActiveScene().name;
                // HackerRoomVR is never stored in lastLevel, so leaving the hacker room resumes
                // after the level played before it. With "none" or an unlisted scene,
                // GetNextLevelName uses its fallback.
                if (PreviousLevelName != "HackerRoomVR")
                    lastLevel = PreviousLevelName;
                if (levelName == string.Empty)
                {
                    levelName = GetNextLevelName(lastLevel);
                }
            }
        }

        // The transition effect and exit sound play, and the epicentre is set to the head
        // position, only when loading progress is already above 0.1.
        if (GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress > 0.1f)
        {
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].Play();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].TimeScale = 1f;
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzExit"], null, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, false, true).gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = VrTrackingSystem.Avatar.Head.position;
        }

        // Any pickup held in either hand is shattered before the scene changes.
        if(VrTrackingSystem.Avatar.LeftController.CurrentPickup != null)
        {
            VrTrackingSystem.Avatar.LeftController.CurrentPickup.Shatter(false);
        }

        if(VrTrackingSystem.Avatar.RightController.CurrentPickup != null)
        {
            VrTrackingSystem.Avatar.RightController.CurrentPickup.Shatter(false);
        }

        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutBGFader();

        AsyncOperation loading = null;

        // Pending words are cancelled before the list is cleared, so none keep displaying into the
        // next scene.
        foreach (var word in MonoBehaviourSingleton<MindController>.Instance.MainSequence().words)
        {
            word.CancelDisplayingWord();
        }
        MonoBehaviourSingleton<MindController>.Instance.MainSequence().words.Clear();

        foreach (TextMesh tx in FindObjectsOfType<TextMesh>())
        {
            tx.gameObject.SetActive(false);
        }
        // Dropping all queued invokes first stops callbacks from the departing scene from firing
        // mid-transition. The three enqueues below use delays of 1, 1.1 and 2 seconds, or 0.1,
        // 0.15 and 0.3 with quickLoad.
        MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.CancelAll();
        // The reset action is built once and cached in resetLoadingAction, then reused on every later load. It
        // captures no locals, so one instance serves every call.
        MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(resetLoadingAction ?? (resetLoadingAction = () =>
        {
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0;
            GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0;
            Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0);
            Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0);
            TimeControl.forcedTimeScale = -1f;
            VrTrackingSystem.Avatar.LeftController.gameObject.SetActive(false);
            VrTrackingSystem.Avatar.RightController.gameObject.SetActive(false);
        }), 1 * (!quickLoad ? 1 : 0.1f), true);

        // loading is a local shared by this callback and the next one. It is assigned only here,
        // so the activation callback depends on this one running first.
        MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
        {
            Eltalin.SetStateContext(levelName);
            loading = SceneManager.LoadSceneAsync(levelName);
            // Unity keeps the loaded scene inactive until the last callback sets
            // allowSceneActivation to true.
            loading.allowSceneActivation = false;
        }, !quickLoad ? 1.1f : 0.15f, true);

        MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
        {
            // This CancelAll also drops anything queued after the load began.
            MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.CancelAll();
            loading.allowSceneActivation = true;
            MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.forceBlackSkybox = false;
        }, !quickLoad ? 2f : 0.3f, true);

        // Runs at once, before any queued callback, so SaveIfHighest still sees the departing
        // scene as the active one.
        SaveIfHighest(levelName);
    }

    public void SaveIfHighest(string levelName)
    {
        // No progress is recorded in a challenge or in demo mode.
        if (ChallengeManager.InChallenge || VrGame.DemoMode)
            return;
        try
        {
            // Going to a hacker level from anywhere but VRLaunch sets finishedInHacker and leaves
            // the highest level untouched. From VRLaunch the call falls through, and HackerRoomVR
            // is ranked at index 1 like any other level.
            if (levelName.Contains("Hacker"))
            {
                var thisLevel = SceneManager.GetActiveScene();
                if (!thisLevel.name.Contains("VRLaunch"))
                {
                    VRSaveManager.Instance.SetValue("finishedInHacker", true);
                    return;
                }
            }

            VRSaveManager.Instance.SetValue("finishedInHacker", false);

            var highestFinishedLevel = (string)VRSaveManager.Instance.GetValue("highestfinishedLevel", string.Empty);
            int currentHighestFinishedLevelIndex = 0;
            int levelSaveIndex = 0;
            for (var i = 0; i < LevelsInfo.Count; i++)
            {
                if (LevelsInfo[i].Name == levelName)
                    levelSaveIndex = i;
                if (LevelsInfo[i].Name == highestFinishedLevel)
                    currentHighestFinishedLevelIndex = i;
            }
            // An index stays 0 when its name is not in the list. Because the test is <=, an
            // unknown or empty saved level always gets overwritten. For example, saved
            // "CageFight_VR" (3) and loading "BeltatixVR_Dojo" (5) stores "BeltatixVR_Dojo", while
            // loading "VRLaunch" (0) does not.
            if (currentHighestFinishedLevelIndex <= levelSaveIndex)
            {
                VRLaunch.loadedFromHackerRoom = false;
                VRSaveManager.Instance.SetValue("highestfinishedLevel", levelName);
            }
        }
        catch (Exception ex)
        {
            Debug.Log("dzien dobry, coś się popsuło: " + ex);
        }
    }

    /// <summary> Returns LevelInfo based on provided scene file name. </summary>
    /// <param name="levelName"> File name of the scene to return LevelInfo for </param>
    public static LevelInfoVR GetLevelInfoBySceneFileName(string levelName, int defID = -1)
    {
        // Uses the same first-match search as GetLevelByName but compares SceneFileName with ==,
        // returning null when nothing matches.
        LevelInfoVR result = null;
        for (var i = 0; i < MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo.Count; i++)
        {
            if (MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].SceneFileName == levelName)
            {
                result = MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// OptIn limits the JSON to the three JsonProperty bests. Name, target times, kill count and
    /// the challenge flag come only from the constructor calls in Awake.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LevelInfoVR
    {
        public string Name;
        public float RealTime;
        public float GameTime;
        public int KillsNeeded;
        public bool ChallengeReady;
        public string SceneFileName;

        [JsonProperty]
        public float BestRT { get; set; }
        [JsonProperty]
        public float BestGT { get; set; }
        [JsonProperty]
        public int BestKillCount { get; set; }

        public LevelInfoVR(string name, float rt, float gt, bool challengeReady = true, int killCount = 0)
        {
            Name = name;
            RealTime = rt;
            GameTime = gt;
            ChallengeReady = challengeReady;
            KillsNeeded = killCount;
        }

        public void Load()
        {
            // Each level's JSON is stored under its Name as the key. With nothing saved, the bests
            // stay at zero.
            var savedStuff = VRSaveManager.Instance.GetValue(Name, null);
            if (savedStuff != null)
            {
                var load = savedStuff as string;
                // Only the three bests are copied from the deserialized object into this
                // registered instance.
                var r = JsonConvert.DeserializeObject<LevelInfoVR>(load);
                BestGT = r.BestGT;
                BestRT = r.BestRT;
                BestKillCount = r.BestKillCount;
            }
        }

        public void Save()
        {
            // Writes the same three bests that Load reads back, under the same Name key.
            string json = JsonConvert.SerializeObject(this);
            VRSaveManager.Instance.SetValue(Name, json);
        }
    }
}
