using System;
using UnityEngine;

/// <summary>
/// Shows one line of narrative text in real time: it rises by spacing while fading in to its
/// colour, stays for duration, fades out, and then calls back and removes the line.
/// </summary>
public class NarrativeMotionBase : MonoBehaviour
{
    private Action onComplete;
    private Color color;
    private float spacing;
    private float duration;
    private float fadeTime;
    private float time;
    private Vector3 restPosition;
    private Material material;

    public void Play(Action onComplete, Color color, float spacing, float duration, float fadeTime)
    {
        this.onComplete = onComplete;
        this.color = color;
        this.spacing = spacing;
        this.duration = duration;
        this.fadeTime = fadeTime;
        time = 0f;
        restPosition = transform.localPosition;
        material = GetComponent<Renderer>().material;
        Apply();
    }

    private void Update()
    {
        if (onComplete == null)
        {
            return;
        }
        time += Time.unscaledDeltaTime;
        if (time >= fadeTime + duration + fadeTime)
        {
            Action done = onComplete;
            onComplete = null;
            Destroy(gameObject);
            done();
            return;
        }
        Apply();
    }

    private void Apply()
    {
        float fadeIn = Mathf.Clamp01(time / fadeTime);
        float fadeOut = Mathf.Clamp01((fadeTime + duration + fadeTime - time) / fadeTime);
        material.color = new Color(color.r, color.g, color.b, color.a * Mathf.Min(fadeIn, fadeOut));
        transform.localPosition = restPosition + Vector3.down * spacing * (1f - fadeIn);
    }
}
