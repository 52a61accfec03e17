/*
 * Scripts the level as one ordered sequence laid out in Start through inherited LevelTimeline
 * steps: an opening Zwischenplatz pickup, enemy waves each gated by an enemy-count check, and four
 * look-and-teleport moves between arenas. Side effects sit in ExecuteFunction lambdas placed
 * between those steps: achievement recording, floating MindController words, the closing SUPER HOT
 * chant and the final pyramid's grow-in. The sequence ends by loading the next level through the
 * final pyramid's GunPickup.
 */
using DG.Tweening;
using UnityEngine;
using Utilities.CameraEffects;

public class DorbebexVR_OilTank2FlowControl : LevelTimeline {
	public GunPickup[] Item;
	
	public GameObject ZwischenObjects;
	public GameObject TeleportTo1;
	public GameObject TeleportTo2;
	public GameObject TeleportTo3;
	public GameObject TeleportTo4;
	public GameObject LookAtTeleport1;
	public GameObject LookAtTeleport2;
	public GameObject LookAtTeleport3;
	public GameObject LookAtTeleport4;
	public GameObject FirstEnemies;
	public GameObject SecondEnemies;
	public GameObject ThirdEnemies;
	public GameObject FourthEnemies;
	public GameObject FifthEnemies;
	public GameObject SixthEnemies;
	public GameObject SeventhEnemies;
	public GameObject EightEnemies;
	public GameObject SuperText1;
	public GameObject SuperText2;
	public GameObject SuperText3;
	public GameObject SuperText4;
	public GameObject SuperText5;
	public GameObject SuperText6;
	public GameObject FinalPyramid;
	public GameObject Forcefield;
	public GameObject InitCampingPoints;
	public GameObject LateCampingPoints;
	public GameObject ShrlHelicopter;

	private void Start(){
		Init();

		LookAtTeleport1.transform.localScale = Vector3.zero;
		LookAtTeleport2.transform.localScale = Vector3.zero;
		LookAtTeleport3.transform.localScale = Vector3.zero;
		LookAtTeleport4.transform.localScale = Vector3.zero;

		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);
		ExecuteFunction( () =>
		{
			var audio = ShrlHelicopter.gameObject.AddComponent<AudioFadeIn>();
			audio.desiredVolume = 1;
		});
		TurnMindWaveOn();
		SpawnEnemy(FirstEnemies);

		// All three achievements opened here are closed in the final block: ChosenOne is broken,
		// while FitnessClub and NewPerspective are ended.
		ExecuteFunction(() => {
			AchievementsSystem.StartRecording(AchievementId.NewPerspective);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne);
		});

		Wait(.15f);
		// Super
		ExecuteFunction(() =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>INFILTRATE", .5f).SetDurationMultiplier(1f).SetScale(.8f)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});
		EnemyCountBelow(1);
		Wait(.25f);


		Activate(LookAtTeleport1);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1);
		SpawnEnemy(SecondEnemies);
		// Gating on fewer than two enemies lets ThirdEnemies spawn while one enemy of the second
		// wave can still be alive; every other gate here waits for zero.
		EnemyCountBelow(2);
		SpawnEnemy(ThirdEnemies);
		EnemyCountBelow(1);
		
		Activate(LookAtTeleport2);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2);
		SpawnEnemy(FourthEnemies);
		// Super
		ExecuteFunction(() =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>INTERCEPT", .5f).SetDurationMultiplier(1f).SetScale(.8f)
				.SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
		});
		EnemyCountBelow(1);
		// InitCampingPoints stays active from here until the fourth teleport, where
		// LateCampingPoints replace it.
		Activate(InitCampingPoints);
		// Waves spawn in the order First, Second, Third, Fourth, Seventh, Fifth, Sixth, so the
		// field names do not follow play order.
		SpawnEnemy(SeventhEnemies);
		EnemyCountBelow(1);
		
		Activate(LookAtTeleport3);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3);
		SpawnEnemy(FifthEnemies);
		EnemyCountBelow(1);
		
		Activate(LookAtTeleport4);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport4, TeleportTo4);
		Deactivate(InitCampingPoints);
		Activate(LateCampingPoints);
		SpawnEnemy(SixthEnemies);
		// Super
		ExecuteFunction(() =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>INTERFERE", .5f).SetDurationMultiplier(1f).SetScale(1)
				.SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
		});
		EnemyCountBelow(1);
		StopSpeedrunChallenge();

		ExecuteFunction (() =>
		{
			AudioManager.Instance.AudioFadeOutSubmasterChannel();
			// After the submaster channel fades out, the loop queues 100 SUPER/HOT pairs, 200
			// words in all, on the main sequence at once.
			for (int count = 0; count < 100; count++)
			{
				MindController.Instance.MainSequence()
				.AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal)
					.SetAppearAudio("SUPER").SetScale(1.3f)
				.AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal)
					.SetAppearAudio("HOT").SetScale(1.3f);
			}
		});
		WaitRealtime(2f);
		Activate(FinalPyramid);
		ExecuteFunction(() =>
		{
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.OilTank2);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.OilTank2);
			AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective);

			FinalPyramid.transform.localScale = Vector3.zero;
			// SetUpdate(true) runs the DOTween scale on unscaled time, like WaitRealtime above.
			// OutElastic overshoots past scale 1 before settling, and OnStart plays the appear
			// clip at the pyramid's position when the tween begins.
			FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(true).OnStart(() =>
			{
				AudioManager.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position,
					1f, AudioManager.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		});
		Deactivate(ZwischenObjects);
		// LoadLevelVR receives the next scene's name and FinalPyramid's GunPickup; GetComponent
		// yields null if FinalPyramid has none.
		LoadLevelVR("JalvazoVR_BeltatixDesperadosBar", FinalPyramid.GetComponent<GunPickup>());
	}
}
