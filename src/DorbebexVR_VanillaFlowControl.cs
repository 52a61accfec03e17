/*
 * Sets up a short level. After Init it puts the item at the Zwischenplatz, passing the text "Pick
 * It Up", waits 0.15 seconds, and then shows the BAM words at SuperText1's world position with a
 * zero normal vector.
 */
using UnityEngine;

public class DorbebexVR_VanillaFlowControl : LevelTimeline {
	public GunPickup Item;
	
	public GameObject ZwischenObjects;

	public GameObject TeleportTo1;
	public GameObject TeleportTo2;
	public GameObject TeleportTo3;
	public GameObject TeleportTo4;
	
	public GameObject LookAtTeleport1;
	public GameObject LookAtTeleport2;
	public GameObject LookAtTeleport3;
	public GameObject LookAtTeleport4;
	
	public GameObject FirstEnemies;
	public GameObject SecondEnemies;
	public GameObject ThirdEnemies;
	public GameObject FourthEnemies;
	public GameObject FifthEnemies;
	public GameObject SixthEnemies;
	public GameObject SeventhEnemies;
	public GameObject EightEnemies;

	public GameObject SuperText1;
	public GameObject SuperText2;
	public GameObject SuperText3;
	public GameObject SuperText4;
	public GameObject SuperText5;
	public GameObject SuperText6;

	public GameObject FinalPyramid;

	private void Start(){
		Init();
		PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, "Pick It Up");

		// The short wait separates the Zwischenplatz setup from the floating words.
		Wait( .15f);
		// Super
		ExecuteFunction( () =>
		{
			MindController.Instance.Sequence()
				.AddWord("H>BAM;S>BAM", .5f).SetDurationMultiplier(1f).SetScale(1)
				.SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
		});
	}
}
