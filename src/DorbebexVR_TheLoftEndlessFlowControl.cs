/*
 * Starts the endless loft level with a Zwischenplatz pickup, the mind wave on and every spawner
 * active.
 */
using UnityEngine;
using Utilities.CameraEffects;

public class DorbebexVR_TheLoftEndlessFlowControl : LevelTimeline {
	public GunPickup Item;
	
	public GameObject ZwischenObjects;

	private void Start(){
		Init();
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);
		TurnMindWaveOn();
	    SetAllSpawnersActive(true);
	}
}
