/*
 * Plays a timed scale and HDR-phase animation on a game object, optionally after scaled and
 * unscaled delays, then deactivates or destroys the object and runs a callback. Callers usually
 * attach it through AddAnimHDRPhaseComponent, which collects the object's renderer and sets the
 * delays after Awake has applied the shared defaults. Update advances the clocks every frame but
 * writes shader values and scale only on every third frame, and it ends through Stop once curve
 * time reaches Duration. When UseDefaults is set, the curves and timing come from the
 * StaticParticles singleton's AnimHDRPhaseDefault instead of the fields here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Utilities.CameraEffects;

public class AnimHDRPhase : MonoBehaviour {

    #region Delegates
    /// <summary>
    /// Callback handed the finishing component after Stop has deactivated or destroyed its object.
    /// </summary>
    public delegate void OnAnimStop(AnimHDRPhase anim);
    #endregion

    /// <summary>
    /// Shared by every instance and filled from AudioManager by the first Awake that finds it null.
    /// </summary>
    public static UnityEngine.GameObject disappearSound;

    public float Duration = 1f;

    /// <summary>
    /// Holds Renderer or RendererWrapper entries; the update and visibility checks skip any other
    /// component type.
    /// </summary>
    public List<UnityEngine.Component> Renderers = new List<UnityEngine.Component>();

    public float ScaledTimeDelay     = 0;
    public float UnscaledTimeDelay   = 0;

    public bool UseDefaults         = true;
    public AnimationCurveWrapper HDRPhaseCurve = new AnimationCurveWrapper("HDRPhase", Color.magenta);
    public AnimationCurveWrapper ScaleCurve    = new AnimationCurveWrapper("Scale", Color.magenta);

    /// <summary>
    /// _time counts seconds after the scaled delay is over, and _scaledTime counts toward
    /// ScaledTimeDelay; OnEnable resets both.
    /// </summary>
    private float _time         = 0f;
    private float _scaledTime   = 0f;

    /// <summary>
    /// This flag is only ever set to true, so the disappear sound plays at most once per component
    /// instance, even across re-enables.
    /// </summary>
    private bool playedSound;
    private OnAnimStop onAnimStop;

    public bool DestroyOnAnimEnd = false;

    private int hdrProperty;

    private float value;

    public bool UseVertexScale = false;
    public Transform VertexScaleTransform = null;
    private int world2LocalScaledObjectProperty;
    private int useVertexScaleProperty;

    private int frameCounter;

    private void Awake()
    {
        // A random start spreads instances over the three-frame cycle in Update. For example, a
        // start of 5 becomes 6 % 3 = 0 on the first Update, so that instance writes on frames one,
        // four, seven and so on.
        frameCounter = UnityEngine.Random.Range(0, 14);

        // Only Duration and ScaledTimeDelay are copied here; GetHDRPhaseCurve and GetScaleCurve
        // read the curves from the defaults on each use.
        if (UseDefaults) {
            Duration = MonoBehaviourSingleton<StaticParticles>.Instance.AnimHDRPhaseDefault.Duration;
            ScaledTimeDelay = MonoBehaviourSingleton<StaticParticles>.Instance.AnimHDRPhaseDefault.ScaledTimeDelay;
        }

        if (disappearSound == null)
        {
            disappearSound = AudioManager.AudioClipsGameObjects["Sounds/particle_disappear"];
        }

        // The vertex-scale shader IDs are looked up only here, so UseVertexScale must already be
        // set when Awake runs for the later matrix writes to reach these properties.
        if (UseVertexScale == true) {
            world2LocalScaledObjectProperty = Shader.PropertyToID("_World2LocalScaledObject");
            useVertexScaleProperty = Shader.PropertyToID("_UseVertexScale");
        }
    }

    #region Public Static Methods
    
    /// <summary>
    /// Picks one unscaled delay uniformly between min and max and forwards it to the overload
    /// below.
    /// </summary>
    public static AnimHDRPhase AddAnimHDRPhaseComponent(GameObject gameObject, float unscaledTimeDelayMin, float unscaledTimeDelayMax, float scaledTimeDelay, AnimHDRPhase.OnAnimStop onAnimStop = null)
    {
        return AnimHDRPhase.AddAnimHDRPhaseComponent(gameObject, UnityEngine.Random.RandomRange(unscaledTimeDelayMin, unscaledTimeDelayMax), scaledTimeDelay, onAnimStop);
    }

    public static AnimHDRPhase AddAnimHDRPhaseComponent(GameObject gameObject, float unscaledTimeDelay = 0f, float scaledTimeDelay = 0f, AnimHDRPhase.OnAnimStop onAnimStop = null)
    {
        // Reuses an existing component and re-enables it, which makes OnEnable restart the clocks.
        AnimHDRPhase anim = gameObject.GetComponent<AnimHDRPhase>();
        if (anim == null)
        {
            anim = gameObject.AddComponent<AnimHDRPhase>();
        }
        else
        {
            anim.enabled = true;
        }

        // A RendererWrapper is preferred over a plain Renderer. Each call appends, so reusing a
        // component adds this object's renderer again.
        RendererWrapper rendererWrapper = gameObject.GetComponent<RendererWrapper>();
        if (rendererWrapper != null)
        {
            anim.Renderers.Add(rendererWrapper);
        }
        else
        {
            anim.Renderers.Add(gameObject.GetComponent<Renderer>());
        }
        

        // These are set after AddComponent, whose Awake may already have copied ScaledTimeDelay
        // from the defaults, so the caller's values win.
        anim.UnscaledTimeDelay = unscaledTimeDelay;
        anim.ScaledTimeDelay = scaledTimeDelay;
        
        anim.onAnimStop = onAnimStop;

        return anim;
    }

    #endregion

    #region MonoBehaviour

    private void OnEnable()
    {
        _time           = 0f;
        _scaledTime     = 0f;

		hdrProperty = Shader.PropertyToID("_HDRPhase");
    }

    private void Update()
    {
        // The counter cycles 0, 1, 2. Work guarded by frameCounter == 0 runs every third frame,
        // while the clocks, the sound check and the end check run every frame.
        frameCounter ++;
        frameCounter %= 3;


        // The rest of Update is skipped until the scaled delay has elapsed, so the unscaled clock
        // does not start before then.
        if (_scaledTime < ScaledTimeDelay)
        {
            _scaledTime += Time.deltaTime;
            return;
        }

        float curvesTime = 0f;
        
        _time += Time.deltaTime;

        // The curves stay at time 0 until the unscaled delay passes; for example, a delay of 0.5
        // and a _time of 0.7 give a curvesTime of 0.2.
        if (_time > UnscaledTimeDelay)
        {
            curvesTime = _time - UnscaledTimeDelay;
        }

        float scale = GetScaleCurve().Evaluate(curvesTime);

        Matrix4x4 scaleMatrix = Matrix4x4.identity;
        if (UseVertexScale == true && frameCounter == 0)
        {
            Matrix4x4 m =  Matrix4x4.Scale(new Vector3(scale, scale, scale));
            // Conjugates the uniform scale by VertexScaleTransform's world-to-local matrix, so the
            // scale is applied about that transform's origin along its own axes.
            scaleMatrix = VertexScaleTransform.worldToLocalMatrix.inverse * m * VertexScaleTransform.worldToLocalMatrix;
        }

        if (AreRenderersVisible() && frameCounter == 0)
        {
            value = GetHDRPhaseCurve().Evaluate(curvesTime);

            for (int i = 0; i < Renderers.Count; ++i)
            {

                Component rendererAux = Renderers[i];

                Renderer renderer = rendererAux as Renderer;
                if (renderer != null)
                {
                    // A curve value of exactly 0 leaves the material's current HDR phase
                    // untouched.
                    if (!value.Equals(0f))
                    {
                        // Renderer.material gives this renderer its own material instance, so
                        // other objects sharing the asset are not changed.
                        renderer.material.SetFloat(hdrProperty, value);
                    }
					
                    if (UseVertexScale == true)
                    {
                        renderer.material.SetMatrix(world2LocalScaledObjectProperty, scaleMatrix);
                        renderer.material.SetFloat(useVertexScaleProperty, 1);
                    }
                }

                RendererWrapper rendererWrapper = rendererAux as RendererWrapper;
                if (rendererWrapper != null)
                {
                    if (!value.Equals(0f))
                    {
                        rendererWrapper.material.SetFloat(hdrProperty, value);
                    }
					
                    if (UseVertexScale == true)
                    {
                        rendererWrapper.material.SetMatrix(world2LocalScaledObjectProperty, scaleMatrix);
                        rendererWrapper.material.SetFloat(useVertexScaleProperty, 1);
                    }
                }
            }
        }
		
        // Without vertex scaling, the scale goes straight to the transform on the same
        // every-third-frame cadence.
        if (UseVertexScale == false && frameCounter == 0)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }
		
        // The sound fires on the first Update in which the scale curve is below 0.5.
        if (scale < 0.5f && !playedSound)
        {
            AudioSource audioSource = MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(disappearSound, gameObject.transform.position, 0);
            playedSound = true;
        }


        // Duration is measured in curve time, so the total life is roughly ScaledTimeDelay plus
        // UnscaledTimeDelay plus Duration.
        if (curvesTime >= Duration)
        {
            Stop();
        }
    }
    #endregion


    /// <summary>
    /// Returns true as soon as any listed entry is visible. An empty list or all-hidden renderers
    /// yield false, which skips the shader writes.
    /// </summary>
    bool AreRenderersVisible()
    {
        for (int i = 0 ; i < Renderers.Count; i++)
        {
            RendererWrapper rendererWrapper = Renderers[i] as RendererWrapper;
            if (rendererWrapper != null)
            {
                if (rendererWrapper.isVisible == true)
                    return true;
            }
            Renderer renderer = Renderers[i] as Renderer;
            if (renderer != null)
            {
                if (renderer.isVisible == true)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the child loop and the callback below still
    /// see the object.
    /// </summary>
    void Stop()
    {
        if (DestroyOnAnimEnd)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
        
        // Only direct children are visited. Each particle system is stopped, rewound and cleared,
        // and its renderer is hidden, so nothing lingers if the object is shown again.
        foreach (Transform child in transform)
        {
            if (child.gameObject.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem part = child.gameObject.GetComponent<ParticleSystem>();
                part.Stop();
                part.time = 0f;
                part.Clear(true);

                part.gameObject.GetComponent<Renderer>().enabled = false;
            }
        }

        if (onAnimStop != null)
        {
            onAnimStop(this);
        }
    }

    #region Private Methods

    /// <summary>
    /// Both getters return the shared default curve when UseDefaults is on, and this component's
    /// own curve otherwise.
    /// </summary>
    private AnimationCurveWrapper GetHDRPhaseCurve()
    {
        return UseDefaults ? MonoBehaviourSingleton<StaticParticles>.Instance.AnimHDRPhaseDefault.HDRPhaseCurve : HDRPhaseCurve;
    }

    private AnimationCurveWrapper GetScaleCurve()
    {
        return UseDefaults ? MonoBehaviourSingleton<StaticParticles>.Instance.AnimHDRPhaseDefault.ScaleCurve : ScaleCurve;
    }

    #endregion

}
