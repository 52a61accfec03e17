using UnityEngine;

public class garbageButton : MonoBehaviour {

	public Animator animatorButton;

	/// <summary>
	/// Any collision fires the trigger, the same as K or activateButton.
	/// </summary>
	void OnCollisionEnter(Collision collision){
		animatorButton.SetTrigger ("startGarbageCrasher");
	}
	
	// Update is called once per frame
	void Update () {


		//keep the hack for testing
		if(Input.GetKeyDown(KeyCode.K)){
			animatorButton.SetTrigger ("startGarbageCrasher");		
		}

	}

	public void activateButton(){
		animatorButton.SetTrigger ("startGarbageCrasher");
	}

}
