// Stand-in for the Oculus spatializer's ONSPAudioSource: keeps its settings; SetParameters only
// remembers the source it was given (nothing is spatialized).
using UnityEngine;

public class ONSPAudioSource : MonoBehaviour
{
    public float Gain { get; set; }
    public AudioSource lastSource;

    public void SetParameters(ref AudioSource source) { lastSource = source; }
}
