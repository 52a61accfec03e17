using UnityEngine;

public class animationStarter : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Replays the animation on every press, with no debug check.
		if (Input.GetKeyDown(KeyCode.Equals))
		{
			this.gameObject.GetComponent<Animation>().Play();
		}
	}
}
