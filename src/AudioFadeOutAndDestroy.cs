/*
 * Fades this object's AudioSource from its starting volume toward fadeOutVolume over fadeoutTime
 * seconds. Once the time has passed, it destroys the whole GameObject, which stops the sound.
 */
using UnityEngine;

public class AudioFadeOutAndDestroy : MonoBehaviour
{
    public float fadeoutTime;
    public float fadeOutVolume; // 0-1
    private float originalVolume;
    private AudioSource audiosource;
    private float startTime = 0;


    // Use this for initialization
    void Start () 
    {
        audiosource = this.gameObject.GetComponent<AudioSource>();
        originalVolume = audiosource.volume;

        if (fadeOutVolume > originalVolume)
            fadeOutVolume = originalVolume - 0.1f;

        // originalVolume now holds the size of the drop rather than the start level.
        originalVolume -= fadeOutVolume;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Time.deltaTime < 0.1f && startTime == 0)
            startTime = Time.realtimeSinceStartup;

        if (startTime == 0)
            return;

        // With a start of 1 and a floor of 0.2, the drop is 0.8. Halfway through, the volume is
        // 0.4 + 0.2 = 0.6.
        audiosource.volume = Mathf.Clamp01((((startTime + fadeoutTime - Time.realtimeSinceStartup) / fadeoutTime) * originalVolume)) + fadeOutVolume;
        if (Time.realtimeSinceStartup > (startTime + fadeoutTime) && this != null && gameObject != null)
        {
            Destroy(gameObject);
        }
	}
}
