/*
 * Holds a list of child throwable objects as kinematic rigidbodies from Start until a glass
 * shatter event reaches this receiver, which hands them back to physics. The list can be rebuilt
 * with fillBucket; Start freezes whatever the list holds at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishContainer : GlassShatterEventReceiver {
public List<GameObject> fishBucket=new List<GameObject>();
/// <summary>
/// Every entry must carry a Rigidbody, since its result is dereferenced without a check; an empty
/// list does nothing.
/// </summary>
private void setFishKinematics(bool value){
foreach(GameObject g in fishBucket){
Debug.Log("rybe zmieniam");
g.GetComponent<Rigidbody>().isKinematic=value;
}
}
public void fillBucket(){
// Replaces the list rather than appending, so calling this twice yields no duplicates;
// GetComponentsInChildren also includes this object itself.
fishBucket=new List<GameObject>();
ThrowableItem[] throwables=GetComponentsInChildren<ThrowableItem>();
foreach(ThrowableItem t in throwables){
fishBucket.Add(t.gameObject);
}
}
public override void receiveGlassShatterEvent(){
Debug.Log("odbieram event");
setFishKinematics(false);
}

	// Use this for initialization
	void Start () {
        setFishKinematics(true);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
