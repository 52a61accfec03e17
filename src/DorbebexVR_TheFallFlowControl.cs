/*
 * Scripts a short sequence: a Zwischenplatz pickup with the text "Pick It Up", the OBEY words at
 * SuperText1 one second later, then a look-and-teleport to TeleportTo1. After arriving it enables
 * ObjTransformer, and 4.3 seconds later it sets up the same Zwischenplatz and item a second time.
 */
using DG.Tweening;
using UnityEngine;

public class DorbebexVR_TheFallFlowControl : LevelTimeline {
	public GameObject ZwischenObjects;

	public GameObject SuperText1;
	public GameObject SuperText2;
	
	public GunPickup Item;

	public GameObject TeleportTo1;
	public GameObject TeleportTo2;
	public GameObject TeleportTo3;
	
	public GameObject LookAtTeleport1;
	public GameObject LookAtTeleport2;
	public GameObject LookAtTeleport3;
	public ObjectTransformer ObjTransformer;

	private void Start(){
		Init();
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, "Pick It Up");
		Wait (1f);
		// Super
		ExecuteFunction( () =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>OBEY", .5f).SetDurationMultiplier(1f).SetScale(1)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});
		
		Activate(LookAtTeleport1);
		WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1);
		ExecuteFunction( () =>
		{
			ObjTransformer.enabled = true;
		});
		Wait(4.3f);
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, "Pick It Up");
	}
}
