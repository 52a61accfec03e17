/*
 * Serializable pairing of a frame number with an audio clip.
 */
using UnityEngine;

[System.Serializable]
public class ClipDictionary
{
	public int Frame;
	public AudioClip Clip;
}
