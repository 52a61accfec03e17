/*
 * Sweeps the cutoff of the low-pass filter on audioToFilter's object. While a "Player" collider is
 * inside this trigger, the cutoff moves toward CutoffFreq. After the player exits, it moves back
 * to the value the filter had at Start. Each sweep takes FilterTime seconds.
 */
using UnityEngine;

public class AudioOnSceneLPFilter : MonoBehaviour
{
    public AudioSource audioToFilter;
    public float CutoffFreq;
    public float FilterTime = 1.0f;
    private bool activated = false;
    private bool isIn = true;

    private AudioLowPassFilter audioFilter;

    private float curr_cutoffFrequency;
    private float start_cutoffFrequency;
    private float cached_cutoffFrequency;

    private float time = 0.0f;

	// Use this for initialization
	void Start () 
    {
        audioFilter = audioToFilter.gameObject.GetComponent<AudioLowPassFilter>();
        cached_cutoffFrequency = audioFilter.cutoffFrequency;
        start_cutoffFrequency = audioFilter.cutoffFrequency;
        
	}

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            activated = (!activated);
            time = 0.0f;
            // Each enter or exit restarts the sweep from the current cutoff, so reversing
            // mid-sweep causes no jump.
            start_cutoffFrequency = audioFilter.cutoffFrequency;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
            isIn = true;
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            isIn = false;
            time = 0.0f;
            start_cutoffFrequency = audioFilter.cutoffFrequency;
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (isIn)
        {
            // time rises from 0 to 1 over FilterTime seconds. Mathf.Lerp clamps any overshoot past
            // 1 to the target. With FilterTime 2, one second in, the cutoff is halfway between the
            // start and the target.
            curr_cutoffFrequency = Mathf.Lerp(start_cutoffFrequency, CutoffFreq, time);
        } else
        {
            curr_cutoffFrequency = Mathf.Lerp(start_cutoffFrequency, cached_cutoffFrequency, time);
        }

        if (time < 1.0f)
            time = time + Time.deltaTime / FilterTime;

        audioFilter.cutoffFrequency = curr_cutoffFrequency;
	}
}
