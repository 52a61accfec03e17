/*
 * Freezes or runs every Animator supplied by the referencer. Start picks the speed from
 * animateOnStart, and playAnimations later sets it to 1. Whenever playback starts, the sound named
 * by LoppedSound plays through the AudioManager, and DelayedInvokeMarshal queues a Stop for it
 * AnimationTime seconds later.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

public class AnimationDistributor : MonoBehaviour {
    public Referencer referencer;

    public bool animateOnStart;
    bool isPlaying;

    private AudioSource loopedAudioSource;
    public string LoppedSound = "Beep";
    public float AnimationTime = 5.0f;

    // Use this for initialization
    void Start () {
        isPlaying = animateOnStart;

        foreach (Animator animator in referencer.getAnimators())
        {
            if (isPlaying)
            {
                animator.speed = 1;
                continue;
            }
            animator.speed = 0;
        }

        if (isPlaying)
            PlaySound();
	}

    public void playAnimations()
    {
        isPlaying = true;
        foreach (Animator animator in referencer.getAnimators())
            animator.speed = 1;

        PlaySound();
    }

    void PlaySound()
    {
        loopedAudioSource = AudioManager.Instance.PlayClip(LoppedSound, transform.position, 1f, AudioManager.Instance.mixerSfxEnvironment, 128, false, true, true, true);
        // The lambda captures this local instead of the field, so a later PlaySound call that
        // overwrites loopedAudioSource does not change which source this delayed Stop targets.
        AudioSource source = loopedAudioSource;
        DelayedInvokeMarshal.Instance.Enqueue(() => { source.Stop(); }, AnimationTime, false);
    }
}
