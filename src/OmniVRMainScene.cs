/*
 * Singleton that loads the level named in LevelToLoad additively and polls the load in Update
 * until it is done. OnLevelLoaded then marks it loaded, refreshes the avatar's hands and
 * visibility, and raises OnLevelLoadingEnd. It also tracks which of three player states is active
 * and switches between them by starting or stopping the Cfiszenplac and OmniVRSubScene singletons
 * and setting TimeControl.forcedTimeScale. Headset focus handlers save and nearly freeze the
 * forced time scale, then restore it. The order is Start calling LoadLevel, Update finishing
 * activation, then OnLevelLoaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OmniVRMainScene : MonoBehaviourSingleton<OmniVRMainScene> {
    private const string HackerRoomSceneName = "HackerRoomVR";

    public Camera UICamera;

    private  AsyncOperation LoadSceneAsyncOperation;
    public OnLevelLoadingEndDelegate OnLevelLoadingEnd;

    [SerializeField]
    private PlayerStateEnum playerState;

    public string MainSceneName = string.Empty;
    public string LevelToLoad = string.Empty;

    public GameObject MonitorCollectorPrefab;

    public bool IsHeadSetOnPlayersHead = true;
    private bool isHeadsetOff;
    /// <summary>
    /// Holds the forced time scale saved when the headset came off, so it can be put back when the
    /// headset is worn again; it stays -1 until the first removal.
    /// </summary>
    private float oldForcedTimescale = -1F;

    #region delegates
    public delegate void OnLevelLoadingEndDelegate();
    #endregion

    #region enums
    public enum PlayerStateEnum
    {
        HackerRoom,
        Cfiszenplac,
        Superhot
    }
    #endregion

    public override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(base.gameObject);

        // The focus handlers are unhooked only for the Oculus Rift setup.
        if (VrGame.VrSetup == VrDevice.OculusRift) {
            OVRManager.VrFocusAcquired -= HeadsetPutOnHead;
            OVRManager.VrFocusLost -= HeadsetTakenOffHead;
        }
    }

    public float LevelLoadingProgress { get; private set; }

    public bool IsLevelLoaded { get; private set; }

    public bool IsLoadingLevel { get; private set; }

    /// <summary>
    /// True whenever an OmniVRSubScene instance exists, whether or not this class loaded it.
    /// </summary>
    public bool IsSubSceneLoaded { get { return MonoBehaviourSingleton<OmniVRSubScene>.Instance != null; } }

    public int LoadedLevelsCounter { get; private set; }

    public PlayerStateEnum PlayerState { 
        get { return playerState; }
        set { playerState = value; }
    }


    public override void Init()
    {
        IsLevelLoaded = false;
        IsLoadingLevel = false;
        LevelLoadingProgress = 0F;
        LoadedLevelsCounter = 0;
        PlayerState = PlayerStateEnum.HackerRoom;
    }

    public void Start()
    {
        // With no sub scene present, the time scale is forced to 1. If a sub scene already exists,
        // the player is attached to the camera rig instead, and LoadLevel below will not load
        // because IsSubSceneLoaded is true.
        if (!IsSubSceneLoaded)
        {
            TimeControl.forcedTimeScale = 1f;
        } else
        if (MonoBehaviourSingleton<PlayerVR>.Instance != null)
        {
            MonoBehaviourSingleton<PlayerVR>.Instance.AttachToCameraRig();
        }

        LoadLevel();
        UnityEngine.VR.VRSettings.renderScale = 1f;
    }

    public void HeadsetTakenOffHead() {
        // The guard stops a repeated focus-lost event from overwriting the saved scale with
        // 0.0001. For example, a scale of 1 is saved and replaced by 0.0001, and a second call
        // changes nothing.
        if (IsHeadSetOnPlayersHead)
        {
            oldForcedTimescale = TimeControl.forcedTimeScale;
            TimeControl.forcedTimeScale = 0.0001f;
            IsHeadSetOnPlayersHead = false;
            Debug.Log("HEADSET OFF, old time scale: " + oldForcedTimescale);
        }
    }

    public void HeadsetPutOnHead() {
        if (!IsHeadSetOnPlayersHead)
        {
            // Restores whatever was saved, even if the scale changed while the headset was off.
            TimeControl.forcedTimeScale = oldForcedTimescale;
            IsHeadSetOnPlayersHead = true;
            Debug.Log("HEADSET ON, old time scale: " + oldForcedTimescale);
        }   
    }

    public void Update()
    {
        if (LoadSceneAsyncOperation != null)
        {
            LevelLoadingProgress = LoadSceneAsyncOperation.progress;
            // Unity holds an async load near 0.9 progress while activation is disallowed, so
            // activation is only enabled once that point is reached.
            if (LevelLoadingProgress >= 0.9F)
            {
                LoadSceneAsyncOperation.allowSceneActivation = true;
            }

            // Clearing the operation after OnLevelLoaded makes the completion step run only once
            // for each load.
            if (LoadSceneAsyncOperation.isDone)
            {
                OnLevelLoaded();
                LoadSceneAsyncOperation = null;
            }
        }
    }

    public void LoadLevel()
    {
        // Loads only when nothing is loaded or loading, no sub scene instance exists, and a level
        // name is set, so repeated calls start at most one load.
        if (!IsLevelLoaded && !IsLoadingLevel && !IsSubSceneLoaded && !string.IsNullOrEmpty(LevelToLoad))
        {
            IsLoadingLevel = true;
            LoadSceneAsyncOperation = SceneManager.LoadSceneAsync(LevelToLoad, LoadSceneMode.Additive);
            // Holds activation back until Update sees progress of at least 0.9.
            LoadSceneAsyncOperation.allowSceneActivation = false;
        }
    }

    public void Unloadlevel()
    {
        // Resetting IsLevelLoaded and the progress lets LoadLevel run again once the sub scene
        // instance is gone.
        if (IsLevelLoaded && IsSubSceneLoaded && !string.IsNullOrEmpty(LevelToLoad))
        {
            SceneManager.UnloadScene(LevelToLoad);
            Resources.UnloadUnusedAssets();
                
            IsLevelLoaded = false;
            LevelLoadingProgress = 0F;
        }
    }

    public void ReloadLevel()
    {
    }

    protected void OnLevelLoaded()
    {
        // Counts every completed load. The flags are set before the event so that subscribers see
        // IsLevelLoaded as true.
        LoadedLevelsCounter++;

        IsLoadingLevel = false;
        IsLevelLoaded = true;

        VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.SetVisibile(true);

        if (OnLevelLoadingEnd != null) OnLevelLoadingEnd();
    }

    public void MovePlayerToCfiszenplac()
    {
        PlayerState = PlayerStateEnum.Cfiszenplac;
        MonoBehaviourSingleton<Cfiszenplac>.Instance.Play();
        TimeControl.forcedTimeScale =1f;
    }

    /// <summary>
    /// Switches to the Superhot state: Cfiszenplac is stopped and the sub scene is started, which
    /// handles the player attachment and its own time scale.
    /// </summary>
    public void MovePlayerToSuperhot()
    {
        PlayerState = PlayerStateEnum.Superhot;
        MonoBehaviourSingleton<Cfiszenplac>.Instance.Stop();
        MonoBehaviourSingleton<OmniVRSubScene>.Instance.StartScene();
    }

    public void MovePlayerToHackerRoom()
    {
        // Returning to the hacker room stops Cfiszenplac, resets the time scale to 1 and refreshes
        // hands and avatar visibility, as OnLevelLoaded does.
        PlayerState = PlayerStateEnum.HackerRoom;
        MonoBehaviourSingleton<Cfiszenplac>.Instance.Stop();
        TimeControl.forcedTimeScale = 1f;

        VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.SetVisibile(true);
    }

    public void SuperHotSubLevelEnding(string timeline)
    {
        // Ignored unless the player is in Superhot. Both controllers drop their pickups, the named
        // timeline is activated on Cfiszenplac, and the player then moves there with a time scale
        // of 1.
        if (PlayerState == PlayerStateEnum.Superhot)
        {
            VrTrackingSystem.Avatar.LeftController.DetachPickup();
            VrTrackingSystem.Avatar.RightController.DetachPickup();
            MonoBehaviourSingleton<Cfiszenplac>.Instance.ActivateTimeline(timeline);
            MovePlayerToCfiszenplac();
        }
    }
}
