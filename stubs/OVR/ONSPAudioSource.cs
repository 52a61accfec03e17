// Stand-in for the Oculus spatializer's ONSPAudioSource: keeps its Gain; SetParameters does nothing (nothing is spatialized).
using UnityEngine;

public class ONSPAudioSource : MonoBehaviour
{
    public float Gain { get; set; }

    public void SetParameters(ref AudioSource source) { }
}
