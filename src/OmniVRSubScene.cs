/*
 * Singleton that pauses and resumes the sub scene through a two-step handshake with TimeControl.
 * StartScene or PauseScene sets a request and a target forced time scale. FixedUpdate asks for the
 * scale to be written, LateUpdate writes it and runs TimeControl's LateUpdate, and the next
 * FixedUpdate flips IsPaused and broadcasts OnSceneResumed or OnScenePaused to this object and its
 * children.
 */
using UnityEngine;

public class OmniVRSubScene : MonoBehaviourSingleton<OmniVRSubScene> {
    /// <summary>
    /// Reads false when no instance exists.
    /// </summary>
    public static bool Pause
    {
        get { return MonoBehaviourSingleton<OmniVRSubScene>.Instance != null && MonoBehaviourSingleton<OmniVRSubScene>.Instance.IsPaused; }
    }

    public bool IsPaused { get; private set; }

    public override void Init()
    {
        // Starts paused, so Start tells children the scene is paused.
        IsPaused = true;
    }

    public void Start()
    {
        if (IsPaused)
        {
            BroadcastMessage("OnScenePaused", SendMessageOptions.DontRequireReceiver);
        }
    }

    private bool startScene;
    private bool pauseScene;

    private bool updateForcedTimescale;
    private bool isForcedTimescaleUpdated;
    private float targetForcedTimescale = -1f;

    /// <summary>
    /// Marks the time scale as already updated, so the next FixedUpdate resumes at once without
    /// writing a new scale.
    /// </summary>
    public void StartSceneSilent() {
        startScene = true;
        isForcedTimescaleUpdated = true;   
    }

    public void StartScene()
    {
        startScene = true;
        MonoBehaviourSingleton<PlayerVR>.Instance.AttachToCameraRig();
        targetForcedTimescale = -1f;
    }


    public void PauseScene()
    {
        pauseScene = true;
        targetForcedTimescale = 1f;
    }

    public void FixedUpdate ()
    {
		// Trace for StartScene: the first FixedUpdate sets updateForcedTimescale, LateUpdate
		// writes -1 and sets isForcedTimescaleUpdated, and the next FixedUpdate unpauses and
		// clears both flags. Extra FixedUpdate calls before LateUpdate only set the same flag
		// again.
		if (startScene && !isForcedTimescaleUpdated)
        {
            updateForcedTimescale = true;
        }
        if (startScene && isForcedTimescaleUpdated)
        {
            IsPaused = false;
            BroadcastMessage("OnSceneResumed", SendMessageOptions.DontRequireReceiver);
            startScene = false;
            isForcedTimescaleUpdated = false;
        }

        if (pauseScene && !isForcedTimescaleUpdated)
        {
            updateForcedTimescale = true;
        }
        if (pauseScene && isForcedTimescaleUpdated)
        {
            IsPaused = true;
            BroadcastMessage("OnScenePaused", SendMessageOptions.DontRequireReceiver);
            pauseScene = false;
            isForcedTimescaleUpdated = false;
        }
	}



    public void LateUpdate()
    {
        if (updateForcedTimescale)
        {
            // Runs TimeControl's LateUpdate straight away so the new scale takes effect before the
            // resume or pause broadcast.
            TimeControl.forcedTimeScale = targetForcedTimescale;
            MonoBehaviourSingleton<TimeControl>.Instance.LateUpdate();

            updateForcedTimescale = false;
            isForcedTimescaleUpdated = true;
        }
    }

    
}
