/*
 * Plays a one-shot glitch animation timed from Start. The particle renderer's _Phase goes from 0
 * to 1 over the first 2 seconds. decalLight holds intensity 0.5 until 3 seconds, then fades
 * linearly to 0 at 6.5 seconds.
 */
using UnityEngine;

public class glitchParticleAnimationScript : MonoBehaviour {

    private float startTime;
    private float finTime;

    private float lightFadeStart;
    private float lightFadeEnd;
    private float lightIntensity;

    public GameObject decalLight;

    void Start()
    {
        startTime = Time.time;
        finTime = startTime + 2f;

        lightFadeStart = startTime + 3f;
        lightFadeEnd = startTime + 6.5f;
        lightIntensity = 0.5f;

        decalLight.GetComponent<Light>().intensity = lightIntensity;
    }
	// Update is called once per frame
	void Update () {

        if(Time.time <= finTime)
        {
            // At 1 s after start the fraction is 0.5. Writes stop once Time.time passes finTime,
            // so the last value written can be just below 1.
            float fraction = (Time.time - startTime) / (finTime - startTime);
            gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("_Phase", fraction);
        }

        if(Time.time > lightFadeStart && Time.time <= lightFadeEnd)
        {
            // At 4.75 s after start the intensity is 0.5 × (1 − 1.75/3.5) = 0.25.
            decalLight.GetComponent<Light>().intensity = lightIntensity * (1f-(Time.time - lightFadeStart)/(lightFadeEnd - lightFadeStart));
        }
        else if(Time.time > lightFadeEnd)
        {
            decalLight.GetComponent<Light>().intensity = 0f;
        }
	}
}
