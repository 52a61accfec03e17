/*
 * Moves its object to startingPosition in world space during Awake.
 */
using UnityEngine;

public class initPosition : MonoBehaviour {
  
    public Vector3 startingPosition = new Vector3(0, 0, -0);

	// Use this for initialization
	void Awake () {
        this.gameObject.transform.position = startingPosition;   
	}
	
	void Start () {
        
	}

    void Update()
    {
        
	}
}
