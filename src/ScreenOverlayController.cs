/*
 * Fades a full-screen ScreenOverlay effect in and out by driving a shared static intensity between
 * 0 and 1. FadeIn and FadeOut start coroutines that step intensity using unscaled time. Each
 * frame, Update copies the value onto the component, enabling it above 0 and disabling it at or
 * below 0.001. A static fadeStatus makes the two calls alternate, so FadeIn is ignored until a
 * FadeOut has run, and the reverse. SetIntensity jumps straight to a value, cancels both fades and
 * sets which call is accepted next.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ScreenOverlayController : MonoBehaviour
{

    public enum FADE_STATUS
    {
        FS_NEXT_IS_FADEIN,
        FS_NEXT_IS_FADEOUT
    }

    public float basefadeTime = 0.5f;
    public float fadeTime = 0.5f;
    /// <summary>
    /// Static, so this value and inProgress are shared by every instance and readable without a
    /// reference; the coroutines write them and UpdateComponent reads intensity.
    /// </summary>
    public static float intensity = 0f;
    public static bool inProgress = false;
    private ScreenOverlay component;
    private Coroutine fadeInRoutine;
    private Coroutine fadeOutRoutine;

    public static ScreenOverlayController instance;
    public Texture2D blackTexture;
    public Texture2D whiteTexture;
    static FADE_STATUS fadeStatus = FADE_STATUS.FS_NEXT_IS_FADEIN;
    static bool useBlackTexture = false;

    void Start()
    {
        instance = this;
        component = gameObject.GetComponent<ScreenOverlay>();
        SetTexture(useBlackTexture);
    }

    public void FadeIn(bool _useBlackTexture = false, float _fadeTime = -1.0f)
    {
        if (fadeStatus == FADE_STATUS.FS_NEXT_IS_FADEIN)
        {
            useBlackTexture = _useBlackTexture;
            fadeStatus = FADE_STATUS.FS_NEXT_IS_FADEOUT;
            // Zero or negative values, including the default -1, fall back to basefadeTime.
            if (_fadeTime > 0)
            {
                fadeTime = _fadeTime;
            }
            else
            {
                fadeTime = basefadeTime;
            }
            SetTexture(useBlackTexture);
            // Stopping the fade out keeps two coroutines from writing intensity at once.
            if (fadeOutRoutine != null) StopCoroutine(fadeOutRoutine);
            fadeInRoutine = StartCoroutine(FadeInCoroutine());
        }
    }

    public void SetIntensity(float val, FADE_STATUS status_to_override)
    {
        fadeStatus = status_to_override;
        intensity = val;
        if (fadeInRoutine != null) StopCoroutine(fadeInRoutine);
        if (fadeOutRoutine != null) StopCoroutine(fadeOutRoutine);
    }

    public void FadeOut()
    {
        if (fadeStatus == FADE_STATUS.FS_NEXT_IS_FADEOUT)
        {
            fadeTime = basefadeTime;
            SetTexture(useBlackTexture);
            fadeStatus = FADE_STATUS.FS_NEXT_IS_FADEIN;
            if (fadeInRoutine != null) StopCoroutine(fadeInRoutine);
            fadeOutRoutine = StartCoroutine(FadeOutCoroutine());
        }
    }

    private IEnumerator FadeInCoroutine()
    {
        inProgress = true;
        intensity = 0f;
        while (intensity < 1f)
        {
            // Dividing by fadeTime makes the fade last fadeTime seconds whatever the time scale:
            // with fadeTime 0.5 at 60 frames per second each frame adds about 0.033, so the fade
            // ends after about 30 frames.
            intensity += Time.unscaledDeltaTime / fadeTime;
            yield return null;
        }
        // The last step can overshoot past 1, so the value is clamped once the loop ends.
        intensity = Mathf.Clamp(intensity, 0f, 1f);
        inProgress = false;
    }

    private IEnumerator FadeOutCoroutine()
    {
        inProgress = true;
        intensity = 1f;
        while (intensity > 0f)
        {
            intensity -= Time.unscaledDeltaTime / fadeTime;
            yield return null;
        }
        intensity = Mathf.Clamp(intensity, 0f, 1f);
        inProgress = false;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateComponent();
    }

    private void UpdateComponent()
    {
        if (component != null)
        {
            this.component.intensity = intensity;
            // Between 0 and 0.001 neither branch fires, so the component keeps its current enabled
            // state.
            if (intensity > 0f && !component.isActiveAndEnabled)
            {
                component.enabled = true;
            }
            else if (intensity <= 0.001f && component.isActiveAndEnabled)
            {
                component.enabled = false;
            }
        }
    }

    public void SetTexture(bool black = false)
    {
        if (true == black)
        {
            component.texture = blackTexture;
        }
        else
        {
            component.texture = whiteTexture;
        }
        useBlackTexture = black;
    }
}
