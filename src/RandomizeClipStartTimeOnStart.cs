/*
 * Moves the AudioSource's playback time forward by a random fraction of its clip's length.
 */
using UnityEngine;

public class RandomizeClipStartTimeOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<AudioSource>().time += Random.value * GetComponent<AudioSource>().clip.length;
	}
}
