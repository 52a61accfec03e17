/*
 * On the first entry by a Player-tagged collider, plays the assigned clip on the AudioManager
 * voice mixer, or, when fadeOutAudio is set, fades out the playing object named after the clip.
 */
using UnityEngine;

public class AudioTrigger : MonoBehaviour
{
	public AudioClip Audio;

	public bool fadeOutAudio;

	private bool activated;

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player") && !activated)
		{
			if (Audio != null)
			{
				if (!fadeOutAudio)
				{
					MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(Audio, null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceVoice, 128, false, false, true, true);
				}
				else
				{
					MonoBehaviourSingleton<AudioManager>.Instance.FindObjectAndFade(Audio.name, 0.5f, 0f, true, true);
				}
			}
			// This is set even when no clip is assigned, so later entries do nothing.
			activated = true;
		}
	}
}
