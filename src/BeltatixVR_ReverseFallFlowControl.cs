/*
 * Runs the level as an ordered timeline. Start is a plain void method, so the inherited
 * LevelTimeline calls register steps that later run in sequence. On the first play (playcount 0),
 * an intro blacks out the sky and hides the avatar. Eight outer monitors then light up and fail
 * one by one on delayed callbacks. The inner monitor stretches away and the black cube fades,
 * before the avatar and the prepared area are restored. Later plays skip straight to hiding the
 * intro objects. Both paths then share one enemy wave, a text prompt, the word sequence and the
 * final pyramid that loads the next level.
 */
using Assets.Scripts.Utilities;
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_ReverseFallFlowControl : LevelTimeline
{
	public GameObject
		FirstEnemies,
		SecondEnemies;
	public GunPickup Item;
	public GameObject ZwischenObjects;
	public GameObject SuperText1, FinalPyramid, IntroOuterMonitors, IntroInnerMonitor, BlackCube;

	private void Start()
	{
		Init();
		// Clears whatever is still pending on the shared DelayedInvokeMarshal before this level
		// enqueues its own delayed intro actions.
		MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.CancelAll();
		// Sets a global shader value, which every material reading _GlobalVRIsHackerRoom sees.
		Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0f);
		if (LevelSetupVR.CurrentLevelPlaycount == 0)
		{
			// The intro hides the sky, the avatar and every outer monitor child; steps near the
			// end of the intro turn these back on.
			MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.forceBlackSkybox = true;
			Deactivate(ZwischenObjects);
			Deactivate(Item.gameObject);
			Deactivate(IntroOuterMonitors);
			ExecuteFunction(delegate
			{
				VrTrackingSystem.Avatar.SetVisibile(false);

				for (int i = 0; i < IntroOuterMonitors.transform.childCount; i++)
					IntroOuterMonitors.transform.GetChild(i).gameObject.SetActive(false);
			});
			WaitRealtime(11f);
			Activate(IntroOuterMonitors);
			// Declared outside the delegates so the later fade-out step can reach the source that
			// the step below stores here; it stays null until that step has run.
			AudioSource szumyAudio = null;
			// Timing for the failure cascade below: callback k (k = 1 to 8) uses a delay of k ×
			// 0.2 × waitTime + startWait. For k = 1 that is 0.03 + 2 = 2.03, and for k = 8 it is
			// 0.24 + 2 = 2.24.
			float waitTime = 0.15f;
			float startWait = 2f;
			ExecuteFunction(delegate
			{
				IntroInnerMonitor.GetComponent<MonitorScreenDistributorSwitcher>().SwitchDistributor("SzumyDywany");
				szumyAudio = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_LoadingC", IntroInnerMonitor.transform.position, 0.75f, null, 128, false, true);
				
				// The second argument to Enqueue is the delay. Children 0, 7, 3, 5, 4, 1, 6 and 2
				// light up at 0.5, 1, 1.4, 1.5, 1.6, 1.65, 1.7 and 1.75. IntroOuterMonitors must
				// have at least eight children, or GetChild fails.
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() => 
				{ 
					IntroOuterMonitors.transform.GetChild(0).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(0).position,1f, null, 128,false, false);
				}, 0.5f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(7).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(7).position, 1f, null, 128, false, false);
				}, 1f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(3).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(3).position, 1f, null, 128, false, false);
				}, 1.4f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(5).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(5).position, 1f, null, 128, false, false);
				}, 1.5f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(4).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(4).position, 1f, null, 128, false, false);
				}, 1.6f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(1).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(1).position, 1f, null, 128, false, false);
				}, 1.65f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(6).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(6).position, 1f, null, 128, false, false);
				}, 1.7f);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(2).gameObject.SetActive(true);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_downloading", IntroOuterMonitors.transform.GetChild(2).position, 1f, null, 128, false, false);
				}, 1.75f);



				// Turns the monitors off in the same child order they were lit, each with an error
				// sound, 0.03 apart from 2.03 to 2.24.
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(0).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(0).position, 1f, null, 128, false, false);
				}, 0.2f * waitTime + startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(7).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(7).position, 1f, null, 128, false, false);
				}, 0.4f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(3).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(3).position, 1f, null, 128, false, false);
				}, 0.6f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(5).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(5).position, 1f, null, 128, false, false);
				}, 0.8f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(4).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(4).position, 1f, null, 128, false, false);
				}, 1f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(1).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(1).position, 1f, null, 128, false, false);
				}, 1.2f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(6).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(6).position, 1f, null, 128, false, false);
				}, 1.4f * waitTime+ startWait);
				MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
				{
					IntroOuterMonitors.transform.GetChild(2).gameObject.SetActive(false);
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/R_Terminal_Error", IntroOuterMonitors.transform.GetChild(2).position, 1f, null, 128, false, false);
				}, 1.6f * waitTime+ startWait );
			});
			WaitRealtime(2.7f);
			ExecuteFunction(delegate
			{
			});

			// Together with the 2.7 s wait above, 3 s of realtime pass after the monitor step
			// before the fade-out step runs.
			WaitRealtime(0.3f);
			ExecuteFunction(delegate
			{
				// Relies on the earlier step having stored a source in szumyAudio; the added
				// component is given a fade-out time of 0.5 s.
				szumyAudio.gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 0.5f;
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzExit"], null, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false).gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
				// Over 0.7 s, the inner monitor is stretched to (4, 100, 100) while its
				// _Visibility drops to 0 over 0.75 s. Each cube material's _CubemapFade rises to 1
				// in 0.4 s. Renderer.material gives each renderer its own material instance, so
				// only these objects change.
				IntroInnerMonitor.transform.DOScale(new Vector3(4, 100, 100), 0.7f).SetUpdate(true).SetEase(Ease.InCubic);
				IntroInnerMonitor.transform.GetComponentInChildren<MeshRenderer>().material.DOFloat(0, "_Visibility", 0.75f).SetUpdate(true).SetEase(Ease.InCubic);
				MeshRenderer[] cubeMeshes = BlackCube.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer cubeRenderer in cubeMeshes)
				{
					cubeRenderer.material.DOFloat(1, "_CubemapFade", 0.4f).SetUpdate(true).SetEase(Ease.InCubic);
				}
			});
			// Waits the length of the stretch tween before the intro objects are turned off.
			WaitRealtime(0.7f);
			Deactivate(IntroOuterMonitors);
			Deactivate(IntroInnerMonitor);
			Deactivate(BlackCube);

			ExecuteFunction(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["NextLevelClick"], null, 1f, null, 128, false, false);
				// Reverses the intro setup: the sky is no longer forced black, both hands refresh
				// their appearance for the scene and the avatar is shown again.
				MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.forceBlackSkybox = false;
				VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
				VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
				VrTrackingSystem.Avatar.SetVisibile(true);
			});
			WaitRealtime(3f);
			Activate(ZwischenObjects);
			ExecuteFunction(delegate { MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzObjectsAppear"], null, 1f, null, 128, false, false); });

			
		} else
		{
			// On later plays the intro objects are only hidden, and the avatar and sky settings
			// above are never touched.
			Deactivate(BlackCube);
			Deactivate(IntroOuterMonitors);
			Deactivate(IntroInnerMonitor);
		}

		// Both paths reach this point; on the first play the item was hidden during the intro, so
		// it is shown again here.
		Activate(Item.gameObject);
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);

		Deactivate(ZwischenObjects);

		ExecuteFunction(() =>
		{
			AchievementsSystem.StartRecording(AchievementId.FitnessClub);
		});
		SpawnEnemy(FirstEnemies);

		WaitRealtime(1f);
		// Holds the timeline until no enemy of the wave remains, after a one-second realtime wait.
		EnemyCountBelow(1);

		ExecuteFunction(() =>
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence()
			  .AddWord("S>TIME MOVES;H>WHEN YOU MOVE", 10f).SetDurationMultiplier(3).SetScale(1.5f).SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});

		// The only call to Wait in this flow; every other pause here uses WaitRealtime.
		Wait(1.5f);


		ExecuteFunction(() =>
		{
			flow.AudioFadeOutSubmasterChannel(0.5f);
			// 100 iterations queue 200 alternating SUPER and HOT words on the main sequence.
			for (int i = 0; i < 100; i++)
				MonoBehaviourSingleton<MindController>.Instance.MainSequence()
					.AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER").SetScale(1.3f)
					.AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT").SetScale(1.3f);
		});


		WaitRealtime(2f);
		Activate(FinalPyramid);
		ExecuteFunction(() =>
		{
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.ReverseFall);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.ReverseFall);

			AchievementsSystem.EndRecording(AchievementId.FitnessClub);

			FinalPyramid.transform.localScale = Vector3.zero;
			// SetUpdate(true) lets the growth ignore Time.timeScale. OutBack overshoots scale 1
			// before settling, and OnStart plays the appear sound at the pyramid.
			FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBack).OnStart(() =>
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position,
						 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		});

		Deactivate(ZwischenObjects);
		// The pyramid's GunPickup is passed to the level load, which leads to the next level.
		LoadLevelVR("CageFight_VR", FinalPyramid.GetComponent<GunPickup>());

	}

}
