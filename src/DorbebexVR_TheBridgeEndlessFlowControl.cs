/*
 * Starts the endless bridge level. After Init it turns the mind wave on and sets up the
 * Zwischenplatz pickup, then after 0.13 seconds shows the welcome words at SuperText1.
 */
using UnityEngine;

public class DorbebexVR_TheBridgeEndlessFlowControl : LevelTimeline {
	public GunPickup Item;
	
	public GameObject ZwischenObjects;

	public GameObject SuperText1;

	private void Start(){
		Init();
		
		TurnMindWaveOn();
		
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);
		
		Wait( .13f);
		// Super
		ExecuteFunction( () =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>WELCOME;S>BACK", .5f).SetDurationMultiplier(1f).SetScale(.8f)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});
	}
}
