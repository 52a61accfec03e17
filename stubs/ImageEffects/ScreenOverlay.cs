// Stand-in for Unity Standard Assets' ScreenOverlay image effect: keeps its fields, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenOverlay : MonoBehaviour
    {
        public float intensity = 1f;
        public Texture2D texture;
    }
}
