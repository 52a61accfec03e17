using ObdaDex.Misc;
using ObdaDex.Structures;
using ObdaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.SceneManagement;

namespace ObdaDex.Core
{
    /// <summary>
    /// Core class that contains Eltalin library method implementations
    /// </summary>
    public class Eltalin_Core
    {
        /// <summary>
        /// See class summary
        /// </summary>
        internal static Eltalin_Core _Instance;
        #region Registered fields
        /// <summary>
        /// TimeStamp in ISO 8601 pattern
        /// </summary>
        [SerializeField]
        internal string TimeStamp;
        /// <summary>
        /// Unity session identifier
        /// </summary>
        [SerializeField]
        internal string SessionID;
        /// <summary>
        /// ObdaDex version
        /// </summary>
        [SerializeField]
        internal string SDKVersion;
        /// <summary>
        /// Specific version of a document
        /// </summary>
        [SerializeField]
        internal int DocumentVersion;
        /// <summary>
        /// Generic session information
        /// </summary>
        [SerializeField]
        internal Eltalin_Session Session;
        /// <summary>
        /// Amount of time per activity level tier
        /// </summary>
        [SerializeField]
        internal Eltalin_Activity ActivityLevels;
        /// <summary>
        /// The hardware of the computer that is hosting this session
        /// </summary>
        [SerializeField]
        internal Eltalin_Hardware Hardware;
        /// <summary>
        /// The VR Setup of the current session. Used to collect data about the HMD used for this session and the settings applied in this session
        /// </summary>
        [SerializeField]
        internal Eltalin_VRSetup VRSetup;
        /// <summary>
        /// Collects the settings set in Player > Quality
        /// </summary>
        [SerializeField]
        internal Eltalin_EngineQualitySettings EngineQualitySettings;
        #endregion
        #region Unregistered fields
        /// <summary>
        /// Did the session actually initialize
        /// </summary>
        internal bool _HasInitialized;
        /// <summary>
        /// Scenes that have been visited this session
        /// </summary>
        internal List<Eltalin_Context> _Scenes;
        /// <summary>
        /// Custom data objects registered this session
        /// </summary>
        internal List<Eltalin_CustomData> _CustomData;
        /// <summary>
        /// Eltalin token from the preferences
        /// </summary>
        internal string _Token;
        /// <summary>
        /// Whether the SessionCore has started with the Analyze method
        /// </summary>
        internal bool _SessionInProgress;
        /// <summary>
        /// Timestamp of when game was loaded
        /// </summary>
        internal float _SessionStartTime;
        /// <summary>
        /// The currently active scene on the HMD
        /// </summary>
        internal Eltalin_Context _CurrentContext;
        /// <summary>
        /// List of Active Moments
        /// </summary>
        internal List<Eltalin_Moment> _ActiveMoments;
        /// <summary>
        /// List of Moments that have already been done. Used for limiting amount of moments that can be submitted
        /// </summary>
        internal Dictionary<string, int> _MomentsRecorded;
        /// <summary>
        /// List of Actions that have already been registered
        /// </summary>
        internal List<string> _ActionsRecorded;
        /// <summary>
        /// Whether the first analysis frame has already run
        /// </summary>
        internal bool _HasStarted;
        /// <summary>
        /// The last HMD position
        /// </summary>
        internal DeviceTrackingInfo _CurrentHeadTrackingInfo;
        /// <summary>
        /// The last position of the left hand controller
        /// </summary>
        internal DeviceTrackingInfo _CurrentLeftHandTrackingInfo;
        /// <summary>
        /// The last position of the right hand controller
        /// </summary>
        internal DeviceTrackingInfo _CurrentRightHandTrackingInfo;
        /// <summary>
        /// The last recorded position of the HMD in PlayerRig space
        /// </summary>
        internal DeviceTrackingInfo _PreviousHeadTrackingInfo;
        /// <summary>
        /// The last recorded position of the Left Controller in PlayerRig space
        /// </summary>
        internal DeviceTrackingInfo _PreviousLeftHandTrackingInfo;
        /// <summary>
        /// The last recorded position of the Right Controller in PlayerRig space
        /// </summary>
        internal DeviceTrackingInfo _PreviousRightHandTrackingInfo;
        /// <summary>
        /// The Transform of the root VR component on which all other VR elements are parented on
        /// </summary>
        internal Transform _UserRoot;
        /// <summary>
        /// Camera that sits on top of a parent and stays normalized
        /// </summary>
        internal Transform _EyeCamera;
        /// <summary>
        /// Every x amount of time the activity levels are sampled
        /// </summary>
        internal float _TimeOfActivityLevelSample;
        /// <summary>
        /// When does the next submission of the Scene Information take place
        /// </summary>
        internal float _TimeOfNextSceneOutputTick;
        /// <summary>
        /// Keeps track of the Actions registered per session
        /// </summary>
        internal int _ActionCount;
        /// <summary>
        /// Keeps track of the Custom data registered per session
        /// </summary>
        internal int _CustomDataCount;
        /// <summary>
        /// Collection of all of teh eye heights sampled so far
        /// </summary>
        internal List<float> _EyeHeights;
        /// <summary>
        /// The Time there was last a sample made of the EyeHeight. This is not a constant timer rate
        /// </summary>
        internal float _TimeOfLastEyeHeight;
        /// <summary>
        /// Has the head height been checked and set
        /// </summary>
        internal bool _HasSetEyeHeight;
        /// <summary>
        /// Variable that represents the type of project for the current session. It defines how much moments are recorded 
        /// </summary>
        internal ProjectType _TypeOfProject;
        /// <summary>
        /// Wrapper around the VR platform
        /// </summary>
        internal Eltalin_VRPlatformWrapper _VRPlatformWrapper;
        /// <summary>
        /// Wrapper around the Game Engine
        /// </summary>
        internal Eltalin_EngineWrapper _EngineWrapper;
        /// <summary>
        /// The VR Platform that is currently initialized and in use
        /// </summary>
        internal VRPlatform _CurrentVRPlatform;
        #endregion

        #region Constants
        /// <summary>
        /// The first n amount of eye positions to be recorded per Session in order to calculate the Users Head Height
        /// </summary>
        internal const int _CONST_headHeightsNeeded = 120;
        /// <summary>
        /// Time between each sample of the users Eye Height
        /// </summary>
        internal const float _CONST_timeBetweenHeadHeights = 1f;
        /// <summary>
        /// After all head heights have been recorded, the percentage above relative to the max recorded value that every value needed to be
        /// </summary>
        internal const float _CONST_headHeightMaxCutoffPerc = 0.8f;
        /// <summary>
        /// Constant amount of time between the interval of sampling the activity levels
        /// </summary>
        internal const float _CONST_activityLevelInterval = 10.0f;
        /// <summary>
        /// Every x amount of ticks the scenes are submitted 
        /// </summary>
        internal const float _CONST_ticksBetweenSceneOutput = 300f;
        /// <summary>
        /// Maximum actions that can be recorded per session
        /// </summary>
        internal const int _CONST_maximumActionsPerSession = 500;
        /// <summary>
        /// Maximum CustomData that can be recorded per session
        /// </summary>
        internal const int _CONST_maximumCustomDataPerSession = 500;
        /// <summary>
        /// Maximum moments to record in a session. This reduces spam and the future requirement for filtering out of moments that did not have impact
        /// </summary>
        internal const int _CONST_maximumMomentsSession = 50;
        /// <summary>
        /// The default length for a Moment if not defined by the game developer
        /// </summary>
        internal const float _CONST_defaultMomentLength = 15f;
        /// <summary>
        /// The maximum length a Moment can be. If a Moment is longer than this time, it MIGHT NOT be recorded at all if active.
        /// </summary>
        internal const float _CONST_maximumMomentLength = 60f;
        /// <summary>
        /// When TypeOfProject is 'Live', this is the chance that a Moment will get recorded
        /// </summary>
        internal const float _CONST_momentCaptureChance = 0.015f;
        /// <summary>
        /// Eltalin version
        /// </summary>
        internal const string _CONST_eltalinVersion = "0.6.3";
        #endregion

        internal Eltalin_Core()
        {
        }
        /// <summary>
        /// Required initialization of the session and all defaults needed to collect data
        /// </summary>
        internal void Initialize()
        {
            // Instantiate Coroutine object if not done
            if (Eltalin_Mono._Instance == null)
            {
                InstantiateEltalinMono();
            }

            _SessionInProgress = true;

            // Detect the platform
            string platformName = VRSettings.loadedDeviceName;
            // Only the Oculus and OpenVR device names are supported. For any other device the
            // session stays marked in progress but _HasInitialized stays false, so
            // Analyze_Internal calls Initialize again every frame.
            if (platformName != "Oculus" && platformName != "OpenVR")
            {
                return;
            }

            var settings = Resources.Load<Eltalin_Settings>("Eltalin_Settings");

            // Is the platformName that has been detected by unity in the preferences
            if (platformName == "Oculus" && settings.VR_Platforms.Contains(VRPlatform.Oculus))
            {
                _CurrentVRPlatform = VRPlatform.Oculus;
            }
            else if (platformName == "OpenVR" && settings.VR_Platforms.Contains(VRPlatform.OpenVR))
            {
                _CurrentVRPlatform = VRPlatform.OpenVR;
            }
            else
            {
                // A detected platform that is not enabled in the settings asset also leaves
                // _HasInitialized false, so initialization is retried on each Analyze_Internal
                // call.
                return;
            }

            // This is set before the disable check, so a disabled session is never retried. The
            // core instance is dropped instead.
            _HasInitialized = true;

            _Token = settings.Token;
            string buildId = settings.BuildID;
            Eltalin.LogToConsole = settings.LogToConsole;
            _TypeOfProject = settings.ProjectType;
            bool forceDisable = settings.Disable;

            // If the session wasn't initialized proper, remove session and stop init
            if (forceDisable || Eltalin.Disabled)
            {
                _SessionInProgress = false;
                // Clearing the static instance lets callers see that no session exists. Note that
                // _SessionInProgress was set to true above, before this point.
                _Instance = null;

                return;
            }

            Eltalin_Logger.LogToConsole(platformName + " SDK detected.");

            #region Gathering Session Information
            // From this point forward its Eltalin territory
            SessionID = Guid.NewGuid().ToString();
            SDKVersion = _CONST_eltalinVersion;
            // The 'K' specifier on a UTC DateTime writes "Z", so the timestamp is ISO 8601 UTC
            // with milliseconds.
            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK"); 
            bool sessionComplete = false;
            DocumentVersion = 1;

            // Eltalin identifier from Eltalin PlayerPrefs
            if (PlayerPrefs.HasKey("Eltalin_ID") == false) { PlayerPrefs.SetString("Eltalin_ID", Guid.NewGuid().ToString()); }
            // This ID persists in PlayerPrefs across sessions, so the same install is reported
            // with the same identifier every time.
            string eltalinID = PlayerPrefs.GetString("Eltalin_ID");

            // The retention counter starts at 1 on the first session and rises by one per session.
            // Example: a stored 4 is written back as 5 for this session.
            int retention = 1;
            if (PlayerPrefs.HasKey("Eltalin_Retention") == true) 
            {
                retention = PlayerPrefs.GetInt("Eltalin_Retention");
                retention++;
            }
            PlayerPrefs.SetInt("Eltalin_Retention", retention);

            // Determine and calculate session information
            Session = new Eltalin_Session(buildId, TimeStamp, sessionComplete, eltalinID, retention);

            #endregion

            #region Initialize wrappers

            // The wrapper must exist before GatherGeneralVRSettings, UpdatePlayArea and the
            // context setup below, because all of them call into it.
            if (_CurrentVRPlatform == VRPlatform.OpenVR)
            {
                _VRPlatformWrapper = new Eltalin_VRPlatformWrapperOpenVR();
            }
            if (_CurrentVRPlatform == VRPlatform.Oculus)
            {
                _VRPlatformWrapper = new Eltalin_VRPlatformWrapperOculus();
            }
            _EngineWrapper = new Eltalin_EngineWrapperUnity();

            #endregion

            #region Gathering defaults

            // Grab the VR Setup information
            VRSetup = GatherGeneralVRSettings();

            // Gather play area size and bounds
            UpdatePlayArea();

            // Gathering engine quality settings
            EngineQualitySettings = new Eltalin_EngineQualitySettings();

            // Get hardware information
            Hardware = new Eltalin_Hardware();

            #endregion

            #region Initialize collections

            // Empty document place for Scenes
            _Scenes = new List<Eltalin_Context>();

            // Initiate a CustomData list
            _CustomData = new List<Eltalin_CustomData>();

            // Set context to the "" by default
            SetContext_Internal("");

            // Initiate the list that keeps track of all active moments
            _ActiveMoments = new List<Eltalin_Moment>();

            #endregion

            #region Intitalizing Session variables

            // Session duration and the activity samples are both measured on the engine clock from
            // this moment, not from application launch.
            _SessionStartTime = _EngineWrapper.TimeSinceStart();

            ActivityLevels = new Eltalin_Activity(_EngineWrapper.TimeSinceStart());

            // Calculate the users head height sampling so far
            _EyeHeights = new List<float>();

            #endregion

            // Send the first package out to the Eltalin Backend to indicate a session started
            TransmitData(this, "sessions");

            // Update Document Version
            DocumentVersion++;

            // Hook up event listeners
            RegisterInputListener();

            // Set more transforms (needs to be done again due to the fact that in Unity OnLevelWasLoaded is only raised AFTER Start of the game's behaviours)
            SetTransforms_Internal(null, null);

            // Subscribe level loaded so we can attempt to find the player once levels are loaded
            SceneManager.sceneLoaded += OnLevelWasLoaded;

            Eltalin_Logger.LogToConsole("Session started");
        }
        /// <summary>
        /// Method that is run each update to keep the SDK going. Using a Coroutine object alongside a UpdateAction event, the SDK can detect the head position per update player side
        /// </summary>
        internal void Analyze_Internal()
        {
            if (_HasInitialized == false)
            {
                // The first call only initializes. Tracking starts on the next call.
                Initialize();
                return;
            }

            // Collect the most recent updated positions
            _CurrentHeadTrackingInfo = _VRPlatformWrapper.GetDeviceTrackingInfo(TypeOfDevice.HMD);
            // Hand tracking is polled every frame even if no controller is connected. The Movement
            // and HasTracking methods check IsConnected before using the values.
            _CurrentLeftHandTrackingInfo = _VRPlatformWrapper.GetDeviceTrackingInfo(TypeOfDevice.LeftHand);
            _CurrentRightHandTrackingInfo = _VRPlatformWrapper.GetDeviceTrackingInfo(TypeOfDevice.RightHand);

            // If the scene is already running, monitor different activities that need sampling
            if (_HasStarted)
            {
                // Monitor by how much the headset moved this frame
                MovementHead();

                // Monitor by how much the left controller moved this frame
                MovementHandLeft();

                // Monitor by how much the right controller moved this frame
                MovementHandRight();

                // Checks by how smooth the rotation went this frame
                HeadRotationDistance();

                // Monitor performance of the game for quality purposes
                Performance();

                // Monitor if the headset has lost tracking this frame
                HasTracking();

                // Monitor if the playbounds are visible this frame
                ChaperoneBoundsVisible();

                // This runs after the movement methods, so a moment that ends this frame still
                // receives this frame's movement before it is submitted.
                CollectMoments();

                // Sample eye height to determine the users height
                HeadHeight();

                // Input polling happens inside the started branch only, so no button events are
                // registered on the first analysis frame.
                _VRPlatformWrapper.RegisterInputEvents();

                // Sample the Scene behaviour 
                if (_TimeOfActivityLevelSample < _EngineWrapper.TimeSinceStart())
                {
                    ActivityLevels.SampleActivityLevel(_EngineWrapper.TimeSinceStart());
                    // The next activity sample is scheduled 10 seconds after the current engine
                    // time.
                    _TimeOfActivityLevelSample = _EngineWrapper.TimeSinceStart() + _CONST_activityLevelInterval;
                }

                // Scene output for each set amount of time
                if (_TimeOfNextSceneOutputTick < _EngineWrapper.TimeSinceStart())
                {
                    // Periodic snapshot of the current scene every 300 seconds. DocumentVersion is
                    // raised after each send so the backend can order repeated documents for the
                    // same scene.
                    TransmitData(_CurrentContext, "scenes");
                    _CurrentContext.DocumentVersion++;
                    _TimeOfNextSceneOutputTick = _EngineWrapper.TimeSinceStart() + _CONST_ticksBetweenSceneOutput;
                }
            }
            else
            {
                // If the session just started, we know that we are sampling an activity level. This prevents us from doing extra work until we properly have our corrosutine object
                _TimeOfActivityLevelSample = _CONST_activityLevelInterval;
            }

            // Save the tracking information for evaluating it the next frame
            _PreviousHeadTrackingInfo = _CurrentHeadTrackingInfo;
            // The current values become the previous values after the deltas are computed.
            // Reordering this would make every delta zero.
            _PreviousLeftHandTrackingInfo = _CurrentLeftHandTrackingInfo;
            _PreviousRightHandTrackingInfo = _CurrentRightHandTrackingInfo;

            // After the first call, previous tracking info exists, so the deltas in the next frame
            // are valid.
            _HasStarted = true;
        }
        /// <summary>
        /// Sets the current scene for the session. Default context is "".
        /// </summary>
        /// <param name="aContext">The context scene to set</param>
        internal void SetContext_Internal(string aContext)
        {
            // Scene changes before Initialize or after SubmitSession_Internal are ignored.
            if (_SessionInProgress == false || _HasInitialized == false)
                return;

            // If a current context is set, add this to internal sessionContext
            if (_CurrentContext != null)
            {
                // The outgoing scene is closed and sent. Scenes with zero duration, such as the
                // initial "" context replaced in the same frame, are neither sent nor kept.
                _CurrentContext.SceneEnd(_EngineWrapper.TimeSinceStart());

                // Send sample for scene
                if (_CurrentContext.SceneDuration > 0)
                {
                    TransmitData(_CurrentContext, "scenes");
                    _CurrentContext.DocumentVersion++;
                    _Scenes.Add(_CurrentContext);
                }
            }

            // Scene revisited - Restart timestamp
            if (_Scenes.Any(x => x.SceneName == aContext))
            {
                // A revisited scene is taken out of _Scenes and reused, so its totals keep
                // accumulating. It is re-added when it is left again, which keeps each scene name
                // in the list at most once.
                _CurrentContext = _Scenes.Find(x => x.SceneName == aContext);
                _CurrentContext.RestartScene(_EngineWrapper.TimeSinceStart());
                _Scenes.Remove(_CurrentContext);
            }
            // Create new scene for this ID, if it doesn't exist yet
            else
            {
                _CurrentContext = new Eltalin_Context(aContext, SessionID, _EngineWrapper.TimeSinceStart());
            }

            // Every x amount of ticks, the scene set is send to the environment
            _TimeOfNextSceneOutputTick = _EngineWrapper.TimeSinceStart() + _CONST_ticksBetweenSceneOutput;

            // The default empty context is not logged.
            if (aContext != "")
                Eltalin_Logger.LogToConsole("Context '" + aContext + "' set");
        }
        /// <summary>
        /// This method starts a moment. The moment can automatically or manually end
        /// </summary>
        /// <param name="aMomentName">Name of moment</param>
        /// <param name="aMomentLength">Duration of the moment</param> 
        /// <param name="aMomentCategory">Category of moment</param>
        /// <param name="dynamicSensors">Trackers that should track dynamic movements, like player input specific</param> 
        /// <param name="staticSensors">Trackers that should track static movements, like the level geometry</param> 
        internal void RecordMoment_Internal(string aMomentName, float aMomentLength, Eltalin_Core.Category aMomentCategory, Eltalin_TrackedObject dynamicSensors, Eltalin_TrackedObject staticSensors)
        {
            // Reset input value
            aMomentLength = Mathf.Clamp(aMomentLength, 0, _CONST_maximumMomentLength);

            // Create list if not done
            if (_MomentsRecorded == null)
            {
                _MomentsRecorded = new Dictionary<string, int>();
            }

            // There is no more space
            if (_MomentsRecorded.Keys.Count >= _CONST_maximumMomentsSession && !_MomentsRecorded.ContainsKey(aMomentName))
            {
                Eltalin_Logger.LogToConsole("Moment cap has been reached. Moment name: '" + aMomentName +  "' not recorded");
                return;
            }

            // Whether the moment should be recorded
            bool shouldRecord = true;

            // Have we already recorded this moment
            if (_MomentsRecorded.ContainsKey(aMomentName) && _MomentsRecorded[aMomentName] >= 1)
            {
                Eltalin_Logger.LogToConsole("Already recorded a Moment with name: '" + aMomentName + "'");
                return;
            }

            // If the project is set to live, we apply the chance of recording this moment or not
            if (_TypeOfProject == Eltalin_Core.ProjectType.Live)
            {
                // In Live projects only about 1.5% of moment requests are recorded. Random.value
                // is in [0, 1], so values above 0.015 are skipped.
                float momentChance = UnityEngine.Random.value;
                
                // Check chance
                if (momentChance > Eltalin_Core._CONST_momentCaptureChance)
                {
                    Eltalin_Logger.LogToConsole("Moment not recorded since project type is set as 'Live' meaning moment capturing is random");
                    shouldRecord = false;
                }
            }

            // If we should record the moment, record it
            if (shouldRecord == true)
            {
                // The trailing 15 is passed as a fixed argument. The clamped aMomentLength is
                // passed separately.
                _ActiveMoments.Add(new Eltalin_Moment(aMomentName, SessionID, _CurrentContext.SceneName, _EngineWrapper.TimeSinceStart(), aMomentLength, aMomentCategory.ToString(), dynamicSensors, staticSensors, 15));
                Eltalin_Logger.LogToConsole("Moment '" + aMomentName + "' started");
            }

            // Report moment
            if (_MomentsRecorded.ContainsKey(aMomentName) == true)
            {
                // In practice this branch never runs, because an existing key with a count of 1 or
                // more returns early above.
                _MomentsRecorded[aMomentName]++;
            }
            else
            {
                _MomentsRecorded.Add(aMomentName, 1);
            }
        }
        /// <summary>
        /// Registers an action recording into the SDK to sample
        /// </summary>
        /// <param name="aActionName">The name of this action. Should represent what action was recorded</param>
        /// <param name="anActionCategory">Representative category of each action: Gameplay / UI / Interaction</param>
        /// <param name="aPos">The custom position to use</param>
        /// <param name="useCustomPos">Should the position be overidden</param>
        internal void Action_Internal(string aActionName, Eltalin_Core.Category anActionCategory = Eltalin_Core.Category.None, Vector3 aPos = default(Vector3), bool useCustomPos = false)
        {
            // The cap counts only transmitted actions. Duplicates that are rejected below do not
            // count toward it.
            if (_ActionCount >= _CONST_maximumActionsPerSession)
            {
                Eltalin_Logger.LogToConsole("Maximum Action count per session has been reached");
                return;
            }

            // Make sure collection keeping track of unique actions exists
            if (_ActionsRecorded == null)
            {
                _ActionsRecorded = new List<string>();
            }

            // Have we already recorded this action once?
            if (_ActionsRecorded.Contains(aActionName))
            {
                Eltalin_Logger.LogToConsole("Action '" + aActionName + "' has already been registered this session");
                return;
            }
            // Store action name to prevent double recording
            _ActionsRecorded.Add(aActionName);

            // Links the action to every moment still open at this instant.
            string[] activeMoments = _ActiveMoments.Select(x => x.MomentID).ToArray();
            string sceneName = _CurrentContext.SceneName;

            Vector3 cameraPos;
            if (useCustomPos == true)
            {
                cameraPos = aPos;
            }
            else
            {
                // Falls back to Vector3.zero when no eye camera has been found.
                cameraPos = GetVRCameraPos();
            }

            var action = new Eltalin_Action(aActionName, SessionID, anActionCategory.ToString(), sceneName, activeMoments, cameraPos, _EngineWrapper.TimeSinceStart());
            TransmitData(action, "actions");

            _ActionCount++;

            Eltalin_Logger.LogToConsole("Action '" + aActionName + "' registered");
        }
        /// <summary>
        /// Occurs once OnApplicationQuit is triggered. Collects data once more and approve session as complete. Finally send package to the backend and turn session off
        /// </summary>
        internal void SubmitSession_Internal()
        {
            if(_SessionInProgress == false || _HasInitialized == false)
                return;

            // Marks the session as completed so the final session document differs from the one
            // sent at start.
            Session.Completed = true;
            bool disableTransmit = false;

            // Close out current scene context
            if (_CurrentContext != null)
            {
                _CurrentContext.SceneEnd(_EngineWrapper.TimeSinceStart());
                // The current scene is sent even when its duration is zero, unlike in
                // SetContext_Internal.
                TransmitData(_CurrentContext, "scenes", false, disableTransmit);
                _CurrentContext.DocumentVersion++;
                _Scenes.Add(_CurrentContext);
            }

            // Close out all customData
            foreach (var customData in _CustomData)
            {
                // Any custom data still open is closed before the session closes. Nothing is
                // transmitted for it here.
                if (customData.IsDone() == false)
                {
                    customData.Done();
                }
            }

            // Set session duration
            SetSessionDuration();

            // Re-gather all important information that may have changed
            UpdatePlayArea();

            // The HMD model is retried at the end in case it was unavailable at startup.
            if (string.IsNullOrEmpty(VRSetup.HMD_Model_ID))
            {
                VRSetup.HMD_Model_ID = _VRPlatformWrapper.HMD_Model_ID();
            }


            // Trigger a last package for all session information
            ActivityLevels.SampleActivityLevel(_EngineWrapper.TimeSinceStart());
            ActivityLevels.CalculateAverages();

            TransmitData(this, "sessions", false, disableTransmit);

            // Turn session hooks off
            if (Eltalin_Mono._Instance != null)
            {
                // The hooks are removed so a later session does not receive events from this one.
                // Clearing _Instance lets a fresh session be created.
                Eltalin_Mono._Instance.QueueSelfDestruction();
            }
            SceneManager.sceneLoaded -= OnLevelWasLoaded;
            _VRPlatformWrapper.InputUsedEvent -= InputListener;
            _SessionInProgress = false;
            _Instance = null;

            Eltalin_Logger.LogToConsole("Session ended");
        }
        /// <summary>
        /// To manually specify specific transforms that maybe was not found automatically
        /// </summary>
        /// <param name="userTransform">The root of the VR hierarchy</param>
        /// <param name="cameraTransform">The eye camera of the HMD</param>
        internal void SetTransforms_Internal(Transform userTransform, Transform cameraTransform)
        {
            // Both transforms must be given. Otherwise the platform wrapper searches for them, and
            // its results overwrite both fields.
            if(userTransform != null && cameraTransform != null)
            {
                _UserRoot = userTransform;
                _EyeCamera = cameraTransform;
                Eltalin_Logger.LogToConsole("Transforms set");
            }
            else
            {
                _VRPlatformWrapper.TryToGetUserTransform(out _UserRoot, out _EyeCamera);
            }
        }
        /// <summary>
        /// Calculates the shortest distance between a point and the eyecamera
        /// </summary>
        /// <param name="Point">The point to calculate</param>
        internal float DistanceBetweenPointAndDevice_Internal(Vector3 Point, TriggerType Trigger)
        {
            if (Trigger == TriggerType.Headset)
            {
                return DistanceBetweenPointAndDeviceInfo(Point, _CurrentHeadTrackingInfo);
            }
            else
            {
                float distanceLeft = DistanceBetweenPointAndDeviceInfo(Point, _CurrentLeftHandTrackingInfo);
                float distanceRight = DistanceBetweenPointAndDeviceInfo(Point, _CurrentRightHandTrackingInfo);

                // Takes the nearer of the two controllers. If both are untracked, the result is
                // PositiveInfinity.
                return (distanceLeft > distanceRight) ? distanceRight : distanceLeft;
            }
        }
        /// <summary>
        /// Calculates the shortest distance between a point and the eyecamera
        /// </summary>
        /// <param name="Point">The point to calculate</param>
        internal float DistanceBetweenPointAndDeviceInfo(Vector3 Point, DeviceTrackingInfo TrackingInfo)
        {
            // Untracked or unconnected devices, or a missing rig root, give PositiveInfinity so
            // they never win a nearest-distance comparison.
            if(TrackingInfo.IsConnected == false || TrackingInfo.HasTracking == false || _UserRoot == null)
            {
                return float.PositiveInfinity;
            }

            // Find shortest distance relative to the user it's root
            return Vector3.Distance(Point, _UserRoot.TransformPoint(TrackingInfo.Position));
        }
        /// <summary>
        /// This method keeps track of moments and appends all needed information to the open moments
        /// </summary>
        internal void CollectMoments()
        {
            foreach(Eltalin_Moment mom in _ActiveMoments)
            {
                // Queried once per moment per frame, so these values are identical for every
                // moment in the same frame.
                bool outOfBoundsVisible = _VRPlatformWrapper.AreBoundsVisible();
                float volLeft = 0.0f;
                float volRight = 0.0f;
                _EngineWrapper.AudioLevels(ref volLeft, ref volRight);

                mom.CollectMomentFrame(_CurrentHeadTrackingInfo, _CurrentLeftHandTrackingInfo, _CurrentRightHandTrackingInfo, GetPlayerRigPos(), GetPlayerRigRot(), _EngineWrapper.TimeSinceStart(), outOfBoundsVisible, volLeft, volRight);
            }

            // If the moment is done, submit moment
            for (int i = _ActiveMoments.Count - 1; i >= 0; i--)
            {
                if(_ActiveMoments[i].IsMomentDone(_EngineWrapper.TimeSinceStart()) == true)
                {
                    // When collection is off, finished moments are still removed, just without
                    // being sent.
                    if (Eltalin.MomentCollectionOn)
                    {
                        _ActiveMoments[i].EndMoment();

                        TransmitData(_ActiveMoments[i], "moments", Eltalin.UseCompression);
                        Eltalin_Logger.LogToConsole("Moment '" + _ActiveMoments[i].MomentName + "' finished");
                    }
                    else
                    {
                        Eltalin_Logger.LogToConsole("Moment cancelled because moment collection is off");
                    }
                    
                    _ActiveMoments.Remove(_ActiveMoments[i]);
                }
            }
        }
        /// <summary>
        /// Applying session information that has been gathered and calculated
        /// </summary>
        internal void SetSessionDuration()
        {
            // Engine seconds since Initialize, rounded to milliseconds. Example: 125.43219 becomes
            // 125.432.
            Session.SessionDuration = Math.Round(_EngineWrapper.TimeSinceStart() - _SessionStartTime, 3);
            Session.EndTimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
        }
        /// <summary>
        /// Calculated the amount of movement on the HMD (in meters)
        /// </summary>
        internal void MovementHead()
        {
            // A delta needs tracking on both this frame and the previous one. Otherwise
            // re-acquiring tracking would count as a large jump in movement.
            if (_CurrentHeadTrackingInfo.HasTracking == false || _CurrentHeadTrackingInfo.IsConnected == false || _PreviousHeadTrackingInfo.HasTracking == false || _PreviousHeadTrackingInfo.IsConnected == false)
            {
                return;
            }

            float movement = Vector3.Distance(_CurrentHeadTrackingInfo.Position, _PreviousHeadTrackingInfo.Position);
            _CurrentContext.Head.IncrementMovement(movement);
            ActivityLevels.Headset.UpdatePositionDistance(movement);

            foreach (Eltalin_Moment mom in _ActiveMoments)
            {
                mom.IncrementMovement(movement, TypeOfDevice.HMD);
            }
        }
        /// <summary>
        /// Calculated the amount of movement on the left controller (in meters)
        /// </summary>
        internal void MovementHandLeft()
        {
            // Check if all tracking info is available
            if (_CurrentLeftHandTrackingInfo.HasTracking == false || _CurrentLeftHandTrackingInfo.IsConnected == false || _PreviousLeftHandTrackingInfo.HasTracking == false || _PreviousLeftHandTrackingInfo.IsConnected == false)
            {
                return;
            }

            float movement = Vector3.Distance(_CurrentLeftHandTrackingInfo.Position, _PreviousLeftHandTrackingInfo.Position);
            _CurrentContext.LeftHand.IncrementMovement(movement);
            ActivityLevels.Controller_L.UpdatePositionDistance(movement);

            foreach (Eltalin_Moment mom in _ActiveMoments)
            {
                mom.IncrementMovement(movement, TypeOfDevice.LeftHand);
            }
        }
        /// <summary>
        /// Calculated the amount of movement on the right controller (in meters)
        /// </summary>
        internal void MovementHandRight()
        {
            // Check if all tracking info is available
            if (_CurrentRightHandTrackingInfo.HasTracking == false || _CurrentRightHandTrackingInfo.IsConnected == false || _PreviousRightHandTrackingInfo.HasTracking == false || _PreviousRightHandTrackingInfo.IsConnected == false)
            {
                return;
            }

            float movement = Vector3.Distance(_CurrentRightHandTrackingInfo.Position, _PreviousRightHandTrackingInfo.Position);
            _CurrentContext.RightHand.IncrementMovement(movement);
            ActivityLevels.Controller_R.UpdatePositionDistance(movement);

            foreach (Eltalin_Moment mom in _ActiveMoments)
            {
                mom.IncrementMovement(movement, TypeOfDevice.RightHand);
            }
        }
        /// <summary>
        /// Calculate the angular difference between 2 quaternions 
        /// </summary>
        internal void HeadRotationDistance()
        {
            // Check if all tracking info is available
            if (_CurrentHeadTrackingInfo.HasTracking == false || _CurrentHeadTrackingInfo.IsConnected == false || _PreviousHeadTrackingInfo.HasTracking == false || _PreviousHeadTrackingInfo.IsConnected == false)
            {
                return;
            }

            // Quaternion.Angle gives a value from 0 to 180 degrees per frame.
            float angularDegrees = Quaternion.Angle(_CurrentHeadTrackingInfo.Rotation, _PreviousHeadTrackingInfo.Rotation);

            _CurrentContext.Head.IncrementHeadRotation(angularDegrees);
            ActivityLevels.Headset.UpdateAngularDegrees(angularDegrees);

            foreach (Eltalin_Moment mom in _ActiveMoments)
            {
                mom.IncrementHeadRotation(angularDegrees);
            }
        }
        /// <summary>
        /// Checks if the devices have lost tracking this frame and in that case adds to the lost tracking time
        /// </summary>
        internal void HasTracking()
        {
            // Only a connected device that is not tracking counts as lost tracking. A disconnected
            // device adds nothing.
            if (_CurrentHeadTrackingInfo.HasTracking == false && _CurrentHeadTrackingInfo.IsConnected == true)
            {
                _CurrentContext.Head.IncrementLostTracking(_EngineWrapper.Deltatime());
                foreach (Eltalin_Moment mom in _ActiveMoments)
                {
                    mom.IncrementLostTracking(_EngineWrapper.Deltatime(), TypeOfDevice.HMD);
                }
            }

            if (_CurrentLeftHandTrackingInfo.HasTracking == false && _CurrentLeftHandTrackingInfo.IsConnected == true)
            {
                _CurrentContext.LeftHand.IncrementLostTracking(_EngineWrapper.Deltatime());
                foreach (Eltalin_Moment mom in _ActiveMoments)
                {
                    mom.IncrementLostTracking(_EngineWrapper.Deltatime(), TypeOfDevice.LeftHand);
                }
            }

            if (_CurrentRightHandTrackingInfo.HasTracking == false && _CurrentRightHandTrackingInfo.IsConnected == true)
            {
                _CurrentContext.RightHand.IncrementLostTracking(_EngineWrapper.Deltatime());
                foreach (Eltalin_Moment mom in _ActiveMoments)
                {
                    mom.IncrementLostTracking(_EngineWrapper.Deltatime(), TypeOfDevice.RightHand);
                }
            }
        }
        /// <summary>
        /// Calculated the head height based on the collecting of the Eye position. After n = _CONST_headHeightsNeeded samples are collected the head height is determined
        /// </summary>
        internal void HeadHeight()
        {
            // The user height has already be determined 
            if (_HasSetEyeHeight == true)
            {
                return;
            }

            // When x amount of head height had been collected, filter and store them
            if (_EyeHeights.Count >= _CONST_headHeightsNeeded)
            {
                // Unreachable while the 120-sample threshold holds, but kept so the median below
                // never indexes an empty list if the threshold is set to zero.
                if (_EyeHeights.Count == 0)
                {
                    VRSetup.SetHeadHeight(0f);
                    _HasSetEyeHeight = true;
                    return;
                }

                // Remove all heights from the max
                float max = _EyeHeights.Max();
                // Samples below 80% of the highest one are dropped, which removes frames where the
                // player crouched or bent down. Example: with a max of 1.70, anything under 1.36
                // is removed. The max itself always survives, so the list is never empty here.
                _EyeHeights.RemoveAll(x => x < (max * _CONST_headHeightMaxCutoffPerc));

                // Find the median of the of the values
                _EyeHeights.Sort();
                int size = _EyeHeights.Count;
                float headHeight;
                if (size % 2 == 0)
                {
                    // Even count: the mean of the two middle values. Example: sorted {1.50, 1.60,
                    // 1.62, 1.70} gives (1.60 + 1.62) / 2 = 1.61.
                    headHeight = (_EyeHeights[(size / 2) - 1] + _EyeHeights[(size / 2)]) / 2.0f;
                }
                else
                {
                    // Odd count: the single middle value. Example: size 5 gives index 2.
                    headHeight = _EyeHeights[size / 2];
                }

                // Save setting
                VRSetup.SetHeadHeight(headHeight);
                _HasSetEyeHeight = true;
                return;
            }
            else
            {
                // It has been a second since the last sample, record this frame's eye position
                if (_TimeOfLastEyeHeight + _CONST_timeBetweenHeadHeights < _EngineWrapper.TimeSinceStart())
                {
                    float eyeHeight = _CurrentHeadTrackingInfo.Position.y;

                    // Players should have a minimal height, because the OpenVR head height is noisy
                    if (eyeHeight > 0.4f)
                    {
                        _EyeHeights.Add(eyeHeight);
                    }

                    // Updated even when the sample was rejected, so a headset lying low is retried
                    // only once per second.
                    _TimeOfLastEyeHeight = _EngineWrapper.TimeSinceStart();
                }
            }

            return;
        }
        /// <summary>
        /// Update the size in Square Meter of the play area and store the bounds
        /// </summary>
        internal void UpdatePlayArea()
        {
            // The size is fetched while both axes round to zero, so a play area that was
            // unavailable at start is retried at submit time.
            if (Mathf.Round((float)VRSetup.PlayAreaSize.x) == 0 && Mathf.Round((float)VRSetup.PlayAreaSize.y) == 0)
            {
                VRSetup.SetPlayAreaSize(_VRPlatformWrapper.PlayAreaSize());
            }

            // The bounds are fetched when they are null or empty, for the same retry reason as the
            // size.
            if (VRSetup.PlayAreaBounds == null)
            {
                VRSetup.SetPlayAreaBounds(_VRPlatformWrapper.BoundaryPoints());
            }
            else if (VRSetup.PlayAreaBounds.Count() == 0)
            {
                VRSetup.SetPlayAreaBounds(_VRPlatformWrapper.BoundaryPoints());
            }
        }
        /// <summary>
        /// Calculate the performance of this frame and sample it according to predefined levels
        /// </summary>
        internal void Performance()
        {
            float headsRefreshRate = _EngineWrapper.HeadsetRefreshRate();
            // Falls back to 90 Hz when the engine reports no refresh rate, so the frame budget
            // below never divides by zero.
            float refreshRate = (headsRefreshRate > 0) ? headsRefreshRate : 90f;
            // Frame budget in milliseconds. Example: 90 Hz gives 1000 / 90 ≈ 11.11 ms, so "good"
            // is under ≈10.33 ms and "substandard" is under ≈19.33 ms.
            float forcedFramerate = 1000f / refreshRate;

            float gpuTimeSpentThisFrame = _EngineWrapper.GPUTimeLastFrame();
            float sceneQualityThreshold = 0.93f * forcedFramerate;
            float sceneQualityThresholdSubstandard = 1.74f * forcedFramerate;


            // A frame time exactly equal to a threshold matches none of the branches and is
            // counted in no bucket.
            if (gpuTimeSpentThisFrame < sceneQualityThreshold)
            {
                _CurrentContext.ScenePerformance.IncrementGoodDuration(_EngineWrapper.Deltatime());
            }
            else if (gpuTimeSpentThisFrame > sceneQualityThreshold && gpuTimeSpentThisFrame < sceneQualityThresholdSubstandard)
            {
                _CurrentContext.ScenePerformance.IncrementSubstandardDuration(_EngineWrapper.Deltatime());
            }
            else if (gpuTimeSpentThisFrame > sceneQualityThresholdSubstandard)
            {
                _CurrentContext.ScenePerformance.IncrementBadDuration(_EngineWrapper.Deltatime());
            }
        }
        /// <summary>
        /// Collects if the Chaperone bounds were visible this frame and sums this up to the current scene
        /// </summary>
        internal void ChaperoneBoundsVisible()
        {
            if (_VRPlatformWrapper.AreBoundsVisible())
            {
                _CurrentContext.IncrementBoundsVisible(_EngineWrapper.Deltatime());
            }
        }
        /// <summary>
        /// Event listener for button clicks on any of the input devices
        /// </summary>
        internal void RegisterInputListener()
        {
            _VRPlatformWrapper.InputUsedEvent += InputListener;
        }
        /// <summary>
        /// Method that registers the input if any interactive button has been presssed
        /// </summary>
        /// <param name="buttonIndex">The index of the button</param>
        /// <param name="deviceType">The device from which the button was pressed: The right hand or left hand</param>
        internal void InputListener(int buttonIndex, TypeOfDevice deviceType)
        {
            // Track button clicks per session and context per device
            if (deviceType == TypeOfDevice.RightHand)
            {
                // Headset buttons update no context counter, but they still count as a moment
                // interaction below.
                _CurrentContext.RightHand.IncrementButtonClick(buttonIndex);
            }
            else if (deviceType == TypeOfDevice.LeftHand)
            {
                _CurrentContext.LeftHand.IncrementButtonClick(buttonIndex);
            }

            foreach (Eltalin_Moment mom in _ActiveMoments)
            {
                mom.IncrementInteraction(deviceType);
            }
        }
        /// <summary>
        /// Gather general information applying to all VR setups
        /// </summary>
        internal Eltalin_VRSetup GatherGeneralVRSettings()
        {
            string hmd_Model_ID = _VRPlatformWrapper.HMD_Model_ID();
            string tracking_System = _VRPlatformWrapper.TrackingSystem();
            float ipd = _VRPlatformWrapper.IPD();
            bool asynchronous_Timewarp = _VRPlatformWrapper.GetAsynchronousSetting();
            string platformName = _CurrentVRPlatform.ToString();

            var vrSetup = new Eltalin_VRSetup(platformName, hmd_Model_ID, tracking_System, ipd, asynchronous_Timewarp);

            // Render target scale is read only on OpenVR, and sensor count and poses only on
            // Oculus. The type check guards the casts.
            if(_CurrentVRPlatform == VRPlatform.OpenVR && _VRPlatformWrapper is Eltalin_VRPlatformWrapperOpenVR)
            {
                 vrSetup.SetRenderTargetMultiplier(((Eltalin_VRPlatformWrapperOpenVR)_VRPlatformWrapper).RenderTargetMultiplier());
            }

            if (_CurrentVRPlatform == VRPlatform.Oculus && _VRPlatformWrapper is Eltalin_VRPlatformWrapperOculus)
            {
                vrSetup.SetTrackingEquipmentCount(((Eltalin_VRPlatformWrapperOculus)_VRPlatformWrapper).SensorCount());
                vrSetup.SetTrackingEquipmentPose(((Eltalin_VRPlatformWrapperOculus)_VRPlatformWrapper).GetSensorPositions());
            }

            return vrSetup;
        }
        /// <summary>
        /// Registers a custom data object to this session
        /// </summary>
        /// <param name="aCustomData"></param>
        internal void RegisterCustomData(Eltalin_CustomData aCustomData)
        {
            _CustomData.Add(aCustomData);
        }
        /// <summary>
        /// Submits the object completely in one packet. Register and submit needs both be used for successful packet delivery.
        /// </summary>
        /// <param name="aCustomData"></param>
        internal void SubmitCustomData(Eltalin_CustomData aCustomData)
        {
            // The cap counts submissions, not registrations. Register adds to the list without any
            // limit.
            if (_CustomDataCount >= _CONST_maximumCustomDataPerSession)
            {
                Eltalin_Logger.LogToConsole("Maximum CustomData count per session has been reached");
                return;
            }

            _CustomDataCount++;
            bool disableTransmit = false;

            // This sends through the static instance rather than this one, so it needs _Instance
            // to be set, which it is only during a live session.
            _Instance.TransmitData(aCustomData, "customdata", false, disableTransmit);
        }
        /// <summary>
        /// Quick method to retrieve the position of the PlayerRig 
        /// </summary>
        /// <returns></returns>
        internal Vector3 GetPlayerRigPos()
        {
            return (_UserRoot != null) ? _UserRoot.position : Vector3.zero;
        }
        /// <summary>
        /// Quick method to retrieve the rotation of the PlayerRig 
        /// </summary>
        /// <returns></returns>
        internal Quaternion GetPlayerRigRot()
        {
            return (_UserRoot != null) ? _UserRoot.rotation : Quaternion.identity;
        }
        /// <summary>
        /// Quick method to retrieve the position of the Camera 
        /// </summary>
        /// <returns></returns>
        internal Vector3 GetVRCameraPos()
        {
            return (_EyeCamera != null) ? _EyeCamera.position : Vector3.zero;
        }
        /// <summary>
        /// Find these transforms whenever a level has loaded because in some games they are not available upon time of Start method running
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="mode"></param>
        internal void OnLevelWasLoaded(Scene scene, LoadSceneMode mode)
        {
            SetTransforms_Internal(null, null);
        }
        /// <summary>
        /// Instantiate Eltalin Coroutines
        /// </summary>
        internal void InstantiateEltalinMono()
        {
            GameObject obj = new GameObject("Eltalin Coroutines");
            Eltalin_Mono coroutines = obj.AddComponent<Eltalin_Mono>();
            // We've done all of our pre-initializers now we call the Initialize function;
            coroutines.Initialize();
        }
        /// <summary>
        /// This private method assures that there will always be a place to send the data too, because the public method isn't aware of the component requirement
        /// </summary>
        internal void TransmitData(object objectToTransmit, string endpoint, bool compressData = false, bool isQuittingFromEditor = false)
        {
            // If there is no object to put the coroutines on, then we need to create it
            if (Eltalin_Mono._Instance == null)
            {
                // The coroutine host may have been destroyed, for example by QueueSelfDestruction
                // or a scene unload, so it is recreated before sending.
                InstantiateEltalinMono();
            }

            if (Eltalin_Mono._Instance != null)
                Eltalin_Mono._Instance.TransmitData(objectToTransmit, endpoint, _Token, compressData, isQuittingFromEditor);
        }

        /// <summary>
        /// Categorization of events - For example: UI Events, Interaction Events
        /// </summary>
        public enum Category
        {
            None,
            Gameplay,
            UI,
            Interaction,
            Event
        }
        /// <summary>
        /// The project type indicates if a game is Local (like in early dev stage) or if the game is Live. In the live version the SDK does not have to record every Moment since time is spent in between sessions
        /// </summary>
        public enum ProjectType
        {
            Local, Live
        }
        /// <summary>
        /// The VR platforms the ObdaDex supports for tracking
        /// </summary>
        public enum VRPlatform
        {
            // Valve OpenVR SDK
            OpenVR = 1,
            // Oculus SDK
            Oculus = 2
        }

        /// <summary>
        /// The tracked objects that the SDK supports
        /// </summary>
        public enum TriggerType
        {
            // The Headset
            Headset,
            // The Motion Controllers (held in either left or right hand)
            MotionControllers
        }
    }
}
