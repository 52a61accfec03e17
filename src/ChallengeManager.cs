/*
 * Models a challenge run: a sequence of challenge-ready levels played in order, with per-challenge
 * progress stored through VRSaveManager and texts for the room's monitors. The constructor builds
 * the level list and loads two saved values: the count of levels cleared so far and the index of
 * the level to play next. During a run, GetLevel supplies the next scene name and Stop advances
 * both counters after each level. A failure, or reaching the end of the list, leads back to
 * HackerRoomVR. TenMinChallenge adds a clock in unscaled real time, fails the run when the clock
 * exceeds TimeLimit, and keeps a saved best time.
 */
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

public class Challenge
{
    public string ShowName;
    public string Description;

    public string Name;
    public float Progress;
    public string LastLevel;

    public string[] Mods;
    public List<LevelSetupVR.LevelInfoVR> Levels;

    /// <summary>
    /// Saved count of levels cleared in order; it equals Levels.Count once the challenge has been
    /// completed.
    /// </summary>
    public int LevelID;
    public bool IsComplete;

    public string[] ChallengesRequired;

    /// <summary>
    /// Index into Levels of the level to play now; it can lag behind LevelID while a completed
    /// challenge is replayed.
    /// </summary>
    public int CurrentLevelID;

    public bool ChallengeFailed;
    public bool ChallengeFinished;
    public bool StartWatch;

    public Dictionary<MonitorEnum, string> WinText;
    public Dictionary<MonitorEnum, string> LooseText;    


    /// <summary>
    /// Save keys are built from Name in the constructor, so two challenges with the same Name share
    /// saved progress.
    /// </summary>
    protected string ProgressSaveValue;
    protected string CurrentProgressSaveValue;

    public Challenge(string showName, string description, string name, string[] mods, Dictionary<MonitorEnum, string> win = null, Dictionary<MonitorEnum, string> loose = null, string[] requirements = null, LevelSetupVR.LevelInfoVR[] levelsExcluded = null) 
    {
        ShowName = showName;
        Description = description;
        Name = name;
        Mods = mods;
        Levels = new List<LevelSetupVR.LevelInfoVR>();

        bool validity = false;
        // validity is reassigned for each level, so a level is kept only if it is challenge-ready
        // and its name matches no excluded level.
        foreach(var lvl in MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo)
        {
            validity = lvl.ChallengeReady;
            if (levelsExcluded != null)
            {
                for (int i = 0; i < levelsExcluded.Length; i++)
                {
                    if (lvl.Name.Equals(levelsExcluded[i].Name)) validity = false;
                }
            }

            if (validity)
            {
                Levels.Add(lvl);
            }
        }

        ChallengesRequired = requirements;

        ProgressSaveValue = "challenge_" + Name;
        CurrentProgressSaveValue = "challenge_" + Name + "_current";

        LevelID = (int)VRSaveManager.Instance.GetValue(ProgressSaveValue, 0);
        // Progress is the fraction of levels cleared: 10 levels with LevelID 4 give 0.4.
        Progress = LevelID <= 0 || Levels.Count == 0 ? 0 : (float)LevelID / Levels.Count;
        IsComplete = LevelID == Levels.Count;

        // A completed challenge resumes from its own saved position, while an unfinished one
        // resumes at the first uncleared level. With 10 levels, LevelID 4 gives CurrentLevelID 4.
        // LevelID 10 reads the saved current index instead, and a stored 10 wraps to 0 below.
        CurrentLevelID = IsComplete ? (int)VRSaveManager.Instance.GetValue(CurrentProgressSaveValue, 0) : LevelID;

        if (CurrentLevelID >= Levels.Count) CurrentLevelID = 0;

        WinText = win;
        LooseText = loose;
    }

    /// <summary>
    /// Clears the outcome flags before a run; subclasses reset their own state in Init.
    /// </summary>
    public void ChallengeStart()
    {
        ChallengeFailed = false;
        ChallengeFinished = false;
        Init();
    }

    public string TextToShow(MonitorEnum monitor)
    {
        // The order of checks sets priority: lose text beats win text, and info text shows only
        // while ChallengeManager reports a challenge in progress.
        if (ChallengeFailed)
        {
            return LooseTextToShow(monitor);
        }
        else if (ChallengeFinished)
        {
            return WinTextToShow(monitor);
        }
        else if (ChallengeManager.InChallenge)
        {
            return InfoTextToShow(monitor);
        }

        return string.Empty;
    }

    public virtual string LooseTextToShow(MonitorEnum monitor)
    {
        // Requires the dictionary given to the constructor to hold an entry for this monitor.
        return LooseText[monitor];
    }

    public virtual string WinTextToShow(MonitorEnum monitor)
    {
        return WinText[monitor];
    }

    public virtual string InfoTextToShow(MonitorEnum monitor)
    {
        switch (monitor)
        {
            case(MonitorEnum.NearWindow): return Description;
            case(MonitorEnum.FrontLeft): return ShowName;
            // Shows the zero-based CurrentLevelID, so index 3 of 10 levels displays "Progress 3 /
            // 10".
            case(MonitorEnum.FrontRight): return ShowName + ";" + "Progress " + CurrentLevelID + " / " + Levels.Count;
            case(MonitorEnum.FrontMiddle): return "Level: " + CurrentLevelID;
        }

        return string.Empty;
    }

    public virtual string GetLevel()
    {
        string ret = string.Empty;
        // Reaching the end of the list closes the run: the index wraps to 0 for a later replay,
        // and the hub scene name is returned in place of a level.
        if (CurrentLevelID == Levels.Count)
        {
            IsComplete = true;
            CurrentLevelID = 0;
            ret = "HackerRoomVR";
            ChallengeFinished = true;

            // Runs after ChallengeFinished is set, so overrides can record results, such as the
            // best time in TenMinChallenge.
            FinishCHallenge();
        }
        else
        {
            ret = Levels[CurrentLevelID].Name;
        }
        return ret;
    }
    public void LevelFinish()
    {
    }

    public bool IsAvalible()
    {
        // No requirements, or an empty array, means the challenge is available; otherwise every
        // named challenge must be complete.
        if (ChallengesRequired == null) return true;
        for (int i = 0; i < ChallengesRequired.Length; i++)
        {
            if (!ChallengeManager.Instance.GetChallengeByName(ChallengesRequired[i]).IsComplete) return false;
        }

        return true;
    }

    public float GetProgress()
    {
        // Also stores the recomputed value back into Progress.
        return Progress = LevelID <= 0 || Levels.Count == 0 ? 0 : (float)LevelID / Levels.Count;
    }
    public virtual void Update()
    {
    }
    public virtual void Trigger()
    {
    }

    protected void UpdateChallengeAchievements()
    {
        // Names are compared ignoring case. A matching name unlocks one achievement, and every
        // name, matched or not, is passed to the GgEz field list.
        if (Name.Equals("10MinChallange", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.NoSweat);
        }
        else if (Name.Equals("NoGunsAllowed", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.WhoNeedsGuns);
        }
        else if (Name.Equals("NoDeath", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.Rougelike);
        }
        else if (Name.Equals("SniperChallenge", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.Better);
        }
        else if (Name.Equals("Hardcore", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.Harder);
        }
        else if (Name.Equals("SpeedrunRT", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.Faster);
        }
        else if (Name.Equals("SpeedrunGT", StringComparison.OrdinalIgnoreCase))
        {
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.TakeYourTime);
        }

        AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, Name);
    }

    public virtual void Stop()
    {
        // Saved progress advances only when the cleared level is the frontier level, so replaying
        // earlier levels of a completed challenge leaves LevelID as it is. With 5 levels, LevelID
        // 2 and CurrentLevelID 2 become 3 and 3. With CurrentLevelID 1 and LevelID 5, only
        // CurrentLevelID moves, to 2.
        if (CurrentLevelID == LevelID && LevelID < Levels.Count)
        {
            LevelID++;
            VRSaveManager.Instance.SetValue(ProgressSaveValue, LevelID);
        }

        if (CurrentLevelID < Levels.Count)
        {
            CurrentLevelID++;
            VRSaveManager.Instance.SetValue(CurrentProgressSaveValue, CurrentLevelID);
        }

        // Clearing the last level turns both controllers red, plays the explosion clip and grants
        // achievements; the run itself ends on the next GetLevel call.
        if (CurrentLevelID == Levels.Count)
        {
            VrTrackingSystem.Avatar.LeftController.SetActiveRedState(true);
            VrTrackingSystem.Avatar.RightController.SetActiveRedState(true);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/explosion"], null, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
            UpdateChallengeAchievements();
        }
    }
    public virtual void Resume()
    {
    }

    public virtual void Fail()
    {
        // ChallengeFailed is set before the hub loads, so TextToShow there picks the lose text.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/FailChallenge"], null, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
        ChallengeFailed = true;
        MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, true, true);
    }

    public virtual void FinishCHallenge()
    {
    }

    public virtual void OnLevelLoadFromSelection(string levelName)
    {
    }

    public virtual void LevelRestart()
    {
    }

    public virtual string GetTextToShowOnHand()
    {
        return string.Empty;
    }

    public virtual float GetTime()
    {
        return 0f;
    }

    public virtual void Init() { }
}

/// <summary>
/// Adds a countdown: RunTime counts real seconds while the clock runs, and the run fails once
/// RunTime passes TimeLimit.
/// </summary>
public class TenMinChallenge : Challenge
{
    public float TimeLimit;
    public float RunTime;
    /// <summary>
    /// Number of frames to skip before counting time, so the first frames after the clock starts or
    /// resumes add nothing.
    /// </summary>
    private int frameMiss = 3;
    public float CurrentRecord;
    private bool StartClock;
    private bool NewRecord;

    private int currentMinute = 10;

    /// <summary>
    /// Marks that Trigger has started the clock in this run, so Resume restarts the clock only
    /// after that.
    /// </summary>
    private bool timeStart;

    public TenMinChallenge(string showName, string description, string name, string[] mods, Dictionary<MonitorEnum, string> win = null, Dictionary<MonitorEnum, string> loose = null, string[] requirements = null, LevelSetupVR.LevelInfoVR[] levelsExcluded = null, float timeLimit = 0f) : base(showName, description, name, mods, win, loose, requirements, levelsExcluded)
    {
        TimeLimit = timeLimit;

        if(IsComplete)
        {
            // The best time is read only for a challenge that is already complete; otherwise it
            // stays 0, which FinishCHallenge treats as no record.
            CurrentRecord = (float)VRSaveManager.Instance.GetValue(Name + "_bestTime", 0f);
        }
    }

    public override void Update()
    {
        base.Update();

        if (StartClock && !ChallengeFinished && !ChallengeFailed)
        {
            if(frameMiss > 0)
            {
                frameMiss--;
                return;
            }
            // Unscaled delta time keeps the clock at real speed whatever Time.timeScale is.
            RunTime += Time.unscaledDeltaTime;

            if (RunTime > TimeLimit)
            {
                Fail();
            }
        }
    }

    public override string GetTextToShowOnHand()
    {
        float timeLeft = TimeLimit - RunTime;

        // The cast applies before the division: 125.7 seconds left gives 2 minutes and 5 seconds,
        // shown as "TIME LEFT;2:05".
        int timeLeftMinutes = (int)timeLeft / 60;
        int timeLeftSeconds = (int)timeLeft % 60;

        string sec = timeLeftSeconds < 10 ? "0" + timeLeftSeconds : timeLeftSeconds.ToString();

        return "TIME LEFT;" + timeLeftMinutes + ":" + sec;
    }

    public override void Trigger()
    {
        base.Trigger();
        
        if (StartClock) return;
        // The clock never starts in the hub scene, and a running clock is not restarted, so
        // repeated triggers leave RunTime counting.
        if (SceneManager.GetActiveScene().name.Equals("HackerRoomVR")) return;

        StartWatch = true;
        timeStart = true;
        StartClock = true;
    }

    public override void Fail()
    {
        // The base Fail loads the hub first; the resets below then clear the run and the saved
        // current index.
        base.Fail();
        RunTime = 0;
        CurrentLevelID = 0;
        currentMinute = 10;
        timeStart = false;
        StartClock = false;
        VRSaveManager.Instance.SetValue(CurrentProgressSaveValue, CurrentLevelID);

        // An unfinished challenge loses all saved progress on failure. A completed one keeps
        // LevelID at Levels.Count and stays complete.
        if (LevelID != Levels.Count)
        {
            LevelID = 0;
            VRSaveManager.Instance.SetValue(ProgressSaveValue, LevelID);
        }
    }

    public override float GetTime()
    {
        return RunTime;
    }

    public override void Init()
    {
        base.Init();
        RunTime = 0;
        NewRecord = false;
    }

    public override void Stop()
    {
        base.Stop();
        // Pauses the clock between levels until Resume restarts it.
        StartClock = false;
    }

    public override void Resume()
    {
        if (!timeStart) return;

        base.Resume();
        // Skips three frames again before time resumes counting.
        frameMiss = 3;
        StartClock = true;
    }

    public override string WinTextToShow(MonitorEnum monitor)
    {
        // RunTime 547.3 gives 9 minutes and 7 seconds, shown as "9:07".
        int runMinutes = (int)RunTime / 60;
        int runSeconds = (int)RunTime % 60;

        string sec = runSeconds < 10 ? "0" + runSeconds : runSeconds.ToString();

        switch (monitor)
        {
            case (MonitorEnum.NearWindow):
                {
                    return "You Have Won";
                }
            case (MonitorEnum.FrontLeft):
                {
                    return NewRecord ? "New Record!" : "You Have Won";
                }
            case (MonitorEnum.FrontRight):
                {
                    return "Your Time;" + runMinutes + ":" + sec;
                }
            case (MonitorEnum.FrontMiddle):
                {
                    return string.Empty;
                }
        }

        // Monitors not handled above fall back to the win texts given to the constructor.
        return base.WinTextToShow(monitor);
    }

    public override void FinishCHallenge()
    {
        base.FinishCHallenge();
        StartWatch = false;
        StartClock = false;
        
        // A record under one second counts as no stored record, so the first finish always sets
        // one; after that, only a faster run replaces it.
        if(CurrentRecord > RunTime || CurrentRecord < 1)
        {
            CurrentRecord = RunTime;
            NewRecord = true;
            VRSaveManager.Instance.SetValue(Name + "_bestTime", CurrentRecord);
        }
    }
}
