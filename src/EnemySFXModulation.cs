/*
 * Each frame, sets this enemy's audio volume and low-pass cutoff from the angle between the
 * player's facing and the direction to the enemy.
 */
using UnityEngine;

public class EnemySFXModulation : MonoBehaviour {

	// Use this for initialization
	AudioSource audiosource;
	AudioLowPassFilter lpf;
	Transform myPosition;
	Transform playerPosition;
	void Start () {
		audiosource = gameObject.GetComponent<AudioSource>();
		lpf = gameObject.GetComponent<AudioLowPassFilter>();
		myPosition = gameObject.transform;
		playerPosition = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 playerForward = playerPosition.forward;
		Vector3 playerToMe = (myPosition.position - playerPosition.position);
		playerToMe = playerToMe.normalized;
		float angle = Vector3.Angle(playerForward, playerToMe);
		// At 25 degrees the volume is 0.03 and the cutoff 850 Hz. Both bands give 0.04 and 900 Hz
		// at 30 degrees, so the values change without a jump.
		if(angle > 20 && angle <= 30){
			audiosource.volume = 0.02f+ (angle-20f)/500f;
			lpf.cutoffFrequency = 800 + (angle-20f)*10f;
		}else if(angle > 30){
			audiosource.volume = 0.04f+ (angle-30f)/7500f;
			lpf.cutoffFrequency = 900+ (angle-30f)*10f;
		}		  else
		{
			audiosource.volume = 0.02f;
			lpf.cutoffFrequency = 800;
		}
	}
}
