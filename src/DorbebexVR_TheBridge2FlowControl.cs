/*
 * Scripts the level as an ordered sequence in Start: an opening Zwischenplatz pickup, five enemy
 * waves each gated until fewer than one enemy remains, and three look-and-teleport moves. Along
 * the way it activates Droppableshurikens for the third wave and deactivates Forcefield before the
 * fifth. Before the ending it hides the Zwischenplatz objects and the item, then plays the SUPER
 * HOT chant, grows the final pyramid and loads the next level through it.
 */
using DG.Tweening;
using UnityEngine;

public class DorbebexVR_TheBridge2FlowControl : LevelTimeline {
	public GunPickup Item;
	
	public GameObject ZwischenObjects;

	public GameObject TeleportTo1;
	public GameObject TeleportTo2;
	public GameObject TeleportTo3;
	
	public GameObject LookAtTeleport1;
	public GameObject LookAtTeleport2;
	public GameObject LookAtTeleport3;
	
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
	public GameObject Droppableshurikens;

	private void Start(){
		Init();
		LookAtTeleport1.transform.localScale = Vector3.zero;
		LookAtTeleport2.transform.localScale = Vector3.zero;
		LookAtTeleport3.transform.localScale = Vector3.zero;

		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);
		// The mind wave is turned on only if the VRModifiers singleton's MindWaveOn flag is set
		// when Start runs.
		if (VRModifiers.Instance.MindWaveOn)
			{
				TurnMindWaveOn();
			}
		SpawnEnemy(FirstEnemies);

		ExecuteFunction(() => {
			AchievementsSystem.StartRecording(AchievementId.NewPerspective);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne);
		});
		Wait( .13f);
		// Super
		ExecuteFunction( () =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>WELCOME;S>BACK", .5f).SetDurationMultiplier(1f).SetScale(.8f)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});
		EnemyCountBelow(1);
		Wait(.25f);


		Activate(LookAtTeleport1);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1);
		SpawnEnemy(SecondEnemies);
		EnemyCountBelow(1);
		
		Activate(LookAtTeleport2);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2);

		// Super
		ExecuteFunction( () =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>SURROUNDED; S>SURROUNDED", .5f).SetDurationMultiplier(1f).SetScale(.8f)
				.SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
		});
		// Droppableshurikens is switched on right after the second teleport, just before the third
		// wave spawns.
		Activate(Droppableshurikens);
		SpawnEnemy(ThirdEnemies);
		EnemyCountBelow(1);
		Activate(LookAtTeleport3);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3);
		SpawnEnemy(FourthEnemies);
		EnemyCountBelow(1);
		Wait( .1f);
		// Forcefield goes down 0.1 seconds after the fourth wave is cleared, just before the fifth
		// wave spawns.
		Deactivate(Forcefield);
		SpawnEnemy(FifthEnemies);
		EnemyCountBelow(1);
		StopSpeedrunChallenge();

		ExecuteFunction (() =>
		{
			ZwischenObjects.SetActive(false);
			// Unity's overloaded null comparison makes a destroyed pickup fail this test, so its
			// GameObject is not touched.
			if(Item != null && Item.gameObject != null)
			{
				Item.gameObject.SetActive(false);
			}
		});
		ExecuteFunction (() =>
		{
			AudioManager.Instance.AudioFadeOutSubmasterChannel();
			// 100 SUPER/HOT pairs, 200 words in all, go onto the main sequence in one go.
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
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.TheBridge2);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.TheBridge2);
			AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective);

			FinalPyramid.transform.localScale = Vector3.zero;
			// The grow-in runs on unscaled time through SetUpdate(true), and the appear clip plays
			// from the pyramid's position as the tween starts.
			FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(true).OnStart(() =>
			{
				AudioManager.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position,
					1f, AudioManager.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		});
		Deactivate(ZwischenObjects);
		// The next level is loaded with FinalPyramid's GunPickup; GetComponent returns null if
		// FinalPyramid has none.
		LoadLevelVR("JalvazoVR_Test", FinalPyramid.GetComponent<GunPickup>());
	}
}
