/*
 * Fades a TrailRenderer's tint alpha linearly to zero over fadeTime seconds from Awake. It then
 * destroys the renderer and disables itself, and it removes itself at once if there is no trail.
 */
using UnityEngine;

public class TrailFade : MonoBehaviour
{
	public float fadeTime = 0.2f;

	private TrailRenderer trailRenderer;

	private float spawnTime;

	private Color initialColor;

	private void Awake()
	{
		trailRenderer = base.gameObject.GetComponent<TrailRenderer>();
		if (trailRenderer == null)
		{
			Debug.Log("Nothing to do here");
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			initialColor = trailRenderer.material.GetColor("_TintColor");
		}
		spawnTime = Time.time;
	}

	private void Update()
	{
		if (trailRenderer != null)
		{
			// Alpha does not use the starting alpha. With fadeTime 0.2, 0.1 s after spawn it is 1
			// - 0.1/0.2 = 0.5, and it goes negative just before the destroy.
			trailRenderer.material.SetColor("_TintColor", new Color(initialColor.r, initialColor.g, initialColor.b, 1f - (Time.time - spawnTime) / fadeTime));
			if (Time.time - spawnTime > fadeTime)
			{
				Object.Destroy(trailRenderer);
				base.enabled = false;
			}
		}
	}
}
