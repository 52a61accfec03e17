/*
 * Runs the endless CEO suite level. After the item gate it turns on mind-wave mode and all
 * spawners, then spawns the first wave. It then waits for a length so large that the pyramid
 * ending and the load to BeltatixVR_AirportControl further down are not reached in practice.
 */
using UnityEngine;
using DG.Tweening;

public class BeltatixVR_CeoSuite_EndlessFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GunPickup Item;

	public GameObject ZwischenObjects;

	public GameObject FinalPyramid;

	public GameObject SuperText1;

	private void Start()
	{
		this.Init();
		this.PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, string.Empty, null);
		this.Deactivate(this.ZwischenObjects);
		this.TurnMindWaveOn();
		// All spawners are switched on before the first wave, so enemies are not limited to
		// FirstEnemies.
		this.SetAllSpawnersActive(true);
		this.SpawnEnemy(this.FirstEnemies);
		this.WaitRealtime(1f);
		// 1E+15 in seconds is about 32 million years, so the level stays in this phase for good,
		// and the steps after this line only run if this wait ends some other way.
		this.Wait(1E+15f);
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
			// The same zero-to-one pyramid tween as the other levels, but with no achievement
			// calls before it.
			this.FinalPyramid.transform.localScale = Vector3.zero;
			this.FinalPyramid.transform.DOScale(1f, 0.5f).SetEase(Ease.OutQuint).SetUpdate(true).OnStart(delegate
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			});
		}, false);
		base.LoadLevelVR("BeltatixVR_AirportControl", this.FinalPyramid.GetComponent<GunPickup>());
	}
}
