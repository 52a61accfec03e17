/*
 * Runs a kill-count challenge over the levels that set a positive kill target, and counts how many
 * of them have a best above that target. Selecting a level caches its info and target for the hand
 * text. A restart saves the scene's kill total as the level's best when it is higher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndlessChallenge : Challenge
{
	private LevelSetupVR.LevelInfoVR currentLevel;

	private int KillsToBeat;

	public EndlessChallenge(string showName, string description, string name, string[] mods, Dictionary<MonitorEnum, string> win = null, Dictionary<MonitorEnum, string> loose = null, string[] requirements = null, LevelSetupVR.LevelInfoVR[] levelsExcluded = null) : base(showName, description, name, mods, win, loose, requirements, levelsExcluded)
	{
		base.Levels.Clear();
		foreach (LevelSetupVR.LevelInfoVR levelInfoVR in MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo)
		{
			if (levelInfoVR.KillsNeeded > 0)
			{
				base.Levels.Add(levelInfoVR);
			}
		}
		foreach (LevelSetupVR.LevelInfoVR level in base.Levels)
		{
			// A level counts as beaten only when its best strictly exceeds the target, e.g. 20
			// needed and a best of 20 does not count.
			bool beaten = level.BestKillCount > level.KillsNeeded;
			this.CurrentLevelID += ((!beaten) ? 0 : 1);
		}
	}

	public override void Fail()
	{
	}

	public override void OnLevelLoadFromSelection(string levelName)
	{
		// An empty name keeps the previously selected level and target.
		if (levelName == string.Empty)
		{
			return;
		}
		this.currentLevel = MonoBehaviourSingleton<LevelSetupVR>.Instance.GetLevelByName(levelName);
		this.KillsToBeat = this.currentLevel.KillsNeeded;
		base.OnLevelLoadFromSelection(levelName);
	}

	public override void Update()
	{
		base.Update();
	}

	public override float GetTime()
	{
		return 0f;
	}

	public override string GetTextToShowOnHand()
	{
		// The "R" marker sits on the BEAT part until the best passes the target, then moves to the
		// BEST part.
		bool beaten = this.KillsToBeat < this.currentLevel.BestKillCount;
		return string.Concat(new object[]
		{
			(!beaten) ? "R" : string.Empty,
			"H>  BEAT: ",
			this.KillsToBeat,
			";",
			(!beaten) ? string.Empty : "R",
			"H>BEST: ",
			this.currentLevel.BestKillCount
		});
	}

	public override void LevelRestart()
	{
		EndlessVRFlowControl endlessVRFlowControl = UnityEngine.Object.FindObjectOfType<EndlessVRFlowControl>();
		// Only a higher total overwrites and saves the best, so a weaker run leaves the record
		// untouched.
		if (endlessVRFlowControl.totalKilled > this.currentLevel.BestKillCount)
		{
			this.currentLevel.BestKillCount = endlessVRFlowControl.totalKilled;
			this.currentLevel.Save();
		}
	}

	public override void Init()
	{
		this.CurrentLevelID = 0;
		foreach (LevelSetupVR.LevelInfoVR levelInfoVR in MonoBehaviourSingleton<LevelSetupVR>.Instance.LevelsInfo)
		{
			if (levelInfoVR.KillsNeeded > 0)
			{
				bool beaten = levelInfoVR.BestKillCount > levelInfoVR.KillsNeeded;
				this.CurrentLevelID += ((!beaten) ? 0 : 1);
			}
		}
	}
}
