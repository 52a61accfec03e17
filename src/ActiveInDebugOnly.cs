/*
 * Shows or hides its GameObject at start according to MainDebug.isDebugActive, then removes this
 * component.
 */
using UnityEngine;

public class ActiveInDebugOnly : MonoBehaviour
{
	void Start()
	{
		if (MainDebug.isDebugActive){
			gameObject.SetActive(true);
			GetComponent<Renderer>().enabled = true;
		}
		else
		{
			gameObject.SetActive(false);
			GetComponent<Renderer> ().enabled = true;
		}
		Destroy (this);
	}
	
	void Update () {
	}
}
