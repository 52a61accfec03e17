/*
 * Runs a level with no fighting: it waits for the level to load and for one real-time second, then
 * calls ExitZwischenplatz(true, false).
 */
using UnityEngine;

public class BeltatixVR_Peldelia2PlaygroundFlowControl : LevelTimeline
{
	public GameObject FirstEnemies;

	public GunPickup Item;

	public GameObject ZwischenObjects;

	private void Start()
	{
		this.Init();
		this.WaitForLevelLoad();
		this.WaitRealtime(1f);
		this.ExitZwischenplatz(true, false);
	}
}
