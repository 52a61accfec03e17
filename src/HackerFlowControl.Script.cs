/*
 * Drives audio and text cues for a security camera and disconnect sequence. UpdateSecurityCamera
 * reports Running once while recording the player's position, then Success. LoopDisconnectMessages
 * schedules or cancels rotating disconnect texts through the shared DelayedInvokeMarshal. The
 * other public handlers play glitch, camera and explosion sounds through the AudioManager
 * singleton.
 */
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;
using UnityEngine.UI;


    public class HackerFlowControl : MonoBehaviour
    {
		private bool init;

		private Vector3 startPlayerPosition;

		private float maxDistance;

		private List<string> disconnectStrings = new List<string>();

	    // Use this for initialization
	    void Start ()
	    {
		// The list is built in Start, so LoopDisconnectMessages expects Start to have run first.
		disconnectStrings = "HackerFlowControl.01.DO_IT__NO_OTHER_WAY__DISCONNECT".ListT();
	    }

	    public Status UpdateSecurityCamera(Transform camera, Transform target)
	    {
		    // The first call only records the player's start position and returns Running; every
		    // later call returns Success.
		    if (!init)
		    {
				init = true;
			    startPlayerPosition = PlayerActionsBase.Instance.transform.position;
				return Status.Running;
		    }

		    return Status.Success;
	    }

		public void LoopDisconnectMessages(bool enabled)
		{
			if (enabled)
			{
				// previousIndex is declared outside the loop, so all 500 queued callbacks share
				// it, and each one avoids repeating the message shown by the one before.
				int previousIndex = 0;
				// Calls fire at 5, 10, 15 seconds and so on, up to 2500 seconds for i = 499.
				for (int i = 0; i < 500; i++)
				{
					MonoBehaviourSingleton<Assets.Scripts.Utilities.DelayedInvokeMarshal>.Instance.Enqueue(() =>
					{
						int index = Random.Range(0, disconnectStrings.Count);
						// A repeated pick moves to the next string, wrapping to 0 after the last;
						// with a single string the same one still shows.
						if (index == previousIndex){
							index++;
							index %= disconnectStrings.Count;
						}
						previousIndex = index;
						TextManager.DisplayQuick(disconnectStrings[index], 1.1f);
					}, i * 5f + 5f, true);
				}
			}
			else
			{
				// Disabling cancels through CancelAll rather than tracking the 500 queued entries.
				MonoBehaviourSingleton<Assets.Scripts.Utilities.DelayedInvokeMarshal>.Instance.CancelAll();
			}
		}


		public void OnSecurityCameraStart()
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Glitch_0"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
			AudioSource audioSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Camera_Weird"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerAmbience, 128, true, false, true, true);
		}

		public void OnSecurityCameraEnd()
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Glitch_0"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
			// The looping camera sound is found by object name, so this depends on an active
			// object named exactly "audio: R_Camera_Weird".
			MonoBehaviourSingleton<AudioManager>.Instance.FadeoutAndDestroy(GameObject.Find("audio: R_Camera_Weird"), 0.5f);
		}

		public void OnDisconnectYourself()
		{
			AudioSource audioSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Glitch_0"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
		}

		public void OnHittingYourself()
		{
			// The explosion plays at 0.6 volume, and its object fades out and is destroyed over 2
			// seconds.
			AudioSource audioSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/explosion"], null, 0.6f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
			MonoBehaviourSingleton<AudioManager>.Instance.FadeoutAndDestroy(audioSource.gameObject, 2.0f);
			LevelFlowControl.Instance.PlayDisconnectingSound(5);
			MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutSubmasterChannel();
		}
	}
