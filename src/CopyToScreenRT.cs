/*
 * For a camera on the deferred lighting path, copies the rendered image into the render texture
 * that was active before rendering, then passes the image on unchanged. It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyToScreenRT : MonoBehaviour {
	
	
	private RenderTexture activeRT;
	void OnPreRender()
	{
		if (GetComponent<Camera>().actualRenderingPath == RenderingPath.DeferredLighting)
		{
			// Captured in OnPreRender, so it is the target that was active before this camera
			// rendered.
			activeRT = RenderTexture.active;
		}
		else
		{
			activeRT = null;
		}
	}
	
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		
		// The copy happens only when the formats match; otherwise a warning is logged and the copy
		// is skipped.
		if (GetComponent<Camera>().actualRenderingPath == RenderingPath.DeferredLighting && activeRT)
		{
			if (src.format == activeRT.format)
			{
				Graphics.Blit (src, activeRT);
			}
			else
			{
				Debug.LogWarning("Cant resolve texture, because of different formats!");
			}
		}
		
		Graphics.Blit (src, dest);
	}
}
