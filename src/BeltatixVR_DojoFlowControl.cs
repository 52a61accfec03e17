/*
 * Runs the dojo level with the same shape as the corridor: an item gate, one wave, one text line
 * at SuperText1 and the pyramid ending. Achievements are reported for VrLevelId.Dojo, and the
 * pyramid leads to BeltatixVR_AirportControl. Monitorki is declared but not used in Start.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_DojoFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GunPickup Item;

	public GameObject ZwischenObjects;

	public GameObject FinalPyramid;

	public GameObject SuperText1;

	public GameObject Monitorki;

	private void Start()
	{
		this.Init();
		// The level waits here until Item inside ZwischenObjects is activated, using an empty
		// label.
		this.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, string.Empty, null);
		this.Deactivate(this.ZwischenObjects);
		this.SpawnEnemy(this.FirstEnemies);
		base.ExecuteFunction(delegate
		{
			// FitnessClub is recorded from the first wave until the EndRecording call in the
			// pyramid step.
			AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
		}, false);
		this.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			// A two-part line is placed at SuperText1 at scale 1.0 with a duration multiplier of
			// 1, one second after the wave spawns.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>HARD;H>CATCH", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
		// The pause and the ending only run once the enemy count has dropped below one.
		this.EnemyCountBelow(1);
		this.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			this.flow.AudioFadeOutSubmasterChannel(0.5f);
			for (int i = 0; i < 100; i++)
			{
				MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f).AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f);
			}
		}, false);
		base.Activate(this.FinalPyramid);
		base.ExecuteFunction(delegate
		{
			// Both achievement field lists get VrLevelId.Dojo before FitnessClub is ended.
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Dojo, null);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Dojo, null);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
			this.FinalPyramid.transform.localScale = Vector3.zero;
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		// The dojo hands over to BeltatixVR_AirportControl through the pyramid's GunPickup.
		base.LoadLevelVR("BeltatixVR_AirportControl", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
