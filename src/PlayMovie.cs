/*
 * Plays a MovieTexture on a RawImage with its sound, fading picture and volume in at the start and
 * out at the end. Timing follows unscaled time, so a zero time scale does not stall the fades.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayMovie : MonoBehaviour
{
	private void Start()
	{
		this.moviePlayer = base.GetComponent<RawImage>();
		this.audioSource = base.GetComponent<AudioSource>();
		this.material = this.moviePlayer.material;
	}

	private void Update()
	{
		if (this.activated)
		{
			this.timeElapsed += Time.unscaledDeltaTime;
			float progress = this.timeElapsed / this.movie.duration;
			// progress is the fraction of the movie shown. With movieFadeIn 0.1 and transparency
			// 0.5, progress 0.05 gives alpha 0.25 and volume 0.5; with movieFadeOut 0.9, progress
			// 0.95 gives the same. Between the two fades the last values set are kept.
			if (progress < this.movieFadeIn)
			{
				this.material.SetColor("_TintColor", new Color(1f, 1f, 1f, this.movieTransparency * progress / this.movieFadeIn));
				this.audioSource.volume = progress / this.movieFadeIn;
			}
			else if (progress > this.movieFadeOut)
			{
				this.material.SetColor("_TintColor", new Color(1f, 1f, 1f, this.movieTransparency * (1f - progress) / (1f - this.movieFadeOut)));
				this.audioSource.volume = (1f - progress) / (1f - this.movieFadeOut);
			}
			// Past the end the fade-out formula goes negative, so alpha is set to 0 explicitly.
			if (progress > 1f)
			{
				this.material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
			}
		}
	}

	/// <summary>
	/// timeElapsed is not reset here, so a later call continues the fade clock from the earlier
	/// run.
	/// </summary>
	public void Play(MovieTexture movie)
	{
		this.moviePlayer.enabled = true;
		this.audioSource.enabled = true;
		this.moviePlayer.texture = movie;
		this.movie = (MovieTexture)this.moviePlayer.mainTexture;
		this.movie = movie;
		this.movie.Play();
		this.audioSource.clip = movie.audioClip;
		this.audioSource.Play();
		this.activated = true;
	}

	public Material material;

	private RawImage moviePlayer;

	private AudioSource audioSource;

	private MovieTexture movie;

	public bool activated;

	public float timeElapsed;

	[Range(0f, 1f)]
	public float movieFadeIn = 0.1f;

	[Range(0f, 1f)]
	public float movieFadeOut = 0.9f;

	[Range(0f, 1f)]
	public float movieTransparency = 0.5f;
}
