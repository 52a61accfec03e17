/*
 * Runs a short three-wave level: the first two waves spawn one second apart, the third comes after
 * the others are cleared, and then HackerRoomVR loads with no pickup.
 */
using UnityEngine;

public class BeltatixVR_CarCarFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GameObject SecondEnemies;

	public GameObject ThirdEnemies;

	private void Start()
	{
		this.Init();
		this.SpawnEnemy(this.FirstEnemies);
		// The gap between the first two waves uses Wait, while the other pauses in this script use
		// WaitRealtime.
		base.Wait(1f);
		this.SpawnEnemy(this.SecondEnemies);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		this.SpawnEnemy(this.ThirdEnemies);
		base.WaitRealtime(0.5f);
		base.EnemyCountBelow(1);
		base.LoadLevelVR("HackerRoomVR", null);
	}
}
