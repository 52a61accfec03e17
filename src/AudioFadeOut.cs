/*
 * Lowers this object's AudioSource volume linearly from its starting value to fadeOutVolume over
 * fadeoutTime seconds. It then pins the final level and removes this component, leaving the source
 * playing.
 */
using UnityEngine;

public class AudioFadeOut : MonoBehaviour {
    public float fadeoutTime;
    public float fadeOutVolume;
    private float originalVolume;
    private AudioSource audiosource;
    private float startTime = 0;


    // Use this for initialization
    void Start()
    {
        audiosource = this.gameObject.GetComponent<AudioSource>();
        originalVolume = audiosource.volume;

        if (fadeOutVolume > originalVolume)
            fadeOutVolume = originalVolume - 0.1f;

        // From here on, originalVolume holds the size of the drop rather than the start level.
        originalVolume -= fadeOutVolume;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.deltaTime < 0.1f && startTime == 0)
            startTime = Time.realtimeSinceStartup;
        if (startTime == 0)
            return;

        // The volume equals the remaining fraction times the drop, plus the floor. With a start of
        // 1 and a floor of 0.2, the drop is 0.8, so halfway the volume is 0.4 + 0.2 = 0.6.
        audiosource.volume = Mathf.Clamp01((((startTime + fadeoutTime - Time.realtimeSinceStartup) / fadeoutTime) * originalVolume)) + fadeOutVolume;
        if (Time.realtimeSinceStartup - startTime >= fadeoutTime)
        {
            audiosource.volume = fadeOutVolume;
            Destroy(this);
        }
    }
}
