/*
 * Shifts the AudioSource's pitch by a uniform random amount; with 0.4, the offset lies between
 * -0.4 and +0.4.
 */
using UnityEngine;

public class RandomizePitchOnStart : MonoBehaviour {
	public float PitchRandomization = 0.4f;

	// Use this for initialization
	void Start () {
		if (PitchRandomization > 0f)
		{
			GetComponent<AudioSource>().pitch += Random.value * PitchRandomization * 2f - PitchRandomization;
		}
	}
}
