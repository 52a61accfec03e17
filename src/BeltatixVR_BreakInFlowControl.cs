/*
 * Runs the break-in level in Start as one ordered LevelTimeline script. It resets the global VR
 * loading shader values, waits for the player to activate one of several items, then runs waves.
 * Between waves, look-at markers teleport the player, a steel beam and a giant door play their
 * transformers, and an animation plays on EnterTheNysa. It ends with the same SUPER/HOT burst and
 * pyramid as the other levels, and the pyramid leads to BeltatixVR_Airplane.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_BreakInFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GameObject SecondEnemies;

	public GameObject ThirdEnemies;

	public GameObject FourthEnemies;

	public GameObject GuyFromTheVan;

	public GunPickup[] Items;

	public GameObject ZwischenObjects;

	public ObjectTransformer FlyingKnife;

	public ObjectTransformer SteelBeam;

	public GameObject EnterTheNysa;

	public GameObject LookAtTeleport1;

	public GameObject LookAtTeleport2;

	public GameObject LookAtTeleport3;

	public GameObject TeleportTo1;

	public GameObject TeleportTo2;

	public GameObject TeleportTo3;

	public GameObject SuperText1;

	public GameObject SuperText2;

	public GameObject SuperText3;

	public GameObject GiantDoor;

	public GameObject Spawner;

	public GameObject FinalPyramid;

	private void Start()
	{
		this.Init();
		// Only markers 1 to 3 are hidden at start; marker 1 is never activated in this script, so
		// the first teleport uses marker 2.
		this.LookAtTeleport1.transform.localScale = Vector3.zero;
		this.LookAtTeleport2.transform.localScale = Vector3.zero;
		this.LookAtTeleport3.transform.localScale = Vector3.zero;
		// The loading progress is zeroed on the controller, on its external counterpart and as the
		// shader global, and the hacker-room flag is cleared, so shaders do not keep values set by
		// an earlier scene.
		GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
		GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
		Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0f);
		Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0f);
		// This overload takes the Items array, so the setup is given several possible activators
		// instead of one, with an empty label.
		this.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Items, string.Empty, null);
		this.TurnMindWaveOn();
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>FIERCE;H>COMPETITION", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
		this.SpawnEnemy(this.FirstEnemies);
		base.ExecuteFunction(delegate
		{
			AchievementsSystem.StartRecording(AchievementId.NewPerspective, null);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne, null);
		}, false);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport2);
		// Null is passed as the enemies argument, so this teleport spawns nothing itself;
		// SecondEnemies is spawned separately after the steel beam starts.
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport2, this.TeleportTo2, null, true);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>WATCH;H>YOUR;S>HEAD", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);
		}, false);
		this.PlayObjectTransformer(this.SteelBeam);
		this.SpawnEnemy(this.SecondEnemies);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport3);
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport3, this.TeleportTo3, null, true);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>KNIFE TO;H>A GUN FIGHT", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText3.transform.position, Vector3.zero);
		}, false);
		// PlayObjectTransformers is given the GiantDoor GameObject, while the steel beam above
		// uses the single-transformer call with an ObjectTransformer.
		this.PlayObjectTransformers(this.GiantDoor);
		base.SpawnEnemy(this.ThirdEnemies);
		// The threshold here is 2, so the animation on EnterTheNysa and FourthEnemies come in
		// while one enemy of the third wave may still be alive.
		base.EnemyCountBelow(2);
		this.PlayAnimationOnObject(this.EnterTheNysa);
		base.SpawnEnemy(this.FourthEnemies);
		base.EnemyCountBelow(1);
		// The speedrun challenge stops once the fourth wave is cleared; the ending wait is 1
		// second here, and 3 seconds before the pyramid.
		base.StopSpeedrunChallenge();
		base.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			this.flow.AudioFadeOutSubmasterChannel(0.5f);
			for (int i = 0; i < 100; i++)
			{
				MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f).AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f);
			}
		}, false);
		base.WaitRealtime(3f);
		base.Activate(this.FinalPyramid);
		base.ExecuteFunction(delegate
		{
			// These achievement calls match the airport level, except that the level is reported
			// as VrLevelId.BreakIn.
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.BreakIn, null);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.BreakIn, null);
			AchievementsSystem.BreakRecording(AchievementId.ChosenOne, null);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective, null);
			this.FinalPyramid.transform.localScale = Vector3.zero;
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		// The next scene is BeltatixVR_Airplane, reached through the pyramid's GunPickup.
		base.LoadLevelVR("BeltatixVR_Airplane", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
