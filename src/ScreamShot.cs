/*
 * Captures a screenshot when the AudioSource's output gets loud. A shot needs loudness above the
 * threshold, at least 0.5 s since the last shot, and a drop below the threshold in between.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ScreamShot : MonoBehaviour
{
    public float sensitivity = 100;
    public float loudness = 0;
    public float screamThreshold = 70f;
    float lastScreamShotTime;

    string device;

    void Start() {
        
    }

    void Update()
    {
        // Loudness is the mean absolute value of 256 samples times sensitivity; a mean of 0.75
        // gives 75, above the default threshold of 70.
        loudness = GetAveragedVolume() * sensitivity;

        if (loudness > screamThreshold && Time.realtimeSinceStartup - lastScreamShotTime > 0.5f && didCalmDown)
        {
            CaptureScreenshot();
            lastScreamShotTime = Time.realtimeSinceStartup;
            didCalmDown = false;
        }

        if (loudness < screamThreshold)
        {
            didCalmDown = true;
        }
    }

    void CaptureScreenshot()
    {
        // A random suffix from 0 to 9999 separates shots taken within the same second.
        int i = UnityEngine.Random.Range(0, 10000);
        string si = i.ToString();

        Application.CaptureScreenshot("Screenshots/SUPERSHOT-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-(" + si + ")" + ".png");
        TextManager.DisplayQuick("SCREAMSHOT", 0.4f);
    }

    private float GetAveragedVolume()
    {
        float[] data = new float[256];
        float sum = 0;
        GetComponent<AudioSource>().GetOutputData(data, 0);
        foreach (float s in data)
        {
            sum += Mathf.Abs(s);
        }
        return sum / 256;
    }

    private bool didCalmDown = true;
}
