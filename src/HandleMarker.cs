/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class HandleMarker : MonoBehaviour {
	

	void Start () {
		
	}
	
	
	void Update () {
	}
}
