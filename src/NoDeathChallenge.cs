/*
 * Sends level progress back to the first level at construction and again after every reported
 * failure, once the base failure handling has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoDeathChallenge : Challenge
{
	public NoDeathChallenge(string showName, string description, string name, string[] mods, Dictionary<MonitorEnum, string> win = null, Dictionary<MonitorEnum, string> loose = null, string[] requirements = null, LevelSetupVR.LevelInfoVR[] levelsExcluded = null) : base(showName, description, name, mods, win, loose, requirements, levelsExcluded)
	{
		this.CurrentLevelID = 0;
	}

	public override void Fail()
	{
		base.Fail();
		this.CurrentLevelID = 0;
	}
}
