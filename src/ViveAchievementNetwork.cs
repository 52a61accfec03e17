/*
 * Connects the achievement system to Steam stats and achievements. InitializeNetwork registers
 * three Steam callbacks and requests the user's stats. When the stats arrive, OnUserStatsRecieved
 * seeds every entry of AchievementsSystem.AchievementsList, as long as state is Setup or
 * ForceUpdate, and then notifies AchievementsSystem. The update methods write a stat named
 * statisticPrefix plus the id and then call StoreStats. Steam answers through OnUserStatsStored,
 * which only logs, and OnUserAchievementStored, which unlocks the matching local achievement.
 */
using System.Collections.Generic;

public class ViveAchievementNetwork : AchievementsNetwork
{
	public NetworkState state;
	public const string achievementPrefix = "Achiv_";
	public const string statisticPrefix = "Stat_";
	Steamworks.Callback<Steamworks.UserStatsReceived_t> userStatsRecievedCallback;
	Steamworks.Callback<Steamworks.UserStatsStored_t> userStatsStoredCallback;
	Steamworks.Callback<Steamworks.UserAchievementStored_t> userAchievementStoredCallback;


	/// <summary>
	/// Returns false without registering anything when Steam is not connected. With
	/// resetAchievements, Steam's stats are wiped first and state is set to ForceUpdate, so the
	/// next stats callback re-seeds every achievement.
	/// </summary>
	public override bool InitializeNetwork(bool resetAchievements = false)
	{
		if (SteamNetworkSystem.Connected)
		{
			userStatsRecievedCallback = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsRecieved);
			userStatsStoredCallback = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
			userAchievementStoredCallback = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnUserAchievementStored);

			if (!resetAchievements)
			{
				// Request user's statistics
				state = NetworkState.Setup;
				UpdateAchievementsProgress();
			}
			else
			{
				// Clear achievements and set the state to ForceUpdate
				state = NetworkState.ForceUpdate;
				ClearAchievements();
				UpdateAchievementsProgress();
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Ignores results for other game ids and any callback that arrives after state has left Setup
	/// or ForceUpdate.
	/// </summary>
	void OnUserStatsRecieved(Steamworks.UserStatsReceived_t statsRecievedData)
	{
		// Make sure it's this appID
		if (statsRecievedData.m_nGameID == SteamNetworkSystem.GameId)
		{
			if (state == NetworkState.Setup || state == NetworkState.ForceUpdate)
			{
				foreach (KeyValuePair<AchievementId, Achievement> achiev in AchievementsSystem.AchievementsList)
				{
					int steamStatNum = -1;
					bool steamAchUnlocked = false;

					// Both names are built from the enum name: for an id X they are "Stat_X" and
					// "Achiv_X". If either read fails, that achievement is left uninitialized.
					if (Steamworks.SteamUserStats.GetStat(statisticPrefix + achiev.Key, out steamStatNum))
					{
						if (Steamworks.SteamUserStats.GetAchievement(achievementPrefix + achiev.Key, out steamAchUnlocked))
						{
							// Counter achievements take the unlock flag and the stat. Trigger
							// achievements count as achieved only when the stat is exactly 1, the
							// value UpdateAchievementTrigger writes.
							if (achiev.Value.type == AchievementType.Counter)
							{
								AchievementsSystem.InitializeAchievement(achiev.Key, steamAchUnlocked, steamStatNum);
							}
							else if (achiev.Value.type == AchievementType.Trigger)
							{
								AchievementsSystem.InitializeAchievement(achiev.Key, steamStatNum == 1);
							}
							else if (achiev.Value.type == AchievementType.Recorder)
							{
								// A Recorder stat of 0 or 1 is not passed on; only the unlock flag
								// is used.
								if (steamStatNum > 1)
								{
									AchievementsSystem.InitializeAchievement(achiev.Key, steamAchUnlocked, steamStatNum);
								}
								else
								{
									AchievementsSystem.InitializeAchievement(achiev.Key, steamAchUnlocked);
								}
								}
							else if (achiev.Value.type == AchievementType.FieldList)
							{
								// FieldList achievements store their fields packed into the single
								// int stat, and IntToFields unpacks them.
								var fields = achiev.Value.IntToFields(steamStatNum);
								AchievementsSystem.InitializeAchievement(achiev.Key, steamAchUnlocked, fields);
							}
						}
						if (AchievementsSystem.DebugInitialization)
						{
							if (achiev.Value.initialized)
							{
								UnityEngine.Debug.Log("Achievement " + achiev.Key + " initialized");
							}
							else
							{
								UnityEngine.Debug.LogWarning("Achievement " + achiev.Key + " statistic found but there probably is no achievement record on Steamworks!");
							}
						}
					}
					else
					{
						if (AchievementsSystem.DebugInitialization)
						{
							UnityEngine.Debug.LogWarning("Achievement " + achiev.Key + " statistic not found and initialize failed!");
						}
					}
					state = NetworkState.ReadyToGo;
				}
				// The board is refreshed and initialization is announced once, after the loop has
				// visited every achievement.
				AchievementsSystem.UpdateAchievementsBoard();
				AchievementsSystem.OnAchievementsInitialized();
			}

		}
	}

	void OnUserStatsStored(Steamworks.UserStatsStored_t statsStoredData)
	{
		if (statsStoredData.m_nGameID == SteamNetworkSystem.GameId)
		{
			if (statsStoredData.m_eResult == Steamworks.EResult.k_EResultOK)
			{
				UnityEngine.Debug.Log("StoreStats - success");
			}
			else if (statsStoredData.m_eResult == Steamworks.EResult.k_EResultInvalidParam)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				UnityEngine.Debug.Log("StoreStats - some failed to validate");
			}
			else
			{
				UnityEngine.Debug.Log("StoreStats - failed, " + statsStoredData.m_eResult);
			}
		}
	}

	/// <summary>
	/// Fires when Steam reports an achievement stored at full progress. Removing the "Achiv_"
	/// prefix leaves the enum name, which Enum.Parse turns back into an AchievementId. A name with
	/// no matching AchievementId member makes Enum.Parse throw.
	/// </summary>
	void OnUserAchievementStored(Steamworks.UserAchievementStored_t achievementStoredData)
	{
		if (achievementStoredData.m_nGameID == SteamNetworkSystem.GameId)
		{
			if (achievementStoredData.m_nCurProgress == achievementStoredData.m_nMaxProgress)
			{
				// Remove achievement prefix
				string achievementKey = achievementStoredData.m_rgchAchievementName.Substring(achievementPrefix.Length);
				// Unlock
				AchievementId id = (AchievementId)System.Enum.Parse(typeof(AchievementId), achievementKey);
				AchievementsSystem.UnlockAchievement(id);
				UnityEngine.Debug.Log("You have unlocked " + achievementStoredData.m_rgchAchievementName);
			}
		}
	}

	/// <summary>
	/// The stat value comes from the achievement's progressCounter in AchievementsList. An unknown
	/// id throws KeyNotFoundException, which the catch block logs before returning false.
	/// </summary>
	public override bool UpdateAchievementCounter(AchievementId id, int progress)
	{
		if (SteamNetworkSystem.Connected)
		{
			try
			{
				Achievement currentAchievement = AchievementsSystem.AchievementsList[id];
				if (!Steamworks.SteamUserStats.SetStat(statisticPrefix + id, currentAchievement.progressCounter))
				{
					UnityEngine.Debug.LogError("Set of Stat_" + id + " stat failed!");
				}
				else
				{
					UnityEngine.Debug.LogWarning("Set of Stat_" + id + " stat suceess!");
				}
				Steamworks.SteamUserStats.StoreStats();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError("Achievement update failed! " + e.StackTrace);
				return false;
			}

		}
		else // In case of SteamNetwork not initialized
		{
			UnityEngine.Debug.LogError("Achievement update failed! Steam network not initialized");
			return false;
		}
		return false;
	}

	/// <summary>
	/// The bit string is converted to an int by BitStringConverter and saved as a single stat.
	/// OnUserStatsRecieved decodes it again with IntToFields.
	/// </summary>
	public override bool UpdateAchievementField(AchievementId id, string bytes)
	{
		if (SteamNetworkSystem.Connected)
		{
			try
			{
				int value = BitStringConverter.StringToInt(bytes, true);
				Achievement currentAchievement = AchievementsSystem.AchievementsList[id];
				Steamworks.SteamUserStats.SetStat(statisticPrefix + id, value);
				Steamworks.SteamUserStats.StoreStats();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError("Achievement update failed! " + e.StackTrace);
				return false;
			}

		}
		else // In case of SteamNetwork not initialized
		{
			UnityEngine.Debug.LogError("Achievement update failed! Steam network not initialized");
			return false;
		}
		return false;
	}

	/// <summary>
	/// Writes 1, which OnUserStatsRecieved reads back as a completed Trigger achievement.
	/// </summary>
	public override bool UpdateAchievementTrigger(AchievementId id)
	{
		if (SteamNetworkSystem.Connected)
		{
			try
			{
				if (!Steamworks.SteamUserStats.SetStat(statisticPrefix + id, 1))
				{
					UnityEngine.Debug.LogError("Set of Stat_" + id + " stat failed!");
				}
				Steamworks.SteamUserStats.StoreStats();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError("Achievement update failed! " + e.StackTrace);
				return false;
			}

		}
		else // In case of SteamNetwork not initialized
		{
			UnityEngine.Debug.LogError("Achievement update failed! Steam network not initialized");
			return false;
		}
		return false;
	}

	/// <summary>
	/// The request is asynchronous, and its result arrives in OnUserStatsRecieved through the
	/// registered callback.
	/// </summary>
	public override void UpdateAchievementsProgress()
	{
		Steamworks.SteamUserStats.RequestCurrentStats();
	}

	public override void UpdateStatus()
	{
	}

	/// <summary>
	/// ResetAllStats(true) clears achievements as well as stats. Setting ForceUpdate before the new
	/// request lets the stats callback re-seed the cleared values.
	/// </summary>
	public override void ClearAchievements()
	{
		Steamworks.SteamUserStats.ResetAllStats(true);
		Steamworks.SteamUserStats.StoreStats();
		state = NetworkState.ForceUpdate;
		UpdateAchievementsProgress();
	}
}
