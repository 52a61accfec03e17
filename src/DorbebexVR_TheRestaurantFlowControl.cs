/*
 * Lays out the restaurant level as an ordered series of LevelTimeline calls made from Start. Enemy
 * groups spawn one after another, and each wave must be thinned out before the next one or a
 * teleport follows. Look-at markers move the player between four positions, and word sequences
 * appear at the SuperText anchors. Three achievement recordings start near the beginning and are
 * ended or broken once the last group is gone. The level then hides the Zwischen objects, shows a
 * long SUPER/HOT word sequence, scales in the final pyramid and loads HackerRoomVR through its
 * GunPickup. Code inside ExecuteFunction is passed as a lambda, so it runs as its own step in this
 * order.
 */
using UnityEngine;
using DG.Tweening;
using Steamworks;
using BuffPanel;

public class DorbebexVR_TheRestaurantFlowControl: LevelTimeline {

	public GunPickup Item;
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
	public GameObject JebaneRealtimoweSwiatelko;

	private void Start() {
		Init();

		// The teleport markers start scaled to zero and are later switched on one by one with
		// Activate.
		LookAtTeleport1.transform.localScale=Vector3.zero;
		LookAtTeleport2.transform.localScale=Vector3.zero;
		LookAtTeleport3.transform.localScale=Vector3.zero;
		LookAtTeleport4.transform.localScale=Vector3.zero;

		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);

		TurnMindWaveOn();

		SpawnEnemy(FirstEnemies);

		// These recordings are closed in the achievements step after the seventh group.
		ExecuteFunction(() => {
			AchievementsSystem.StartRecording(AchievementId.NewPerspective);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne);

		});

		Wait( 0.15f);

		ExecuteFunction(() => {
			MonoBehaviourSingleton<MindController>.Instance.Sequence()
				.AddWord("H>CUT;S>CUT", 0.5f)
				.SetDurationMultiplier(1.0f)
				.SetScale(0.7f)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});

		EnemyCountBelow( 1);

		Wait( 0.25f);

		Activate(LookAtTeleport1);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1, null, false);

		Deactivate(JebaneRealtimoweSwiatelko);

		SpawnEnemy(SecondEnemies);

		// The threshold here is 2 instead of 1, so ThirdEnemies can arrive before the second group
		// is fully cleared.
		EnemyCountBelow( 2);

		SpawnEnemy(ThirdEnemies);

		EnemyCountBelow( 1);

		Activate(LookAtTeleport2);
			WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2);

		SpawnEnemy(FourthEnemies);

		ExecuteFunction(() => {
			MonoBehaviourSingleton<MindController>.Instance.Sequence()
				.AddWord("H>PAY;S>BACK", 0.5f)
				.SetDurationMultiplier(1.0f)
				.SetScale(0.7f)
				.SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
		});

		EnemyCountBelow( 1);

		Activate(LookAtTeleport3);
			WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3);

		SpawnEnemy(FifthEnemies);

		EnemyCountBelow( 1);

		Activate(LookAtTeleport4);
			WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport4, TeleportTo4);

		SpawnEnemy(SixthEnemies);

		EnemyCountBelow( 1);
		ExecuteFunction(() => {
			MonoBehaviourSingleton<MindController>.Instance.Sequence()
				.AddWord("H>SURVIVE", 0.5f)
				.SetDurationMultiplier(1.0f)
				.SetScale(0.7f)
				.SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
		});
		SpawnEnemy(SeventhEnemies);

		EnemyCountBelow( 1);

		//Achievements
		ExecuteFunction(() => {
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.TheRestaurant);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.TheRestaurant);
			// ChosenOne is broken rather than ended, unlike the other two recordings started at
			// the beginning.
			AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective);
		});

		StopSpeedrunChallenge();

		ExecuteFunction(() => {
			ZwischenObjects.SetActive(false);

			// Guards against an unassigned Item before hiding it.
			if(Item != null && Item.gameObject != null)
				Item.gameObject.SetActive(false);
		});

		ExecuteFunction(() => {
		flow.AudioFadeOutSubmasterChannel(0.5f);
			// Queues 100 SUPER/HOT pairs on the main sequence, each word using the FullFrontal
			// style and its own appear sound.
			for (var i = 0; i < 100; i++) {
			MindController.Instance.MainSequence()
				.AddWord("S>SUPER", 1.5f)
				.SetDurationMultiplier(0.75f)
				.SetStyle(MindControlWordStyle.FullFrontal)
				.SetAppearAudio("SUPER", false)
				.SetScale(1.3f)
				.AddWord("H>HOT", 1.5f)
				.SetDurationMultiplier(0.75f)
				.SetStyle(MindControlWordStyle.FullFrontal)
				.SetAppearAudio("HOT", false)
				.SetScale(1.3f);
			}
		});

		WaitRealtime(2.0f);

		Activate(FinalPyramid);
		ExecuteFunction(() => {
			FinalPyramid.transform.localScale = Vector3.zero;
			// SetUpdate(true) makes the tween ignore time scale. The pyramid grows from zero to
			// full size over 0.5 seconds with an OutBack overshoot, and its sound plays when the
			// tween starts.
			FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnStart(delegate
			{
				AudioManager.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position, 1f, AudioManager.Instance.mixerInterfaceSFX, 128);
			});
			});

		Deactivate(ZwischenObjects);

		// The pyramid's own GunPickup is handed to the level load.
		LoadLevelVR("HackerRoomVR", FinalPyramid.GetComponent<GunPickup>());
	}

}
