/*
 * Image effect that also runs in edit mode. It outputs SrcTexture in place of the camera's image
 * when SrcTexture is set, and otherwise passes the frame through unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlitRenderTexture : MonoBehaviour
{
    public Texture SrcTexture;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (SrcTexture != null)
        {
            Graphics.Blit(SrcTexture, destination);
            return;
        }
        Graphics.Blit(source, destination);
    }
}
