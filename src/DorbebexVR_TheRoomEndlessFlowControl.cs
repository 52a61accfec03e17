/*
 * Sets up an endless variant that prepares the Zwischen area, turns on the mind wave and activates
 * every spawner.
 */
using UnityEngine;
using DG.Tweening;
using Steamworks;
using BuffPanel;

public class DorbebexVR_TheRoomEndlessFlowControl: LevelTimeline {

	public GunPickup Item;
	public GameObject ZwischenObjects;

	private void Start() {
		Init();

		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);

		TurnMindWaveOn();

		SetAllSpawnersActive(true);

	}

}
