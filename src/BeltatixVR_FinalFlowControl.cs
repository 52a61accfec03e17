/*
 * Runs the final level. It shows a CREDITS text before the item gate, which is labelled
 * "don't\ntouch". After one wave it plays the SUPER/HOT ending, grows the pyramid with a "grab"
 * label attached to it, and loads HackerRoomVR from it. No achievement calls are made here.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_FinalFlowControl : LevelTimeline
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
		base.ExecuteFunction(delegate
		{
			// CREDITS is queued before the item gate, so it shows while the player is still in the
			// waiting area.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>CREDITS", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
		// Here the label passed to the gate step is a visible instruction, where the other levels
		// pass an empty string or a newline.
		this.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, "don't\ntouch", null);
		this.Deactivate(this.ZwischenObjects);
		this.SpawnEnemy(this.FirstEnemies);
		this.WaitRealtime(1f);
		base.ExecuteFunction(delegate
		{
			// A second text appears at the same SuperText1 anchor one second after the wave
			// spawns.
			MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>HARD;H>CATCH", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
		}, false);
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
			this.FinalPyramid.transform.localScale = Vector3.zero;
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		// The "grab" word is placed at the pyramid's transform once the pyramid is shown, just
		// before the load step that uses the pyramid's pickup.
		MindControlWord wordExplanation = base.SpawnVRTextInWorld("grab", this.FinalPyramid.transform);
		base.LoadLevelVR("HackerRoomVR", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
