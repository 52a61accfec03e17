/*
 * Switches the headset screen between active and disabled. Each fade tweens the light over half a
 * second, either back to the intensity captured in Awake or down to zero, and swaps one material
 * slot on the MeshRenderer.
 */
using UnityEngine;
using DG.Tweening;

public class VRHeadsetScreen : MonoBehaviour
{
	public int screenMaterialId;
	public Material ActiveScreenMaterial;
	public Light ActiveScreenLight;
	public Material DisabledScreenMaterial;

	float initialIntensity = 2f;

	// Use this for initialization
	public void Awake()
	{
		ActiveScreenLight.enabled = true;
		initialIntensity = ActiveScreenLight.intensity;
	}

	// Update is called once per frame
	public void Update()
	{
	}

	void changeScreenMaterial(Material m)
	{
		Renderer screen = GetComponent<MeshRenderer>();
		var materials = screen.materials;
		// screenMaterialId must be a valid index into the renderer's material array. The array is
		// copied, edited and assigned back as a whole.
		materials[screenMaterialId] = m;
		screen.materials = materials;
	}

	public void FadeIn()
	{
		ActiveScreenLight.DOIntensity(initialIntensity, 0.5f);
		changeScreenMaterial(ActiveScreenMaterial);
	}

	public void FadeOut()
	{
		ActiveScreenLight.DOIntensity(0, 0.5f);
		changeScreenMaterial(DisabledScreenMaterial);
	}
}
