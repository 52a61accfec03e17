/*
 * Keeps a movie texture and an opacity. On each set, the new value is forwarded to the base
 * class's material property of the matching name, while the getters return the stored field.
 */
using UnityEngine;

public class VideoPlayer : CustomMaterialOnScreen
{
	private void Start()
	{
		this.movieTexID = Shader.PropertyToID("_MovieTex");
		this.opacityID = Shader.PropertyToID("_Opacity");
	}

	private void Update()
	{
	}

	public MovieTexture Movie
	{
		get
		{
			return this.movie;
		}
		set
		{
			this.movie = value;
			base.GetMaterialProperty("_MovieTex").SetValue(this.movie);
		}
	}

	public float Opacity
	{
		get
		{
			return this.opacity;
		}
		set
		{
			this.opacity = value;
			base.GetMaterialProperty("_Opacity").SetValue(this.opacity);
		}
	}

	private float opacity;

	private MovieTexture movie;

	private int movieTexID;

	private int opacityID;
}
