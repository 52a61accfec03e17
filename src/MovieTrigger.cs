/*
 * Starts the attached MoviePlayer when the player first enters the box trigger. It then fades the
 * movie's tint alpha and the AudioSource volume by how much of the movie has played, and destroys
 * the object once playback passes the end.
 */
using UnityEngine;

[AddComponentMenu("SUPERHOT/Other/Movie Trigger")]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(MoviePlayer))]
[RequireComponent(typeof(AudioSource))]
public class MovieTrigger : MonoBehaviour
{
	public Material material;

	private MoviePlayer moviePlayer;

	private AudioSource audioSource;

	private bool activated;

	[Range(0f, 1f)]
	public float movieFadeIn = 0.1f;

	[Range(0f, 1f)]
	public float movieFadeOut = 0.9f;

	[Range(0f, 1f)]
	public float movieTransparency = 0.6f;

	private void Awake()
	{
		moviePlayer = GetComponent<MoviePlayer>();
		audioSource = GetComponent<AudioSource>();
		if (material == null)
		{
			// The fallback material starts fully transparent, so nothing shows before playback.
			material = new Material(Shader.Find("Particles/Additive"));
			material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
		}
		else
		{
			// Working on a copy keeps the per-frame tint changes off the shared material asset.
			material = new Material(material);
		}
		moviePlayer.material = material;
		GetComponent<Collider>().isTrigger = true;
	}

	private void Update()
	{
		if (!activated)
		{
			return;
		}
		// This is the fraction played. With movieFadeIn 0.1 and progress 0.05, alpha is
		// 0.6*0.05/0.1 = 0.3 and volume is 0.5. Between the two fade points neither value is
		// touched, so the last ones set stay.
		float progress = moviePlayer.videoTime / moviePlayer.lengthSeconds;
		if (progress < movieFadeIn)
		{
			material.SetColor("_TintColor", new Color(1f, 1f, 1f, movieTransparency * progress / movieFadeIn));
			audioSource.volume = progress / movieFadeIn;
		}
		else if (progress > movieFadeOut)
		{
			material.SetColor("_TintColor", new Color(1f, 1f, 1f, movieTransparency * (1f - progress) / (1f - movieFadeOut)));
			audioSource.volume = (1f - progress) / (1f - movieFadeOut);
		}
		if (progress > 1f)
		{
			material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
			Object.Destroy(base.gameObject);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (!activated && col.CompareTag("Player"))
		{
			moviePlayer.play = true;
			activated = true;
		}
	}
}
