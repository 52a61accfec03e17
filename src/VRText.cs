/*
 * Every frame, points the renderer's main texture at the UI camera's target texture.
 */
using UnityEngine;

public class VRText : MonoBehaviour
{
    public Renderer Renderer;

    void Update()
    {
        if (Renderer != null)
        {
            Renderer.material.SetTexture("_MainTex", MonoBehaviourSingleton<OmniVRMainScene>.Instance.UICamera.targetTexture);
        }
    }
}
