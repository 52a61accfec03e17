using UnityEngine;

public class VRMaskedCameraBlit : MonoBehaviour
{
	private static Material blitMaterial = null;

	public float Weight;
	public float BubbleSize;
	public float BubblePower;
	public bool BubbleMode;
	public Transform BubbleCenter;
	public EvneTiaBody BodyToHide;
	protected Vector2 prevBubbleCenterPosition = Vector2.zero;

	private void OnEnable()
	{
		// The material is static and shared by every blit; if the shader is missing it stays null
		// and any weight but 0 will fail.
		if (blitMaterial == null)
		{
			Shader maskedBlitShader = Shader.Find("Custom/SteamVR_MaskedBlit");
			if (maskedBlitShader != null)
				blitMaterial = new Material(maskedBlitShader);
		}
	}
	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		if (BubbleMode)
		{
			Camera cam = Camera.current;
			if (cam != null)
			{
				if (BodyToHide != null)
				{
					BodyToHide.Hide();
				}

				if (BodyToHide != null)
				{
					BodyToHide.Show();
				}
			}
		}

		// Weight 0 copies the image unchanged; any other weight, full strength 1 included, uses the
		// shader.
		if (Weight == 0f)
		{
			Graphics.Blit(src, dest);
		}
		else
		{
			if (BubbleCenter != null)
			{
				Vector3 cameraPos = GetComponent<Camera>().WorldToScreenPoint(BubbleCenter.position);
				// Screen pixels are mapped to -1..1, e.g. x 1080 on a 2160-wide view gives 0; the
				// previous centre is kept if BubbleCenter is unset.
				prevBubbleCenterPosition.x = (cameraPos.x / GetComponent<Camera>().pixelWidth) * 2f - 1;
				prevBubbleCenterPosition.y = (cameraPos.y / GetComponent<Camera>().pixelHeight) * 2f - 1;
			}

			blitMaterial.SetFloat("_BubbleCenterX", prevBubbleCenterPosition.x);
			blitMaterial.SetFloat("_BubbleCenterY", prevBubbleCenterPosition.y);
			blitMaterial.SetFloat("_Weight", Weight);
			blitMaterial.SetFloat("_BubbleSize", BubbleSize);
			blitMaterial.SetFloat("_BubblePower", BubblePower);
			blitMaterial.SetFloat("_BubbleMode", BubbleMode ? 1f : 0f);

			Graphics.Blit(src, dest, blitMaterial);
		}
	}
}
