using UnityEngine;

/// <summary>
/// Fades the atmosphere sound on its object in from silence to its volume over fadeTime seconds of
/// real time, keeping it there afterwards.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class atmSoundFader : MonoBehaviour
{
    public float volume = 1f;
    public float fadeTime = 3f;

    private AudioSource source;
    private float time;

    private void Start()
    {
        source = GetComponent<AudioSource>();
        source.volume = 0f;
    }

    private void Update()
    {
        time += Time.unscaledDeltaTime;
        source.volume = volume * Mathf.Clamp01(time / fadeTime);
    }
}
