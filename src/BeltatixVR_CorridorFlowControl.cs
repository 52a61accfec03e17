/*
 * Runs the corridor level: the player activates Item, clears one wave while FitnessClub is
 * recorded, and then gets the SUPER/HOT ending and the pyramid. Unlike the teleport levels, it has
 * no markers; text appears at SuperText1, and achievements are registered for VrLevelId.Corridor
 * before BeltatixVR_Dojo loads.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_CorridorFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GunPickup Item;

	public GameObject ZwischenObjects;

	public GameObject FinalPyramid;

	public GameObject SuperText1;

	private void Start()
	{
		this.Init();
		// The waiting area is deactivated right after its item is activated, so it is gone before
		// the wave spawns.
		this.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, string.Empty, null);
		this.Deactivate(this.ZwischenObjects);
		this.SpawnEnemy(this.FirstEnemies);
		base.ExecuteFunction(delegate
		{
			// Only FitnessClub is recorded here, and it is ended in the final block with no
			// BreakRecording step.
			AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
		}, false);
		this.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			// Three words appear one after another at SuperText1, each at scale 0.7 with a 0.3
			// duration multiplier; only the last word carries the H> prefix.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("MOVE", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.7f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero).AddWord("YOUR", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.7f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero).AddWord("H>BODY", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.7f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
		// The ending waits for the wave to be cleared and then one more real-time second.
		this.EnemyCountBelow(1);
		this.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			// As in the other levels: a 0.5 fade of the submaster channel, then 100 passes adding
			// two words each to the main sequence.
			this.flow.AudioFadeOutSubmasterChannel(0.5f);
			for (int i = 0; i < 100; i++)
			{
				MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f).AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f);
			}
		}, false);
		// The pyramid is activated before its tween step, and the tween resets its scale to zero.
		base.Activate(this.FinalPyramid);
		base.ExecuteFunction(delegate
		{
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Corridor, null);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Corridor, null);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
			this.FinalPyramid.transform.localScale = Vector3.zero;
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		// ZwischenObjects was already deactivated after the item gate; it is deactivated again
		// just before the level load.
		this.Deactivate(this.ZwischenObjects);
		// The corridor hands over to BeltatixVR_Dojo through the pyramid's GunPickup.
		base.LoadLevelVR("BeltatixVR_Dojo", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
