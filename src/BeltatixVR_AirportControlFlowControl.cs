/*
 * Runs the airport control level as one ordered script of LevelTimeline steps built in Start. The
 * player first clears a waiting area by activating an item. Then comes a chain of fights: each
 * wave must be cleared before a look-at marker appears, and looking at it teleports the player to
 * the next spot and spawns the next wave. Floating text is placed at the SuperText anchors along
 * the way, and achievement recordings span the run. The level ends with a burst of SUPER/HOT words
 * and a growing pyramid, which is handed to LoadLevelVR as the pickup that leads to HackerRoomVR.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_AirportControlFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GameObject SecondEnemies;

	public GameObject ThirdEnemies;

	public GameObject FourthEnemies;

	public GameObject FifthEnemies;

	public GameObject SixthEnemies;

	public GameObject TeleportTo1;

	public GameObject TeleportTo2;

	public GameObject TeleportTo3;

	public GameObject TeleportTo4;

	public GameObject TeleportTo5;

	public GameObject LookAtTeleport1;

	public GameObject LookAtTeleport2;

	public GameObject LookAtTeleport3;

	public GameObject LookAtTeleport4;

	public GameObject LookAtTeleport5;

	public GameObject TimeMovesOnly;

	public GameObject WelcomeText;

	public GameObject SuperText1;

	public GameObject SuperText2;

	public GameObject SuperText3;

	public GameObject SuperText4;

	public GameObject SuperText5;

	public GameObject SuperText6;

	public GameObject DebugEnemies;

	public GunPickup ActivatorItem;

	public GameObject ZwischenObjects;

	public GameObject FinalPyramid;

	public static float TimeOnStartup = -1f;

	public float DemoTimeout = 300f;

	private void Start()
	{
		this.Init();
		// The waiting-area objects are hidden through ExecuteFunction, so this happens at this
		// point in the timeline rather than being a direct SetActive call in Start.
		this.ExecuteFunction(delegate
		{
			this.ZwischenObjects.SetActive(false);
		}, false);
		// The look-at markers start at zero scale, so each one stays invisible until its own
		// Activate step further down.
		this.LookAtTeleport1.transform.localScale = Vector3.zero;
		this.LookAtTeleport2.transform.localScale = Vector3.zero;
		this.LookAtTeleport3.transform.localScale = Vector3.zero;
		this.LookAtTeleport4.transform.localScale = Vector3.zero;
		this.LookAtTeleport5.transform.localScale = Vector3.zero;
		// The pyramid is both deactivated and shrunk to zero, so when it is activated at the end
		// it can tween up from nothing.
		base.Deactivate(this.FinalPyramid);
		this.FinalPyramid.transform.localScale = Vector3.zero;
		base.WaitForLevelLoad();
		base.ExecuteFunction(delegate
		{
			// The first text is anchored at SuperText1 with scale 0.7, smaller than the later
			// lines at 1.0; passing Vector3.zero as the normal is the same in every call in this
			// file.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>GIVE IT;H>A TRY", 0.5f).SetDurationMultiplier(1f).SetScale(0.7f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
		base.WaitRealtime(0.5f);
		// The fight does not start until the player activates ActivatorItem inside
		// ZwischenObjects; "\n" is the text handed to this step.
		base.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.ActivatorItem, "\n", null);
		// Mind-wave mode is turned on only if the VRModifiers flag is set, whereas BreakIn and the
		// endless CEO suite turn it on unconditionally.
		if (VRModifiers.Instance.MindWaveOn)
		{
			this.TurnMindWaveOn();
		}
		base.SpawnEnemy(this.FirstEnemies);
		base.ExecuteFunction(delegate
		{
			// These three recordings stay open for the whole fight and are closed in the final
			// achievement block: ChosenOne is broken there, and the other two are ended.
			AchievementsSystem.StartRecording(AchievementId.NewPerspective, null);
			AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
			AchievementsSystem.StartRecording(AchievementId.ChosenOne, null);
		}, false);
		base.WaitRealtime(0.15f);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H>NO GUNS;S>ALLOWED", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.WelcomeText.transform.position, Vector3.zero);
		}, false);
		// Each wave is gated with EnemyCountBelow(1), so a marker is only activated once the count
		// has dropped below one.
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport1);
		// The first marker sends the player to TeleportTo1 and brings in SecondEnemies as part of
		// the same step.
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport1, this.TeleportTo1, this.SecondEnemies, true);
		base.WaitRealtime(0.15f);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>RAISE YOUR;H>HANDS", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);
		}, false);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport2);
		// The second marker leads to TeleportTo3 and spawns FourthEnemies, so marker and
		// destination numbers do not match from here on.
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport2, this.TeleportTo3, this.FourthEnemies, true);
		base.ExecuteFunction(delegate
		{
		}, false);
		base.WaitRealtime(0.15f);
		base.ExecuteFunction(delegate
		{
			// The four words all share the SuperText4 anchor with a 0.3 duration multiplier; "IS"
			// is scaled 0.8 and "CANCELLED" 1.1, so the last word stands out.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("YOUR", 0.5f).SetDurationMultiplier(0.3f).SetScale(1f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero).AddWord("FLIGHT", 0.5f).SetDurationMultiplier(0.3f).SetScale(1f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero).AddWord("IS", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.8f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero).AddWord("H>CANCELLED", 0.5f).SetDurationMultiplier(0.3f).SetScale(1.1f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero);
		}, false);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport4);
		// Marker 4 pairs with TeleportTo4 and FifthEnemies, and marker 5 below pairs with
		// TeleportTo5 and SixthEnemies.
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport4, this.TeleportTo4, this.FifthEnemies, true);
		base.ExecuteFunction(delegate
		{
		}, false);
		base.WaitRealtime(0.15f);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>CONCRETE;H>SECURITY", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText5.transform.position, Vector3.zero);
		}, false);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.Activate(this.LookAtTeleport5);
		base.WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport5, this.TeleportTo5, this.SixthEnemies, true);
		base.WaitRealtime(0.15f);
		base.ExecuteFunction(delegate
		{
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H>TIME", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.9f).SetPointAndNormal(this.SuperText6.transform.position, Vector3.zero).AddWord("S>TO", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.9f).SetPointAndNormal(this.SuperText6.transform.position, Vector3.zero).AddWord("H>PAY", 0.5f).SetDurationMultiplier(0.3f).SetScale(0.9f).SetPointAndNormal(this.SuperText6.transform.position, Vector3.zero);
		}, false);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		// The speedrun challenge is stopped as soon as the last wave is cleared, before the ending
		// effects and their waits.
		base.StopSpeedrunChallenge();
		base.ExecuteFunction(delegate
		{
			this.ZwischenObjects.SetActive(false);
			// Both the component and its GameObject are checked before the item is hidden, so a
			// destroyed item does not stop this step.
			if (this.ActivatorItem != null && this.ActivatorItem.gameObject != null)
			{
				this.ActivatorItem.gameObject.SetActive(false);
			}
		}, false);
		base.ExecuteFunction(delegate
		{
			this.flow.AudioFadeOutSubmasterChannel(0.5f);
			// The loop runs 100 times and adds two words per pass, which puts 200 SUPER/HOT words
			// on the main sequence after the submaster channel starts fading out over 0.5.
			for (int i = 0; i < 100; i++)
			{
				MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f).AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f);
			}
		}, false);
		// Two real-time seconds pass before the pyramid appears, so the word burst can start
		// first.
		base.WaitRealtime(2f);
		base.Activate(this.FinalPyramid);
		base.ExecuteFunction(delegate
		{
			// The level is registered under VrLevelId.AirportControl for these two achievement
			// field lists before the recordings are closed.
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.AirportControl, null);
			AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.AirportControl, null);
			AchievementsSystem.BreakRecording(AchievementId.ChosenOne, null);
			AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
			AchievementsSystem.EndRecording(AchievementId.NewPerspective, null);
			this.FinalPyramid.transform.localScale = Vector3.zero;
			// The scale is reset to zero, then tweened to 1 over 0.5 with OutQuint;
			// SetUpdate(true) makes the DOTween tween ignore Time.timeScale, so it still grows
			// when game time is slowed.
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				// OnStart plays the PyramidAppear clip at the pyramid's position when the tween
				// begins.
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		this.Deactivate(this.ZwischenObjects);
		// The pyramid's own GunPickup is passed to LoadLevelVR, so that pickup is what leads to
		// HackerRoomVR.
		base.LoadLevelVR("HackerRoomVR", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
