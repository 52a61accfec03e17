/*
 * Times a run through a level and keeps personal bests for game time or real time, chosen by the
 * SpeedrunGT modifier. Selecting a level sets the target time and resets the clock. Trigger starts
 * the clock, Update advances it and fails once when the target is passed, and Stop stores a better
 * time, shows the result and recounts beaten levels. Init sets CurrentLevelID to the number of
 * ready levels whose best beats the target.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SpeedrunChallenge : Challenge
{
	private LevelSetupVR.LevelInfoVR currentLevel;

	private float timeToBeat;

	public float RunTime;

	public bool StartClock;

	private bool challengeStop;

	private bool failed;

	private bool speedRunGT = false;

	public SpeedrunChallenge(string showName, string description, string name, string[] mods, Dictionary<MonitorEnum, string> win = null, Dictionary<MonitorEnum, string> loose = null, string[] requirements = null, LevelSetupVR.LevelInfoVR[] levelsExcluded = null)
		: base(showName, description, name, mods, win, loose, requirements, levelsExcluded)
	{
		speedRunGT = false;
		foreach(string s in mods)
        {
			if (s.Equals("SpeedrunGT"))
            {
				speedRunGT = true;
            }
        }
		Init();
		// Progress and completion come from the beaten-level count, so completion needs that count
		// to equal the size of the base level list.
		base.Progress = this.CurrentLevelID;
		base.IsComplete = (this.CurrentLevelID == base.Levels.Count);
	}

	public override void Update()
	{
		base.Update();
		if (!this.StartClock)
		{
			return;
		}
		// Game time follows Time.timeScale through deltaTime, while real time uses
		// unscaledDeltaTime and keeps counting when time is slowed.
		this.RunTime += (!VRModifiers.Instance.SpeedrunGT) ? Time.unscaledDeltaTime : Time.deltaTime;
		// The failed flag keeps the fail sound to one play per run; LevelRestart and Stop clear
		// it.
		if (this.RunTime > this.timeToBeat && !this.failed)
		{
			this.Fail();
		}
	}

	public override string  GetTextToShowOnHand()
	{
		return this.RunTime.ToString("00.00");
	}

	public override void Trigger()
	{
		base.Trigger();
		// Returns while the clock is already running or after Stop, so repeated triggers don't
		// restart the clock mid-run.
		if (this.StartClock || this.challengeStop)
		{
			return;
		}
		if (SceneManager.GetActiveScene().name.Equals("HackerRoomVR"))
		{
			return;
		}
		base.StartWatch = true;
		this.StartClock = true;
	}

	public override void OnLevelLoadFromSelection(string levelName)
	{
		this.challengeStop = false;
		this.currentLevel = MonoBehaviourSingleton<LevelSetupVR>.Instance.GetLevelByName(levelName);
		this.timeToBeat = ((!VRModifiers.Instance.SpeedrunGT) ? this.currentLevel.RealTime : this.currentLevel.GameTime);
		this.RunTime = 0f;
		this.StartClock = false;
		base.OnLevelLoadFromSelection(levelName);
	}

	public override void LevelRestart()
	{
		this.StartClock = false;
		this.challengeStop = false;
		this.RunTime = 0f;
		this.failed = false;
		base.LevelRestart();
	}

	public override void Fail()
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/FailChallenge"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
		this.failed = true;
	}

	public override void Stop()
	{
		if (!VRModifiers.Instance.SpeedrunGT && !VRModifiers.Instance.SpeedrunRT)
		{
			return;
		}
		base.StartWatch = false;
		bool newRecord = false;
		this.challengeStop = true;
		this.StartClock = false;
		// The previous best is read before it is overwritten below, so the record check compares
		// against the old best, not this run.
		float bestTimePB = (!VRModifiers.Instance.SpeedrunGT) ? this.currentLevel.BestRT : this.currentLevel.BestGT;
		// The bar is the lower of a recorded best and the target; e.g. a target of 60 and a best
		// of 45 gives 45, while a best of 0 means none and keeps 60.
		float timeToCheck = (bestTimePB > 0f && this.timeToBeat > bestTimePB) ? bestTimePB : this.timeToBeat;
		// Runs of half a second or less neither update bests nor count as records.
		if (this.RunTime > 0.5f)
		{
			if (VRModifiers.Instance.SpeedrunGT)
			{
				if (this.currentLevel.BestGT == 0f || this.currentLevel.BestGT > this.RunTime)
				{
					this.currentLevel.BestGT = this.RunTime;
				}
			}
			else if (this.currentLevel.BestRT == 0f || this.currentLevel.BestRT > this.RunTime)
			{
				this.currentLevel.BestRT = this.RunTime;
			}
			if (timeToCheck <= 0f || this.RunTime < timeToCheck)
			{
			    newRecord = true;
			}
		}
		string text = (!newRecord) ? "S>YOUR TIME" : "S>RECORD!";
		// Queues the result label and the time as a word pair 100 times in the main sequence.
		for (int i = 0; i < 100; i++)
		{
			MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord(text, 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f).AddWord("H>" + this.GetTextToShowOnHand(), 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f);
		}
		if (newRecord)
		{
			if (this.RunTime > 0)
            {
				VrTrackingSystem.Avatar.LeftController.SetActiveRedState(true);
				VrTrackingSystem.Avatar.RightController.SetActiveRedState(true);
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/explosion"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
			}
		}
		// The saved info is written back over the list entry with the same name, matched ignoring
		// case, before Init recounts from that list.
		this.currentLevel.Save();
		for (int j = 0; j < MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo.Count; j++)
		{
			if (MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[j].Name.Equals(this.currentLevel.Name, StringComparison.OrdinalIgnoreCase))
			{
				MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[j] = this.currentLevel;
				break;
			}
		}
		this.failed = false;
		this.Init();
		// Achievements update only when this stop leaves every level counted as beaten.
		if (this.CurrentLevelID == base.Levels.Count)
		{
			UpdateChallengeAchievements();
		}
	}

	public override void Init()
	{
		this.CurrentLevelID = 0;
		for (int i = 0; i < MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo.Count; i++)
		{
			if (MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].ChallengeReady)
			{
				// A best of 0 means no recorded time, so a level counts only with a nonzero best
				// below its target.
				bool levelBeaten = (!VRModifiers.Instance.SpeedrunGT) ? (MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].BestRT != 0f && MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].BestRT < MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].RealTime) : (MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].BestGT != 0f && MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].BestGT < MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo[i].GameTime);
				this.CurrentLevelID += ((!levelBeaten) ? 0 : 1);
			}
		}
	}
}
