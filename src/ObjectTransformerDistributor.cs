using UnityEngine;

/// <summary>
/// Plays every ObjectTransformer under it together, forward or reversed.
/// </summary>
public class ObjectTransformerDistributor : MonoBehaviour
{
    public void Play()
    {
        foreach (var transformer in GetComponentsInChildren<ObjectTransformer>())
        {
            transformer.Play();
        }
    }

    public void PlayReversed()
    {
        foreach (var transformer in GetComponentsInChildren<ObjectTransformer>())
        {
            transformer.PlayReversed();
        }
    }
}
