/*
 * Plays the object's Animation the first frame the left mouse button is held, and never again.
 */
using UnityEngine;

public class DeathTest : MonoBehaviour 
{
	bool used;
	void Start () {
	
	}

	void Update () {
        if (Input.GetMouseButton(0) && !used)
        {

            gameObject.GetComponent<Animation>().Play();
            used = true;
        }
	}
}
