/*
 * Runs the level as an ordered timeline. Start is a plain void method, so the inherited
 * LevelTimeline calls (Activate, WaitRealtime, EnemyCountBelow, ExecuteFunction) register steps
 * that run one after another, not inside Start itself. After the prepared area is passed, the flow
 * runs five enemy waves. Each wave is spawned and followed by a half-second wait and a wait until
 * no enemy remains. After each of the first four waves, a pyramid is activated before the
 * look-and-teleport step. The closing steps stop the challenge, queue the word sequence, grow the
 * final pyramid and load the next level through its GunPickup.
 */
using Assets.Scripts.Utilities;
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_NewDarkAlleyFlowControl : LevelTimeline
{
	public GameObject
	FirstEnemies,
	SecondEnemies,
	ThirdEnemies,
	FourthEnemies,
	FifthEnemies,
	SixthEnemies,
	TeleportPyramid1,
	TeleportPyramid2,
	TeleportPyramid3,
	TeleportPyramid4,
	TeleportPyramid5,
	TeleportTo1,
	TeleportTo2,
	TeleportTo3,
	TeleportTo4,
	TeleportTo5,
	SuperText5,
	FallingGun,
	FinalPyramid,
	FlyingBullet;
	public GunPickup Item;
	public GameObject ZwischenObjects;
	public GameObject FinalPhaseSpotlight;

	private void Start()
	{
		Init();

		// All five pyramids start at zero scale, but only 1, 3, 4 and 5 are activated later in
		// this flow.
		TeleportPyramid1.transform.localScale = Vector3.zero;
		TeleportPyramid2.transform.localScale = Vector3.zero;
		TeleportPyramid3.transform.localScale = Vector3.zero;
		TeleportPyramid4.transform.localScale = Vector3.zero;
		TeleportPyramid5.transform.localScale = Vector3.zero;

		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);

		if (VRModifiers.Instance.MindWaveOn)
			TurnMindWaveOn();

		Deactivate(ZwischenObjects);
		SpawnEnemy(FirstEnemies);

		ExecuteFunction(() =>
		{
			// Recording of these three achievements starts right after the first wave spawns; the
			// end of the flow breaks ChosenOne and ends the other two.
			AchievementsSystem.StartRecording(AchievementId.NewPerspective);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne);
		});

		WaitRealtime(.5f);
		// Holds the timeline until the enemy count drops to zero; the half-second realtime wait
		// before it runs first.
		EnemyCountBelow(1);

		Activate(TeleportPyramid1);

		WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid1, TeleportTo2);
		SpawnEnemy(ThirdEnemies);

		WaitRealtime(.5f);
		EnemyCountBelow(1);

		Activate(TeleportPyramid3);
		WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid3, TeleportTo3);
		SpawnEnemy(FourthEnemies);

		WaitRealtime(.5f);
		EnemyCountBelow(1);

		Activate(TeleportPyramid4);
		WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid4, TeleportTo4);

		ExecuteFunction(() =>
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence()
			  .AddWord("H>SPECIAL;S>DELIVERY", 0.5f).SetDurationMultiplier(1f).SetScale(1).SetPointAndNormal(SuperText5.transform.position, Vector3.zero);
		});
		Activate(FallingGun);

		SpawnEnemy(FifthEnemies);

		WaitRealtime(.5f);
		EnemyCountBelow(1);

		Activate(TeleportPyramid5);
		WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid5, TeleportTo5);

		Activate(FinalPhaseSpotlight);
		ExecuteFunction(() =>
		{
			MonoBehaviourSingleton<AudioManager>.Instance.FadeoutAndDestroy(GameObject.Find("Audio ATM sound"), 0.1f);
		});
		SpawnEnemy(SixthEnemies);

		WaitRealtime(.5f);
		EnemyCountBelow(1);

		StopSpeedrunChallenge();

		ExecuteFunction(() =>
		{
			ZwischenObjects.SetActive(false);
			// Unity's overloaded null check also treats a destroyed pickup as null, so in that
			// case the step skips the deactivation.
			if(Item != null && Item.gameObject != null)
				Item.gameObject.SetActive(false);
		});

		ExecuteFunction(() =>
		{
			flow.AudioFadeOutSubmasterChannel(0.5f);
			// 100 iterations queue 200 words on the main sequence, alternating SUPER and HOT.
			for (int i = 0; i < 100; i++)
				MonoBehaviourSingleton<MindController>.Instance.MainSequence()
					.AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER").SetScale(1.3f)
					.AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT").SetScale(1.3f);
		});
		WaitRealtime(2f);
		Activate(FinalPyramid);

		ExecuteFunction(() =>
		{
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.NewDarkAlley);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.NewDarkAlley);

			AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective);

			FinalPyramid.transform.localScale = Vector3.zero;
			// SetUpdate(true) makes the tween ignore Time.timeScale, like the realtime waits.
			// OutBack overshoots scale 1 before settling, and OnStart plays the appear sound as
			// the growth begins.
			FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBack).OnStart(() =>
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position,
						 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		});

		Deactivate(ZwischenObjects);
		// The pyramid's GunPickup is handed to the level load as the way out of this level.
		LoadLevelVR("DorbebexVR_TheRestaurant", FinalPyramid.GetComponent<GunPickup>());
	}
}
