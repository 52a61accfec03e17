/*
 * Raises this object's AudioSource volume linearly from 0 to desiredVolume over fadeinTime
 * seconds. At the end, it sets the exact target and removes this component.
 */
using UnityEngine;

public class AudioFadeIn : MonoBehaviour
{
    public float fadeinTime = 1;
    public float desiredVolume;

    private AudioSource audiosource;
    private float startTime = 0;

	// Use this for initialization
	void Start ()
	{
        audiosource = this.gameObject.GetComponent<AudioSource>();

        if (desiredVolume == 0)
            desiredVolume = 0.01f;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The fade starts on the first frame shorter than 0.1 s, so long loading frames do not eat
        // into it.
        if (Time.deltaTime < 0.1f && startTime == 0)
            startTime = Time.realtimeSinceStartup;
        if (startTime == 0)
            return;

        // This simplifies to elapsed / fadeinTime * desiredVolume. With fadeinTime 1, the volume
        // after 0.25 s is 0.25 * desiredVolume.
        audiosource.volume = ((1 - (startTime + fadeinTime - Time.realtimeSinceStartup) / fadeinTime)) * desiredVolume;
        if (Time.realtimeSinceStartup - startTime >= fadeinTime)
        {
            audiosource.volume = desiredVolume;
            Destroy(this);
        }
    }
}
