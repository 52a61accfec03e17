/*
 * Pulls a looping ambient sound's pitch toward a value derived from Time.timeScale and sets its
 * volume from that pitch. It steps with unscaled time, so it keeps moving while the game is slowed
 * or paused.
 */
using UnityEngine;

public class AmbientNoiseController : MonoBehaviour {

    public AudioSource audio;
    public float downTime = 3f, upTime = 5f, minimumScale = 0.3f;
    public float volume;
    private bool ScriptsLoaded;

	void Start ()
	{
		audio.volume = volume;
		audio.loop = true;
	}

    void Update()
    {
        if (ScriptsLoaded == false && Time.unscaledDeltaTime < 0.1f)
        {
            audio.Play();
            ScriptsLoaded = true;
        }
        // Maps timeScale 0..1 onto minimumScale..1; with minimumScale 0.3, timeScale 0.5 gives 0.5
        // * 0.7 + 0.3 = 0.65.
        float desiredScale = Time.timeScale * (1 - minimumScale) + minimumScale;
        if (audio.pitch > desiredScale)
        {                        
            audio.pitch -= Time.unscaledDeltaTime / downTime;
        }
        else
        {
            audio.pitch += Time.unscaledDeltaTime / upTime;
        }
		
		if (audio.pitch < minimumScale)
			audio.pitch = minimumScale;

		audio.volume = audio.pitch * volume;
    }
}
