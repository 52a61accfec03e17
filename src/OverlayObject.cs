/*
 * Holds the settings of one overlay as public serializable fields with defaults, so it can be
 * filled in the inspector or built in code. Each setter only overwrites its one field and returns
 * the same instance. Nothing is checked or derived, so a later call simply replaces an earlier
 * one.
 */
using System;
using UnityEngine;

/// <summary>
/// One overlay for the overlay queue: what it shows (text, image or movie), for how long, how it
/// fades and sounds. Each setter returns the object, so calls can be chained.
/// </summary>
[Serializable]
public class OverlayObject
{
    /// <summary>
    /// Starts true, so a new object counts as active until turned off. No setter covers it.
    /// </summary>
    public bool active = true;
    public OverlayType type = OverlayType.Text;
    public float duration = 1f;
    public OverlayDelta delta = OverlayDelta.Unscaled;

    public string text;
    public TextScreenMode textScreenMode = TextScreenMode.Stretch;
    public int size = 40;
    public TextOverlayFonts font = TextOverlayFonts.RobotoBlack;

    public Texture2D texture;
    public ImageScreenMode imageScreenMode = ImageScreenMode.Stretch;
    /// <summary>
    /// Stays the default Rect, all zeros, until SetCustomRect is called.
    /// </summary>
    public Rect customRect;

    public TextAsset movie;
    public MoviePlayerBase.ScreenMode movieScreenMode = MoviePlayerBase.ScreenMode.Stretch;

    public Color color = Color.white;
    /// <summary>
    /// Both material fields are kept side by side. Each SetMaterial overload writes one of them and
    /// leaves the other as it was.
    /// </summary>
    public OverlayMaterial materialDropdown = OverlayMaterial.Default;
    public Material material;

    /// <summary>
    /// Fade-in ends and fade-out starts at these fractions of the overlay's time.
    /// </summary>
    public Vector2 fade = new Vector2(0f, 1f);

    public AudioClip audio;
    public float volume = 1f;
    public bool mute;

    public OverlayCallbackDrawer overlayCallback = OverlayCallbackDrawer.None;

    public OverlayObject SetType(OverlayType type)
    {
        this.type = type;
        return this;
    }

    public OverlayObject SetText(string text)
    {
        this.text = text;
        return this;
    }

    public OverlayObject SetTextScreenMode(TextScreenMode textScreenMode)
    {
        this.textScreenMode = textScreenMode;
        return this;
    }

    /// <summary>
    /// Writes the size field and stores the value as given, with no range check.
    /// </summary>
    public OverlayObject SetTextSize(int size)
    {
        this.size = size;
        return this;
    }

    public OverlayObject SetFont(TextOverlayFonts font)
    {
        this.font = font;
        return this;
    }

    public OverlayObject SetTexture(Texture2D texture)
    {
        this.texture = texture;
        return this;
    }

    public OverlayObject SetImageScreenMode(ImageScreenMode imageScreenMode)
    {
        this.imageScreenMode = imageScreenMode;
        return this;
    }

    public OverlayObject SetCustomRect(Rect customRect)
    {
        this.customRect = customRect;
        return this;
    }

    public OverlayObject SetMovie(TextAsset movie)
    {
        this.movie = movie;
        return this;
    }

    public OverlayObject SetMovieScreenMode(MoviePlayerBase.ScreenMode movieScreenMode)
    {
        this.movieScreenMode = movieScreenMode;
        return this;
    }

    /// <summary>
    /// Zero or negative durations are stored unchanged.
    /// </summary>
    public OverlayObject SetDuration(float duration)
    {
        this.duration = duration;
        return this;
    }

    public OverlayObject SetColor(Color color)
    {
        this.color = color;
        return this;
    }

    /// <summary>
    /// Picked when the argument is an OverlayMaterial value. Passing a Material calls the overload
    /// below instead.
    /// </summary>
    public OverlayObject SetMaterial(OverlayMaterial materialDropdown)
    {
        this.materialDropdown = materialDropdown;
        return this;
    }

    public OverlayObject SetMaterial(Material material)
    {
        this.material = material;
        return this;
    }

    /// <summary>
    /// Vector2 is a struct, so the object keeps its own copy. Changing the caller's vector later
    /// leaves this one as it is.
    /// </summary>
    public OverlayObject SetFade(Vector2 fade)
    {
        this.fade = fade;
        return this;
    }

    public OverlayObject SetAudio(AudioClip audio)
    {
        this.audio = audio;
        return this;
    }

    public OverlayObject SetVolume(float volume)
    {
        this.volume = volume;
        return this;
    }

    /// <summary>
    /// Muting leaves the volume field untouched, so the earlier volume is still there after
    /// unmuting.
    /// </summary>
    public OverlayObject SetMute(bool mute)
    {
        this.mute = mute;
        return this;
    }

    /// <summary>
    /// Stores only the choice of callback. Nothing here runs it.
    /// </summary>
    public OverlayObject SetCallback(OverlayCallbackDrawer overlayCallback)
    {
        this.overlayCallback = overlayCallback;
        return this;
    }
}
