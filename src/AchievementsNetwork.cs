/*
 * Declares the operations a network backend must provide to initialize, push achievement counters,
 * triggers and fields, and refresh status.
 */
using UnityEngine;

public abstract class AchievementsNetwork
{
	public abstract bool InitializeNetwork(bool resetAchievements = false);

	public abstract void UpdateAchievementsProgress();

	public abstract bool UpdateAchievementCounter(AchievementId id, int progress);

	public abstract bool UpdateAchievementTrigger(AchievementId id);

	public abstract bool UpdateAchievementField(AchievementId id, string bytes);

	public abstract void UpdateStatus();

	public virtual void ClearAchievements()
	{

	}
}
