/*
 * Holds a challenge's name, identifiers, prize and the mod field values it requires, and reports a
 * total and a finished count through out parameters.
 */
using System.Collections.Generic;

public class ChallengeInfo
{
	public string Name = string.Empty;

	// List of field values the mod should have
	public List<ModInfo> ModFields = new List<ModInfo>();

	public int ID = -1;
	public string GrandPrize = string.Empty;
	public string HighestFinishedLevelName = string.Empty;
	public int UnlockRequirement = -1;

	//method returns totalCount and totalFinishedCount
	public void GetChallengeProgress(out int totalCount, out int finishedCount)
	{
		// Only IDs 7 and 8 go to the red-times count; every other ID reports zero total and zero
		// finished.
		if (ID == 7 || ID == 8)
		{
			GetChallengeRedTimesProgress(out totalCount, out finishedCount);
		}
		else
		{
			totalCount = 0;
			finishedCount = 0;
		}
	}

	public void GetChallengeRedTimesProgress(out int totalCount, out int finishedCount)
	{
		totalCount = 0;
		finishedCount = 0;
	}

}
