/*
 * Moves the object by the offset (newPosX, newPosY, newPosZ) over timeDuringJourney seconds,
 * either restarting from the start each time (snap) or going out and back (ping-pong), with
 * optional Perlin jitter and start, travel and stop sounds. initialize takes the current position
 * as the lerp start, sets the target to that position plus the offset and restarts the timer; both
 * movement modes call it again at the end of each leg.
 */
using UnityEngine;

public class moveObject : MonoBehaviour {

	public float newPosX;
	public float newPosY;
	public float newPosZ;

	[Space(10)]

	public bool noLerping;
	public bool snap;
	public bool perlinRandomMove;
	public float perlinIntesnity;

	//sounds
	public AudioSource audioOnStart;
	public AudioSource audioTransform;
	public AudioSource audioOnStop;

	/// <summary>
	/// Position at Awake; snap mode returns here before each new pass.
	/// </summary>
	Vector3 initPos;
	Vector3 currentPos;
	Vector3 newPos;

	public float timeDuringJourney = 10;
	float timeStartedLerping;

	bool isLerpingForwards = true;
	bool isLerpingBackwards = false;

	private void Awake() {
		initPos = this.gameObject.transform.position;
	}

	void Start () {
		initialize (newPosX, newPosY, newPosZ);
	}

	void initialize(float _newPosX, float _newPosY, float _newPosZ){
		currentPos = this.gameObject.transform.position;
		// The target is relative to the position at each call: with start (0,0,0) and offset
		// (0,2,0), the forward leg ends at (0,2,0) and the backward call with the negated offset
		// leads back to (0,0,0).
		newPos = new Vector3(currentPos.x + _newPosX, currentPos.y + _newPosY, currentPos.z + _newPosZ);	
		timeStartedLerping = Time.time;

		if (audioOnStart != null) {
			audioOnStart.Play ();
		}
	}
	
	// Update is called once per frame
	void Update () {


		if (snap) {
			Snapping ();
		} else {
			PingPongMovement ();
		}

		if (perlinRandomMove) {
			// The same noise sample is added on all three axes, on top of the position the
			// movement step just set, so the offset does not build up from frame to frame.
			this.gameObject.transform.position = new Vector3 (this.gameObject.transform.position.x + Mathf.PerlinNoise (Time.time, 0f) * perlinIntesnity, this.gameObject.transform.position.y + Mathf.PerlinNoise (Time.time, 0f) * perlinIntesnity, this.gameObject.transform.position.z + Mathf.PerlinNoise (Time.time, 0f) * perlinIntesnity);
		}
			

		// Sounds are handled only when a stop clip exists, because its length sets the timing
		// windows.
		if (audioOnStop != null) {
			// With a 10 s journey and a 2 s stop clip, the travel sound may start between 0 and 8
			// s, and the stop sound plays between 8 and 9.9 s.
			if ((Time.time - timeStartedLerping) > 0 && ((Time.time - timeStartedLerping) < (timeDuringJourney - audioOnStop.clip.length) && !audioOnStop.isPlaying && audioTransform != null && !audioTransform.isPlaying)) {
				audioTransform.Play ();
			}
			if ((Time.time - timeStartedLerping) < timeDuringJourney - 0.1f && (Time.time - timeStartedLerping) > (timeDuringJourney - audioOnStop.clip.length) && !audioOnStop.isPlaying) {
				if (audioOnStart != null && audioOnStart.isPlaying) {
					audioOnStart.Stop ();
				}
				if (audioTransform != null && audioTransform.isPlaying) {
					audioTransform.Stop ();
				}
				if (audioOnStop != null) {
					audioOnStop.Play ();
				}

			}
		}
	}

	void Snapping(){
		//lerp to new pos
		float timeSinceStarted = Time.time - timeStartedLerping;
		// After 4 s of a 10 s journey this is 0.4; it exceeds 1 on the last frame, but
		// Vector3.Lerp clamps it to the target.
		float percentageComplete = timeSinceStarted / timeDuringJourney;

		this.gameObject.transform.position = Vector3.Lerp (currentPos, newPos, percentageComplete);

		//reset for new loop
		if (percentageComplete >= 1.0f) {
			this.gameObject.transform.position = initPos;
			initialize (newPosX, newPosY, newPosZ);
		}
	}

	void PingPongMovement(){
		//lerp floating forwards
		if (isLerpingForwards) {
			//lerp to new pos
			float timeSinceStarted = Time.time - timeStartedLerping;
			float percentageComplete = timeSinceStarted / timeDuringJourney;

			this.gameObject.transform.position = Vector3.Lerp (currentPos, newPos, percentageComplete);

			//reset for new loop
			if (percentageComplete >= 1.0f && !noLerping) {
				isLerpingForwards = false;
				isLerpingBackwards = true;
				initialize (-newPosX, -newPosY, -newPosZ);
			}
		}

		//lerp floating backwards
		if (isLerpingBackwards) {

			//lerp to new pos
			float timeSinceStarted = Time.time - timeStartedLerping;
			float percentageComplete = timeSinceStarted / timeDuringJourney;

			this.gameObject.transform.position = Vector3.Lerp (currentPos, newPos, percentageComplete);

			//reset for new loop
			if (percentageComplete >= 1.0f) {
				// Switching flags before initialize keeps only one leg running on the next frame.
				isLerpingForwards = true;
				isLerpingBackwards = false;
				initialize (newPosX, newPosY, newPosZ);
			}
		}
	}
}
