/*
 * Plays text, image and movie overlays one at a time from a stack, fading each one's colour alpha
 * and its AudioSource volume in and out over its lifetime. The static Show* helpers build one
 * OverlayObject through chained setters and pass it to Load, which reaches the instance through
 * the THIS singleton; LoadInternal replaces the pending stack and calls DisplayNext, which clears
 * the old overlay, pops the next active one and hands it to DisplayText, DisplayImage or
 * DisplayMovie. Each frame, Update advances the timer, moves on when the duration or movie length
 * runs out, and UpdateFade recomputes alpha and volume. Awake must run before any static call,
 * because it sets THIS, builds the materials and installs a placeholder overlay so currentObject
 * is never null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("SUPERHOT/Omni/Overlay Queue")]
[RequireComponent(typeof(GUIText))]
[RequireComponent(typeof(MoviePlayer))]
[RequireComponent(typeof(AudioSource))]
public class OverlayQueue : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static method dereferences it, so calling one before any instance has
    /// woken throws a NullReferenceException; the instance that wakes last wins.
    /// </summary>
    public static OverlayQueue THIS;

    /// <summary>
    /// Indexed by casting a TextOverlayFonts value to int and filled by LoadFonts; AddTextObject
    /// reads TextManager.fonts instead of this array.
    /// </summary>
    public static Font[] fonts;

    /// <summary>
    /// After Awake this holds either the overlay being shown or the placeholder from
    /// CreateDummyObject, which is why Update and UpdateFade read its fields without a null check.
    /// </summary>
    private OverlayObject currentObject;
    /// <summary>
    /// Pending overlays; the top of the stack is the next one shown.
    /// </summary>
    private Stack<OverlayObject> objectStack = new Stack<OverlayObject>();

    /// <summary>
    /// Seconds since the current overlay started, advanced with scaled or unscaled delta time
    /// according to currentObject.delta.
    /// </summary>
    private float timer;
    private GUIText textDisplay;
    private MoviePlayer movieDisplay;
    private AudioSource audioSource;

    private Camera textCamera;

    /// <summary>
    /// Indexed by casting an OverlayMaterial value to int, so the order of the Add calls in
    /// CreateDefaultMaterials must match the enum's order.
    /// </summary>
    private List<Material> defaultMaterials;

    /// <summary>
    /// Copy of the current overlay's colour whose alpha UpdateFade rewrites every frame before
    /// pushing it to the text or material.
    /// </summary>
    private Color fadeColor;

    /// <summary>
    /// One GUIText child per line laid out by StretchText; ClearText destroys them and empties the
    /// list.
    /// </summary>
    private List<GUIText> childTextGameObjects;

    private void Awake()
    {
        THIS = this;

        // Fonts and materials are built first because CreateDummyObject and the movie material
        // assignment below both index defaultMaterials.
        LoadFonts();
        CreateDefaultMaterials();

        textDisplay = GetComponent<GUIText>();
        movieDisplay = GetComponent<MoviePlayer>();
        audioSource = GetComponent<AudioSource>();

        // Requires an object named TextCamera with a Camera in the scene; otherwise Find returns
        // null and GetComponent throws.
        textCamera = GameObject.Find("TextCamera").GetComponent<Camera>();
        childTextGameObjects = new List<GUIText>();

        // Gives Update a current object from the first frame, before anything has been loaded.
        CreateDummyObject();

        movieDisplay.drawToScreen = true;
        // ClearDisplay sets _MainColor on movieDisplay.material for every overlay, so the movie
        // player needs a material from the start even if no movie is ever shown.
        movieDisplay.material = defaultMaterials[(int)OverlayMaterial.Add];
    }

    private void Update()
    {
        // The timer runs first, so when an overlay expires, UpdateFade already works on its
        // successor in the same frame.
        UpdateTimer();
        UpdateFade();
    }

    #region Static Methods

    /// <summary>
    /// Replaces any queued overlays and cuts the current one short right away rather than
    /// appending.
    /// </summary>
    public static void Load(OverlayObject[] objects)
    {
        THIS.LoadInternal(objects);
    }

    public static void ShowTextTMP(string text, float duration)
    {
        // No case in DisplayObject or UpdateFade handles OverlayType.TextMeshPro, so for this type
        // the queue only runs the timer, the audio step and the callback step and draws nothing
        // itself.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.TextMeshPro).
            SetText(text).
            SetDuration(duration);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetDuration(duration);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetDuration(duration).
            SetColor(color);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration, AudioClip audio, float volume)
    {
        // Audio set explicitly with mute off, so PlayAudio plays this clip through AudioManager
        // instead of the default interface clip.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetDuration(duration).
            SetAudio(audio).
            SetVolume(volume).
            SetMute(false);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration, Color color, Vector2 fade, float volume = 1.0f, bool mute = false)
    {
        // The fade vector is in normalised lifetime: x is where the fade-in ends and y where the
        // fade-out starts; with (0.1, 0.8) and a 2 s duration, the overlay fades in over 0.2 s and
        // out over the last 0.4 s.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetDuration(duration).
            SetColor(color).
            SetFade(fade).
            SetVolume(volume).
            SetMute(mute);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration, TextScreenMode mode, int size, Color color, Vector2 fade, float volume = 1.0f, bool mute = false, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        // TextScreenMode.Stretch sends the text through StretchText, which splits it into lines on
        // ';'; other modes put the whole string in the component's GUIText at the given size.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetTextScreenMode(mode).
            SetTextSize(size).
            SetDuration(duration).
            SetColor(color).
            SetFade(fade).
            SetVolume(volume).
            SetMute(mute).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowText(string text, float duration, int size, TextScreenMode mode, Color color, Vector2 fade, AudioClip audio, float volume = 1.0f, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        // Here size comes before mode, the reverse of the overload above.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetTextScreenMode(mode).
            SetTextSize(size).
            SetDuration(duration).
            SetColor(color).
            SetFade(fade).
            SetAudio(audio).
            SetVolume(volume).
            SetMute(false).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowTextQuick(string text)
    {
        // One second with fade (0.05, 0.95): alpha rises over the first 0.05 s and falls over the
        // last 0.05 s. Mute is not set here, so unless OverlayObject defaults differ, PlayAudio
        // plays the default interface clip.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetFont(TextOverlayFonts.RobotoThin).
            SetDuration(1.0f).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });

    }

    public static void ShowTextQuickSilent(string text)
    {
        // Same timing as ShowTextQuick, but with mute set, which makes PlayAudio skip the clip.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetFont(TextOverlayFonts.RobotoThin).
            SetDuration(1.0f).
            SetFade(new Vector2(0.05f, 0.95f)).
            SetMute(true);

        Load(new OverlayObject[] { o });
    }

    public static void ShowTextBlurred(string text)
    {
        // Any non-Default material makes DisplayText render the text into a texture and tint that
        // material instead of colouring GUIText objects.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetMaterial(OverlayMaterial.Blur).
            SetDuration(1.0f).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowTextBloomed(string text)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Text).
            SetText(text).
            SetMaterial(OverlayMaterial.Bloom).
            SetDuration(1.0f).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color, OverlayMaterial material)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(material);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color, Material material)
    {
        // The second SetMaterial call selects OverlayMaterial.Custom, the branch in which the
        // Display methods keep a caller's material and fall back to the Gama entry only when none
        // is set.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(material).
            SetMaterial(OverlayMaterial.Custom);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, ImageScreenMode mode, Rect rect = new Rect())
    {
        // A default new Rect() is all zeros; the rect is stored as customRect, and only the
        // CustomRect screen mode reads it.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetImageScreenMode(mode).
            SetCustomRect(rect);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color, OverlayMaterial material, ImageScreenMode mode, Rect rect = new Rect())
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(material).
            SetImageScreenMode(mode).
            SetCustomRect(rect);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color, Vector2 fade, OverlayMaterial material = OverlayMaterial.Default, ImageScreenMode mode = ImageScreenMode.Stretch, float volume = 1.0f, bool mute = false, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(material).
            SetImageScreenMode(mode).
            SetFade(fade).
            SetVolume(volume).
            SetMute(mute).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImage(Texture2D texture, float duration, Color color, Vector2 fade, AudioClip audio, OverlayMaterial material = OverlayMaterial.Default, ImageScreenMode mode = ImageScreenMode.Stretch, float volume = 1.0f, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(material).
            SetImageScreenMode(mode).
            SetFade(fade).
            SetAudio(audio).
            SetVolume(volume).
            SetMute(false).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImageQuick(Texture2D texture, Color color, float duration = 1.0f)
    {
        // Defaults to one second with 5% fade-in and 5% fade-out, like the other Quick helpers.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowImageQuickSilent(Texture2D texture, Color color, float duration = 1.0f)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetFade(new Vector2(0.05f, 0.95f)).
            SetMute(true);

        Load(new OverlayObject[] { o });
    }

    public static void ShowImageAdditive(Texture2D texture, Color color, float duration = 1.0f)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(OverlayMaterial.Add).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowImageMultiply(Texture2D texture, Color color, float duration = 1.0f)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(OverlayMaterial.Multiply).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowImageBlurred(Texture2D texture, Color color, float duration = 1.0f)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Image).
            SetTexture(texture).
            SetDuration(duration).
            SetColor(color).
            SetMaterial(OverlayMaterial.Blur).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie)
    {
        // Movies ignore the duration: UpdateTimer ends them when videoTime reaches lengthSeconds.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color, OverlayMaterial material = OverlayMaterial.Default)
    {
        // A call that passes only movie and colour binds to the two-parameter overload above,
        // since C# prefers a candidate that needs no default arguments.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(material);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color, Material material)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(material).
            SetMaterial(OverlayMaterial.Custom);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color, Vector2 fade, AudioClip audio, OverlayMaterial material = OverlayMaterial.Default, MoviePlayerBase.ScreenMode mode = MoviePlayerBase.ScreenMode.Stretch)
    {
        // This overload defaults the screen mode to Stretch, while the other full movie overloads
        // default it to Crop.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(material).
            SetMovieScreenMode(mode).
            SetFade(fade).
            SetAudio(audio);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color, Vector2 fade, OverlayMaterial material = OverlayMaterial.Default, MoviePlayerBase.ScreenMode mode = MoviePlayerBase.ScreenMode.Crop, float volume = 1.0f, bool mute = false, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        // Mute here also controls whether the component's AudioSource is muted for the movie, as
        // PlayAudio shows.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(material).
            SetMovieScreenMode(mode).
            SetFade(fade).
            SetVolume(volume).
            SetMute(mute).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovie(TextAsset movie, Color color, Vector2 fade, AudioClip audio, OverlayMaterial material = OverlayMaterial.Default, MoviePlayerBase.ScreenMode mode = MoviePlayerBase.ScreenMode.Crop, float volume = 1.0f, OverlayCallbackDrawer callback = OverlayCallbackDrawer.None)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(material).
            SetMovieScreenMode(mode).
            SetFade(fade).
            SetAudio(audio).
            SetVolume(volume).
            SetMute(false).
            SetCallback(callback);

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovieQuick(TextAsset movie, OverlayMaterial material = OverlayMaterial.Default)
    {
        // The material is optional, so this helper can also play a movie with the Default material
        // and the standard 5% fades.
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetMaterial(material).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovieAdditive(TextAsset movie, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(OverlayMaterial.Add).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovieMultiply(TextAsset movie, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(OverlayMaterial.Multiply).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    public static void ShowMovieBlurred(TextAsset movie, Color color)
    {
        OverlayObject o = new OverlayObject().
            SetType(OverlayType.Movie).
            SetMovie(movie).
            SetColor(color).
            SetMaterial(OverlayMaterial.Blur).
            SetFade(new Vector2(0.05f, 0.95f));

        Load(new OverlayObject[] { o });
    }

    #endregion

    /// <summary>
    /// Movies end on their own playback ratio reaching 1; everything else ends once timer exceeds
    /// duration, e.g. with duration 1 and 16 ms frames the switch happens on the frame timer reads
    /// about 1.008.
    /// </summary>
    private void UpdateTimer()
    {
        if ((currentObject.type == OverlayType.Movie && movieDisplay.videoTime / movieDisplay.lengthSeconds >= 1.0f) ||
            (currentObject.type != OverlayType.Movie && timer > currentObject.duration))
        {
            DisplayNext();
        }

        // The increment follows the check, so after DisplayNext resets the timer to 0 the new
        // overlay starts this frame at one delta; Unscaled keeps counting real time even when
        // Time.timeScale is lowered or zero.
        timer += (currentObject.delta == OverlayDelta.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
    }
    
    /// <summary>
    /// Clears the pending queue first, so a new Load always discards what was waiting.
    /// </summary>
    private void LoadInternal(OverlayObject[] objects)
    {
        objectStack.Clear();

        // Pushed in reverse so objects[0] ends up on top: for [A, B, C] the pushes are C, B, A and
        // A is popped first.
        for (int i = (objects.Length - 1); i >= 0; i--)
        {
            objectStack.Push(objects[i]);
        }

        DisplayNext();
    }

    /// <summary>
    /// Shows the next usable overlay or, when none remains, the long-lived placeholder.
    /// </summary>
    private void DisplayNext()
    {
        // The outgoing overlay's text, movie, alpha and audio are cleared before anything new is
        // shown.
        ClearDisplay();

        if (objectStack.Count > 0)
        {
            currentObject = objectStack.Pop();

            if (currentObject.active == false)
            {
                // Inactive entries are skipped by recursing, one call deeper per skipped object.
                DisplayNext();
            }
            else
            {
                // The timer is reset before DisplayObject so fades and expiry measure from this
                // moment.
                timer = 0.0f;
                DisplayObject();
            }
        }
        else
        {
            CreateDummyObject();
        }
    }

    private void DisplayObject()
    {
        // Each Display method may itself call DisplayNext when its content is missing, skipping to
        // the following object.
        switch (currentObject.type)
        {
            case OverlayType.Text: DisplayText(); break;
            case OverlayType.Image: DisplayImage(); break;
            case OverlayType.Movie: DisplayMovie(); break;
        }

        // Full alpha copy of the colour; UpdateFade replaces the alpha later in this frame.
        fadeColor = currentObject.color;

        PlayAudio();
        SpawnCallback();
    }

    /// <summary>
    /// Prepares text either as GUIText objects or, for any non-Default material, as a rendered
    /// texture tinted through a material.
    /// </summary>
    private void DisplayText()
    {
        if (currentObject.text == null)
        {
            DisplayNext();
            return;
        }

        // Stretch mode lays the text out as scaled child lines; other modes use the component's
        // GUIText at the object's size.
        if (currentObject.textScreenMode == TextScreenMode.Stretch)
        {
            StretchText();
        }
        else
        {
            textDisplay.fontSize = currentObject.size;
            textDisplay.text = currentObject.text;
        }
       
        if (currentObject.materialDropdown != OverlayMaterial.Default)
        {
            // The text is rendered with the overlay colour into currentObject.texture, and the
            // GUIText children are removed, so only the textured version remains.
            currentObject.texture = GUITextToTexture.Render(currentObject.color);
            ClearText();

            if (currentObject.materialDropdown != OverlayMaterial.Custom)
            {
                currentObject.material = defaultMaterials[(int)currentObject.materialDropdown];
            }
            else
            {
                // Custom without a material falls back to the Gama entry, so UpdateFade always has
                // a material to tint.
                if (currentObject.material == null)
                {
                    currentObject.material = defaultMaterials[(int)OverlayMaterial.Gama];
                }
            }
        }
    }

    /// <summary>
    /// Only picks currentObject.material, which UpdateFade tints each frame; a missing texture
    /// skips to the next overlay.
    /// </summary>
    private void DisplayImage()
    {
        if (currentObject.texture == null)
        {
            DisplayNext();
            return;
        }
        
        // Every non-Custom choice is replaced by the shared default material, so a material set on
        // the object counts only with Custom.
        if (currentObject.materialDropdown != OverlayMaterial.Custom)
        {
            currentObject.material = defaultMaterials[(int)currentObject.materialDropdown];
        }
        else
        {
            if (currentObject.material == null || currentObject.materialDropdown == OverlayMaterial.Default)
            {
                currentObject.material = defaultMaterials[(int)OverlayMaterial.Gama];
            }
        }
    }

    /// <summary>
    /// Loads the movie, rewinds it to 0 and starts playback, then applies screen mode, custom rect
    /// and material to the player.
    /// </summary>
    private void DisplayMovie()
    {
        if (currentObject.movie == null)
        {
            DisplayNext();
            return;
        }

        movieDisplay.Load(currentObject.movie);
        movieDisplay.videoTime = 0;
        movieDisplay.play = true;
        movieDisplay.screenMode = currentObject.movieScreenMode;
        movieDisplay.customScreenRect = currentObject.customRect;

        // Same material rule as for images, but applied to movieDisplay.material, which is what
        // UpdateFade tints for movies.
        if (currentObject.materialDropdown != OverlayMaterial.Custom)
        {
            movieDisplay.material = defaultMaterials[(int)currentObject.materialDropdown];
        }
        else
        {
            if (currentObject.material == null || currentObject.materialDropdown == OverlayMaterial.Default)
            {
                movieDisplay.material = defaultMaterials[(int)OverlayMaterial.Gama];
            }
            else
            {
                movieDisplay.material = currentObject.material;
            }
        }
    }

    /// <summary>
    /// Turns progress into a 0..1 value t and shapes alpha and volume with it: a linear ramp up
    /// before fade.x, full value in between, and a linear ramp down after fade.y.
    /// </summary>
    private void UpdateFade()
    {
        float normalisedTime;

        if (currentObject.type == OverlayType.Movie)
        {
            normalisedTime = movieDisplay.videoTime / movieDisplay.lengthSeconds;
        }
        else
        {
            normalisedTime = timer / currentObject.duration;
        }

        if (normalisedTime < currentObject.fade.x)
        {
            // With fade.x 0.05 and t 0.025, this gives half the colour's alpha; the volume ramp
            // below uses the same fraction.
            fadeColor.a = currentObject.color.a * (normalisedTime / currentObject.fade.x);
            // The volume goes to this object's AudioSource, not to clips started through
            // AudioManager in PlayAudio.
            audioSource.volume = currentObject.volume * (normalisedTime / currentObject.fade.x);
        }
        else if (normalisedTime > currentObject.fade.y)
        {
            // With fade.y 0.95 and t 0.975, (1 - 0.975) / (1 - 0.95) = 0.5, so alpha and volume
            // are at half.
            fadeColor.a = currentObject.color.a * (1.0f - normalisedTime) / (1.0f - currentObject.fade.y);
            audioSource.volume = currentObject.volume * (1.0f - normalisedTime) / (1.0f - currentObject.fade.y);
        }
        else
        {
            fadeColor.a = currentObject.color.a;
            audioSource.volume = currentObject.volume;
        }

        // Colours are pushed only while t is in 0..1, so after the end of its lifetime an overlay
        // keeps whatever colour it last had.
        if (normalisedTime >= 0.0f && normalisedTime <= 1.0f)
        {
            switch (currentObject.type)
            {
                case OverlayType.Text:
                    {
                        // Default-material text is coloured directly on the GUIText objects; any
                        // other material means the text was rendered to a texture, so its material
                        // is tinted instead.
                        if (currentObject.materialDropdown == OverlayMaterial.Default)
                        {
                            if (currentObject.textScreenMode == TextScreenMode.Stretch)
                            {
                                SetColorInChildTextGameObjects(fadeColor);
                            }
                            else
                            {
                                textDisplay.color = fadeColor;
                            }
                        }
                        else
                        {
                            currentObject.material.SetColor("_MainColor", fadeColor);
                        }
                    } break;
                case OverlayType.Image:
                    {
                        currentObject.material.SetColor("_MainColor", fadeColor);
                    } break;
                case OverlayType.Movie:
                    {
                        movieDisplay.material.SetColor("_MainColor", fadeColor);
                    } break;
            }
        }
    }

    /// <summary>
    /// Works out a screen rect for the current texture from the image screen mode and draws it with
    /// the current material.
    /// </summary>
    private void DrawImage()
    {
        Rect r = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

        float aspectRatioTexture = (float)currentObject.texture.width / currentObject.texture.height;
        float aspectRatioScreen = (float)Screen.width / Screen.height;

        if (currentObject.type == OverlayType.Image)
        {
            switch (currentObject.imageScreenMode)
            {
                case ImageScreenMode.Crop:
                    {
                        // Crop fits the whole texture inside the screen: on 1920x1080 (aspect
                        // 1.78) with a 2:1 texture, height becomes round(1920 / 2) = 960 and y =
                        // (1080 - 960) / 2 = 60, leaving bars top and bottom.
                        if (aspectRatioScreen < aspectRatioTexture)
                        {
                            r.height = Mathf.Round(r.width / aspectRatioTexture);
                            r.y = ((Screen.height - r.height) / 2.0f);
                        }
                        else
                        {
                            r.width = Mathf.Round(r.height * aspectRatioTexture);
                            r.x = ((Screen.width - r.width) / 2.0f);
                        }
                    } break;
                case ImageScreenMode.Fill:
                    {
                        // Fill covers the screen and lets the overflow go off-edge: same case,
                        // width = round(1080 * 2) = 2160 and x = -(2160 - 1920) / 2 = -120.
                        if (aspectRatioScreen < aspectRatioTexture)
                        {
                            r.width = Mathf.Round(Screen.height * aspectRatioTexture);
                            r.x = -((r.width - Screen.width) / 2.0f);
                        }
                        else
                        {
                            r.height = Mathf.Round(Screen.width / aspectRatioTexture);
                            r.y = -((r.height - Screen.height) / 2.0f);
                        }
                    } break;
                case ImageScreenMode.Stretch:
                    {
                        // r already spans the full screen, so both offsets come out as 0 and the
                        // texture is stretched to the screen.
                        r.x = Mathf.Round((Screen.width - r.width) / 2.0f);
                        r.y = Mathf.Round((Screen.height - r.height) / 2.0f);
                    } break;
                case ImageScreenMode.CustomRect:
                    {
                        r = currentObject.customRect;
                    } break;
            }
        }

        // Inside OnGUI only the Repaint event draws, so the texture is not drawn again for layout
        // or input events; outside OnGUI, Event.current is null and it draws directly.
        if (Event.current == null || Event.current.type.Equals(EventType.Repaint))
        {
            Graphics.DrawTexture(r, currentObject.texture, currentObject.material);
        }

    }

    /// <summary>
    /// Picks the sound for a new overlay: an explicit clip goes through AudioManager, non-movies
    /// without a clip get a default interface clip, and movies toggle the component's AudioSource
    /// mute.
    /// </summary>
    private void PlayAudio()
    {
        if (currentObject.mute == false)
        {
            if (currentObject.audio == null)
            {
                if (currentObject.type != OverlayType.Movie)
                {
                    // Looked up by key in AudioManager.AudioClips and played on the interface SFX
                    // mixer at the overlay's volume.
                    AudioClip clip = AudioManager.AudioClips["Sounds/Source/R_Migawka"];
                    AudioSource source = AudioManager.Instance.PlayClip(clip, null, currentObject.volume, AudioManager.Instance.mixerInterfaceSFX, 5, true);
                }
                else
                {
                    // A movie with no clip of its own unmutes the component's AudioSource, whose
                    // volume UpdateFade drives.
                    audioSource.mute = false;
                }
            }
            else
            {
                AudioClip clip = currentObject.audio;
                AudioSource source = AudioManager.Instance.PlayClip(clip, null, currentObject.volume, AudioManager.Instance.mixerInterfaceSFX, 5, true);
                
                if (currentObject.type == OverlayType.Movie)
                {
                    // With its own clip, a movie mutes the component's AudioSource, so the
                    // AudioManager clip is what this path leaves audible.
                    audioSource.mute = true;
                }
            }
        }
        else
        {
            if (currentObject.type == OverlayType.Movie)
            {
                audioSource.mute = true;
            }
        }
    }

    /// <summary>
    /// Each overlay with a callback adds a new OverlayCallback component to this object, sets it up
    /// with the overlay's duration and starts it; this class does not remove these components.
    /// </summary>
    private void SpawnCallback()
    {
        if (currentObject.overlayCallback != OverlayCallbackDrawer.None)
        {
            OverlayCallback callback = gameObject.AddComponent<OverlayCallback>();
            callback.Setup(currentObject.duration);
            callback.OnStart();
        }
    }

    /// <summary>
    /// Placeholder shown when the queue is empty: a 9999 s duration keeps UpdateTimer from
    /// advancing for about 2.8 hours, and the 1x1 texture and Default material give the fade code
    /// objects to work on.
    /// </summary>
    private void CreateDummyObject()
    {
        currentObject = new OverlayObject();
        currentObject.duration = 9999.0f;
        currentObject.texture = new Texture2D(1, 1);
        currentObject.material = defaultMaterials[(int)OverlayMaterial.Default];
    }

    /// <summary>
    /// Called before every new overlay.
    /// </summary>
    private void ClearDisplay()
    {
        ClearText();

        // Drops the outgoing overlay's texture reference, including a texture rendered from text.
        currentObject.texture = null;
        movieDisplay.play = false;

        fadeColor.a = 0.0f;
        // Zeroing the movie material's alpha hides the last movie frame even though the player
        // keeps its material.
        movieDisplay.material.SetColor("_MainColor", fadeColor);

        // Stops the component's AudioSource only; clips started through AudioManager are not
        // stopped here.
        GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Destroys the per-line text objects and resets this object to the screen centre.
    /// </summary>
    private void ClearText()
    {
        for (int i = 0; i < childTextGameObjects.Count; i++)
        {
            GUIText child = childTextGameObjects[i];
            Destroy(child.gameObject);
        }

        childTextGameObjects.Clear();
        // StretchText shifts this transform vertically; resetting it to viewport centre (0.5, 0.5)
        // keeps those offsets from adding up across overlays.
        transform.localPosition = new Vector3(0.5f, 0.5f, 0);
    }

    private void LoadFonts()
    {
        // Sized by the number of enum names, so every TextOverlayFonts value has a slot; a
        // resource missing at its path leaves null because of the 'as' cast.
        fonts = new Font[System.Enum.GetNames(typeof(TextOverlayFonts)).Length];

        fonts[(int)TextOverlayFonts.RobotoBlack] = Resources.Load("Fonts/Roboto-Black") as Font;
        fonts[(int)TextOverlayFonts.RobotoBold] = Resources.Load("Fonts/Roboto-Bold") as Font;
        fonts[(int)TextOverlayFonts.RobotoLight] = Resources.Load("Fonts/Roboto-Light") as Font;
        fonts[(int)TextOverlayFonts.RobotoMedium] = Resources.Load("Fonts/Roboto-Medium") as Font;
        fonts[(int)TextOverlayFonts.RobotoRegular] = Resources.Load("Fonts/Roboto-Regular") as Font;
        fonts[(int)TextOverlayFonts.RobotoThin] = Resources.Load("Fonts/Roboto-Thin") as Font;
    }

    /// <summary>
    /// Builds one material per OverlayMaterial slot, in enum order.
    /// </summary>
    private void CreateDefaultMaterials()
    {
        defaultMaterials = new List<Material>();
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Transparent")));
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Transparent")));
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Additive")));
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Multiply")));
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Blur")));
        defaultMaterials.Add(new Material(Shader.Find("SUPERHOT/Overlay/Bloom")));

        // Every material starts fully transparent so nothing shows until UpdateFade raises the
        // alpha.
        for (int i = 0; i < defaultMaterials.Count; i++)
        {
            Material mat = defaultMaterials[i];
            mat.SetColor("_MainColor", new Color(1, 1, 1, 0));
        }
    }
    
    #region Text Extend

    /// <summary>
    /// Splits the text on ';' into lines, creates one centred GUIText child per line sized to the
    /// screen, stacks the children downward, scales them all to fit and then shifts the parent to
    /// centre the block vertically.
    /// </summary>
    public void StretchText()
    {
        float scale;
        float deltaY;

        string[] lines = currentObject.text.Split(new char[] { ';' });

        scale = 0.9f;
        deltaY = (lines.Length == 1) ? (scale * 1.5f) : (scale * 1.4f);

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];

            int forceFont = -1;
            // currentObject.text is overwritten with each stripped line and is left holding the
            // last one, because AddTextObject reads the text from the object.
            currentObject.text = line;
            float fontScale = 1.0f;
            if (line.Length > 0)
            {
                // A leading '\' forces the thin font, '/' the bold font and '#' doubles the space
                // available for that line; the marker character is removed.
                if (line[0] == '\\')
                {
                    currentObject.text = line.Substring(1);
                    forceFont = (int)TextOverlayFonts.RobotoThin;
                }
                else if (line[0] == '/')
                {
                    currentObject.text = line.Substring(1);
                    forceFont = (int)TextOverlayFonts.RobotoBold;
                }
                else if (line[0] == '#')
                {
                    currentObject.text = line.Substring(1);
                    fontScale = 2.0f;
                }
            }
            // On 1920x1080 a single plain line gets an available box of 1728 x 1458 px; with '#'
            // the box is twice as large in both directions.
            childTextGameObjects.Add(AddTextObject(currentObject, (int)(Screen.width * scale * fontScale), (int)(Screen.height * deltaY * fontScale), forceFont));
        }

        float positionDeltaY = 0.35f;
        float posY = 0.0f;
        float maxHeightOfGUITexts = 0.0f;
        float maxWidthOfGUITexts = 0.0f;

        for (int i = 0; i < childTextGameObjects.Count; i++)
        {
            Rect rect = childTextGameObjects[i].GetScreenRect();
            // maxHeightOfGUITexts is a sum of all line heights, not a maximum, while the width
            // tracks the widest line.
            maxHeightOfGUITexts += rect.height;

            if (rect.width > maxWidthOfGUITexts)
            {
                maxWidthOfGUITexts = rect.width;
            }

            if (i != 0)
            {
                // Each line moves down by 0.35 of the previous and current line heights in
                // viewport units: with heights 200 and 100 px on a 1000 px screen, posY drops by
                // 0.07 + 0.035 = 0.105.
                posY += -(childTextGameObjects[i - 1].GetScreenRect().height / Screen.height * positionDeltaY);
                posY -= rect.height / Screen.height * positionDeltaY;
            }

            childTextGameObjects[i].transform.localPosition = new Vector3(childTextGameObjects[i].transform.localPosition.x, posY, childTextGameObjects[i].transform.localPosition.z);
        }

        float scaleX = Screen.width * scale / maxWidthOfGUITexts;
        float scaleY = Screen.height * deltaY / maxHeightOfGUITexts;

        // The smaller factor wins so the block fits both the width and the height limits.
        float textGUIScale = Mathf.Min(scaleY, scaleX);

        // A NaN or infinite factor, such as one from zero measured sizes, skips scaling rather
        // than corrupting the font sizes.
        if (!float.IsNaN(textGUIScale) && !float.IsInfinity(textGUIScale))
        {
            ScaleTextGameObjects(childTextGameObjects, textGUIScale);
            maxHeightOfGUITexts = maxHeightOfGUITexts * textGUIScale;
        }

        float offsetY = 0.0f;
        // Split on a non-null string always returns at least one element, so index 0 exists here;
        // the offset moves the block up by half its total height, less the first line's share.
        offsetY = -(childTextGameObjects[0].GetComponent<GUIText>().GetScreenRect().height / Screen.height * positionDeltaY);
        offsetY += maxHeightOfGUITexts / Screen.height * positionDeltaY;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + offsetY + 0.02f, transform.localPosition.z);
    }

    /// <summary>
    /// Scales each line's vertical offset and font size by the same factor, with the font size
    /// truncated to an int.
    /// </summary>
    protected void ScaleTextGameObjects(List<GUIText> g, float scale)
    {
        for (int i = 0; i < g.Count; i++)
        {
            g[i].transform.localPosition = new Vector3(g[i].transform.localPosition.x, g[i].transform.localPosition.y * scale, g[i].transform.localPosition.z);
            g[i].fontSize = (int)(g[i].GetComponent<GUIText>().fontSize * scale);
        }
    }

    /// <summary>
    /// Creates a child GUIText on the "Text" layer, centred and anchored in the middle, upper-cases
    /// the text, then sizes it so its measured rect matches the available box along its tighter
    /// axis.
    /// </summary>
    protected GUIText AddTextObject(OverlayObject obj, int availableWidth, int availableHeight, int forceFont = -1)
    {
        GameObject GUITextGameObject = new GameObject();
        GUITextGameObject.transform.parent = transform;
        GUITextGameObject.name = "Text";
        GUITextGameObject.AddComponent<GUIText>();
        GUITextGameObject.GetComponent<GUIText>().alignment = TextAlignment.Center;
        GUITextGameObject.GetComponent<GUIText>().anchor = TextAnchor.MiddleCenter;
        GUITextGameObject.layer = LayerMask.NameToLayer("Text");
        GUITextGameObject.AddComponent<MeshRenderer>().material = TextManager.fonts[(int)obj.font].material;
        GUITextGameObject.transform.localPosition = new Vector3(0, 0, 0);

        GUIText g = GUITextGameObject.GetComponent<GUIText>();
        g.color = obj.color;
        g.text = obj.text;

        // A forced font from a line prefix overrides the object's font; fonts come from
        // TextManager.fonts, not from this class's array.
        Font font = TextManager.fonts[(int)obj.font];
        if (forceFont != -1)
        {
            font = TextManager.fonts[forceFont];
        }

        g.text = obj.text.ToUpper();
        g.font = font;

        g.GetComponent<Renderer>().material = font.material;

        // The first estimate uses obj.font even when a font was forced; the measurement below
        // corrects the size.
        g.fontSize = GetFittingFontSize(g.text, obj.font, availableWidth, availableHeight);

        // Empty text is skipped because its measured rect cannot give a usable ratio.
        if (!string.IsNullOrEmpty(g.text))
        {
            // Whichever axis overflows more sets the scale: a 2000 x 300 px measurement in a 1728
            // x 1458 box has width ratio 1.16 against 0.21, so the size is multiplied by 1728 /
            // 2000.
            if ((g.GetScreenRect().width / availableWidth) > (g.GetScreenRect().height / availableHeight))
            {
                g.fontSize = (int)(g.fontSize * availableWidth / g.GetScreenRect().width);
            }
            else
            {
                g.fontSize = (int)(g.fontSize * availableHeight / g.GetScreenRect().height);
            }
        }

        return g;
    }

    /// <summary>
    /// Estimates a font size from the width alone, 1.3 times the width per character: 1728 px for
    /// 10 characters gives (int)224.64 = 224.
    /// </summary>
    protected int GetFittingFontSize(string text, TextOverlayFonts font, int availableWidth, int availableHeight)
    {
        if (font == TextOverlayFonts.RobotoBold)
        {
            return (int)((float)availableWidth * 1.3f / (float)text.Length);
        }
        else
        {
            return (int)((float)availableWidth * 1.3f / (float)text.Length);
        }
    }

    /// <summary>
    /// UpdateFade calls this every frame for Stretch text with the Default material, so all lines
    /// share the faded colour.
    /// </summary>
    private void SetColorInChildTextGameObjects(Color color)
    {
        for (int i = 0; i < childTextGameObjects.Count; i++)
        {
            GUIText child = childTextGameObjects[i];
            child.color = color;
        }
    }

    #endregion
}
