/*
 * Keeps a cubemap reference and a list of hidable objects, and switches all of them off or on
 * together, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]

public class CubemappingCamera : MonoBehaviour {

	
	
	public Cubemap cube;
	public GameObject[] hidables;


	public void hideHidable(){
			foreach(GameObject go in hidables){ go.SetActive(false); }
	}

	public void showHidable(){
			foreach(GameObject go in hidables){ go.SetActive(true); }
	}
	
}
