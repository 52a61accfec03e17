/*
 * Builds and runs a level script as an ordered list of LevelPhase steps. Derived timelines call
 * helpers such as ExecuteFunction, Wait, WaitRealtime or ImplementedAction, and each helper
 * appends a phase through NewPhase, so the order of those calls is the order of execution. Unity
 * calls Update every frame: it advances the current phase and moves on to the next whenever one
 * reports finished, and it can jump ahead to the next phase marked isTeleport. Many helpers
 * capture locals in closures: an earlier phase fills them in, for example a headset or drive
 * resolved by name, and a later phase reads them. Fields such as grabText,
 * zwischenplatzTriggerObject, wordsInScene and monitorSequences are shared by closures across
 * phases.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using NodeCanvas;
using DG.Tweening;
using Utilities.CameraEffects;
using InControl;

public class LevelTimeline : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Init uses this value to choose where flow comes from, and Update uses it to choose which
    /// pause flag to check. Normal has no explicit value, so it takes 3, one past SubScene.
    /// </summary>
    public enum LevelTypeEnum
    {
        MainScene = 0,
        Cfiszenplac = 1,
        SubScene = 2,
        Normal
    }

    /// <summary>
    /// Lets any component drive a phase through CheckComponentStatus. The phase ends once
    /// CheckStatus returns Success or Failure and keeps polling while it returns anything else.
    /// </summary>
    public interface ILevelTimelineCheckable
    {
        Status CheckStatus();
    }

    /// <summary>
    /// Static, so it applies to every timeline. When set, Init exits the Zwischenplatz at once,
    /// PrepareZwischenplatz stores its fields but adds no phases, and
    /// WaitForZwischenplatzActivation succeeds on its first poll.
    /// </summary>
    public static bool skipZwischenplatz = false;

    /// <summary>
    /// Defaults to Normal. Init reads it to pick the flow source, and Update reads it to pick the
    /// pause check.
    /// </summary>
    [HideInInspector]
    public LevelTypeEnum LevelType = LevelTypeEnum.Normal;

    /// <summary>
    /// Registry of running timelines. Restart adds this timeline only if it is absent, Stop always
    /// removes it, and OnDestroy removes it only while IsActive is true.
    /// </summary>
    public static List<LevelTimeline> Instances = new List<LevelTimeline>();
    /// <summary>
    /// Returns the first registered timeline. With an empty list the List indexer throws
    /// ArgumentOutOfRangeException. Cfiszenplac timelines borrow this instance's flow in Init.
    /// </summary>
    public static LevelTimeline Instance
    {
        get
        {
            return Instances[0];
        }
    }

    /// <summary>
    /// Stays null until the first NewPhase call, and Update does nothing while it is null. Phases
    /// run strictly in the order they were appended.
    /// </summary>
    protected List<LevelPhase> phases;
    /// <summary>
    /// Index of the phase Update is currently driving. Stop and Restart set it back to 0.
    /// </summary>
    protected int phase = 0;

    protected float time = 0;
    protected float progress = 0;
    /// <summary>
    /// Set by Update when the phase index is at or beyond phases.Count.
    /// </summary>
    protected bool finished = false;

    /// <summary>
    /// True from Restart until Stop. Init calls Restart when it is false.
    /// </summary>
    public bool IsActive { get; protected set; }

    /// <summary>
    /// Assigned in Init. Closures built by Timeshift, DisplayText, SpawnEnemy, EnemyCountBelow and
    /// others call it when their phase runs, so Init must have run by then.
    /// </summary>
    protected LevelFlowControl flow;
    /// <summary>
    /// Holds the avatar's forward direction captured at the end of Init.
    /// WaitUntilPlayerLooksAtObjectAndTeleport replaces it with the teleport target's forward and
    /// uses it to place the next pyramid in front of the player.
    /// </summary>
    Vector3 CameraRigForward;

    List<string> _moveText;
    /// <summary>
    /// Each read fetches the localized list again through ListT. ReactToPlayerNotMovement picks a
    /// random entry from it.
    /// </summary>
    List<string> moveText 
    {
        get
        {
            return LocalizationAccessHelperExtensions.ListT("LevelTimeline.01.KEEP_WALKING__KEEP_MOVING__KEEP"); 
        }
    }
    string _errorString;
    /// <summary>
    /// Fetched from localization on every read, like moveText.
    /// </summary>
    protected string ErrorString
    {
        get
        {
            return LocalizationAccessHelperExtensions.T("LevelTimeline.02.ERROR");
        }
    }


    /// <summary>
    /// Keyed by the displayed text, so two words with equal text share one key. SpawnVRTextInWorld
    /// keeps the first entry on a repeat. SpawnVRTextOnObject uses Dictionary.Add, which throws
    /// ArgumentException on a repeated key. RemoveSpawnedVRText cancels the word and drops its
    /// entry.
    /// </summary>
    Dictionary<string, MindControlWord> wordsInScene = new Dictionary<string, MindControlWord>();

    /// <summary>
    /// The most recent word shown over a pickup. WaitUntilPlayerGrabObject, PrepareZwischenplatz
    /// and LoadLevelVR write it. ExitZwishenplatzInternal and the pyramid OnDestroy handlers cancel
    /// it.
    /// </summary>
    MindControlWord grabText;
    /// <summary>
    /// Set by PrepareZwischenplatz, then deactivated by the phase that ExitZwischenplatz appends
    /// after its exit step.
    /// </summary>
    GameObject zwischenplatzObjects;
    /// <summary>
    /// Polled by WaitForZwischenplatzActivation: every entry must report UsedByPlayer before the
    /// wait succeeds.
    /// </summary>
    GunPickup[] zwischenplatzTriggerObject;
    bool nameChecked;
    bool okay;
    #endregion
    #region interactionVariables
    /// <summary>
    /// When set, the next Update ends phases one by one until it reaches a phase marked isTeleport
    /// or the last phase. It then kills all enemies and clears the flag.
    /// </summary>
    [HideInInspector]
    public bool jumpToNextTeleport = false;
    #endregion

    public virtual void Start()
    {

    }

    #region constructors
    /// <summary>
    /// Resets the index and every phase, unregisters the timeline and deactivates its GameObject.
    /// The phase list itself is kept, so a later Restart replays the same steps from the first one.
    /// </summary>
    public void Stop()
    {
        phase = 0;
        progress = 0f;
        IsActive = false;
        Instances.Remove(this);
        gameObject.SetActive(false);
        if (phases != null)
        {
            for (int i = 0; i < phases.Count; i++)
            {
                phases[i].Reset();
            }
        }
    }

    /// <summary>
    /// Reactivates the timeline from phase 0 without touching the phases. Each phase clears its own
    /// flags through Start, which calls Reset the first time Update reaches it after it was ended.
    /// </summary>
    public void Restart()
    {
        phase = 0;
        progress = 0f;
        IsActive = true;
        // The Contains check keeps a repeated Restart from registering the same timeline twice,
        // which would make Instance and the Cfiszenplac flow lookup ambiguous.
        if (Instances.Contains(this) == false)
        {
            Instances.Add(this);
        }
        gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Activates the timeline if needed, then sets up audio, the shader loading values, hand
    /// appearance and the flow reference. It ends by saving and recording the avatar's facing.
    /// </summary>
    protected virtual void Init()
    {
        if (IsActive == false)
        {
            Restart();
        }
        // The current challenge is resumed only in the ten-minute-run mode.
        if (ChallengeManager.InChallenge && VRModifiers.Instance.TenMinRun)
            ChallengeManager.Instance.GetCurrent().Resume();

        // A fade time of 0.001 s makes the background fade that follows finish almost at once.
        MonoBehaviourSingleton<AudioManager>.Instance.fadeOutTime = 0.001f;
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutBGFader();


        // On the normal path the loading progress starts at 0 and the looping ambience plays. With
        // skipZwischenplatz set, the exit runs immediately instead, with sound and with the camera
        // effect rather than an instant jump of the progress.
        if (!skipZwischenplatz)
        {
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0;
            GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0;

            // Start ZP ambience sound
            AudioSource zpAmbience = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("ZwischenplatzAmbient", null, 0.06f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceAmbience, 128, false, true, true, false);
            zpAmbience.pitch = 1.2f;
        }
        else
        {
            ExitZwishenplatzInternal(true);
        }

        MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.forceBlackSkybox = false;

        MonoBehaviourSingleton<OmniVRMainScene>.Instance.PlayerState = OmniVRMainScene.PlayerStateEnum.Superhot;


        VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
        VrTrackingSystem.Avatar.SetVisibile(true);


        // MainScene, SubScene and Normal all read the LevelFlowControl on this GameObject.
        // Cfiszenplac takes the flow of Instances[0], so another timeline with an assigned flow
        // must already be registered first.
        switch (LevelType)
        {
            case LevelTypeEnum.MainScene:
                flow = gameObject.GetComponent<LevelFlowControl>();
                break;
            case LevelTypeEnum.SubScene:
                flow = gameObject.GetComponent<LevelFlowControl>();
                break;
            case LevelTypeEnum.Normal:
                flow = gameObject.GetComponent<LevelFlowControl>();
                break;
            case LevelTypeEnum.Cfiszenplac:
                flow = LevelTimeline.Instance.flow;
                break;
        }

        // GetComponent returns null when the component is absent, and this call then throws, so
        // MainScene, SubScene and Normal timelines need a LevelFlowControl beside them.
        flow.AudioFadeInSubmasterChannel(0.5f);

        VRSaveManager.Instance.Save();

        // The facing recorded here places the first pyramid in
        // WaitUntilPlayerLooksAtObjectAndTeleport.
        CameraRigForward = VrTrackingSystem.Avatar.transform.forward;
    }

    /// <summary>
    /// Shatters every Bullet under the bullets folder with zero velocity. EnemyCountBelow calls it
    /// when its phase ends with a threshold of 1 or less.
    /// </summary>
    protected void SetGodMode(bool godMode)
    {
        // Bullets
        Bullet[] bullets = Folders.Bullets.GetComponentsInChildren<Bullet>();
        foreach (var bullet in bullets)
        {
            bullet.Shatter(Vector3.zero, true);
        }
    }
    /// <summary>
    /// Copies the world position and rotation, then hides the marker the object was moved to.
    /// </summary>
    protected void CopyPosition(Transform objectToMove, Transform targetLocation)
    {
        objectToMove.transform.position = targetLocation.position;
        objectToMove.transform.rotation = targetLocation.rotation;
        targetLocation.gameObject.SetActive(false);
    }


    /// <summary>
    /// Appends two phases. The first waits for the headset's attaching tween. The second picks an
    /// outcome: in a challenge without level selection it loads a level; otherwise, unless the
    /// drive holds the reset floppy, it teleports or reloads the highest finished level. With the
    /// reset floppy it wipes the progress keys and loads VRLaunch.
    /// </summary>
    protected void HeadsetOnTeleport(string levelName, Transform teleportTo, VRHeadset headset, DiskDrive drive)
    {
        VRHeadset activeHeadset = headset;

        DiskDrive actualDrive = null;
        // actualDrive and activeHeadset are captured locals. This OnStart fills them, and both the
        // EndCondition and the next phase read them.
        LevelPhase playerHeadsetTweenPhase = NewPhase().OnStart(delegate
        {
            // An inactive reference is swapped for the active object of the same name. The drive
            // is resolved to its live object whether or not the headset was already active.
            actualDrive = GetActual(drive);
            if (activeHeadset.gameObject.activeInHierarchy)
                return;

            var headsetObject = GameObject.Find(activeHeadset.gameObject.name);
            activeHeadset = headsetObject.GetComponent<VRHeadset>();

            GameObject diskDrive = GameObject.Find(drive.gameObject.name);
            actualDrive = diskDrive.GetComponent<DiskDrive>();
        }).
        EndCondition(delegate
        {
            // Polled on every Update until the tween on the resolved headset reports it is done.
            return activeHeadset.HasFinishedAttachingTween;
        });

        ExecuteFunction(() => 
        {
            if (ChallengeManager.InChallenge && !VRModifiers.Instance.LevelSelection())
            {
                // Only HackerRoomVR is passed on. Any other name becomes an empty string for
                // LoadLevelInternal.
                string newIfName = (levelName == "HackerRoomVR") ? (levelName) : (string.Empty);

                MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(newIfName, true, true, false);
                return;
            }
            if (!actualDrive.ResetProgressFloppy)
            {
                // repeatingGame is read from the save with a default of false. A first
                // playthrough, or any challenge, takes the teleport route; a repeat run reloads
                // instead.
                if (ChallengeManager.InChallenge || !(bool)VRSaveManager.Instance.GetValue("repeatingGame", false))
                {
                    activeHeadset.gameObject.SetActive(false);
                    VrTrackingSystem.Avatar.Head.GetComponent<Camera>().renderingPath = RenderingPath.DeferredLighting;
                    TeleportVRInternal(teleportTo);
                }
                else
                {
                    // progressRestart is set before the reload. The level to load is
                    // highestfinishedLevel, or an empty string when nothing was saved.
                    VRSaveManager.Instance.SetValue("progressRestart", true);
                    MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal((string)VRSaveManager.Instance.GetValue("highestfinishedLevel", string.Empty), true, true, true);
                }
                return;
            }

            Debug.Log("Reset everything!");
            // Clears the play count and the progress keys, and Save persists them before VRLaunch
            // is loaded.
            LevelSetupVR.CurrentLevelPlaycount = 0;
            VRSaveManager.Instance.SetValue("progressRestart", true);
            VRSaveManager.Instance.SetValue("repeatingGame", true);
            VRSaveManager.Instance.SetValue("onOfUs", false);
            VRSaveManager.Instance.SetValue("highestfinishedLevel", string.Empty);
            VRSaveManager.Instance.SetValue("finishedInHacker", false);
            VRSaveManager.Instance.Save();
            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("VRLaunch", true, true, true);


        },false);
    }

    /// <summary>
    /// Works like HeadsetOnTeleport without the drive. Inside a challenge the second phase does
    /// nothing, so the headset stays active and no teleport happens.
    /// </summary>
    protected void WaitUntilPlayerHeadsetsAndTeleport(Transform teleportTo, VRHeadset headset)
    {
        VRHeadset activeHeadset = headset;

        LevelPhase playerHeadsetTweenPhase = NewPhase().OnStart(delegate
        {
            if (activeHeadset.gameObject.activeInHierarchy)
                return;

            var headsetObject = GameObject.Find(activeHeadset.gameObject.name);
            activeHeadset = headsetObject.GetComponent<VRHeadset>();
        }).
        EndCondition(delegate
        {
            return activeHeadset.HasFinishedAttachingTween;
        });

        ExecuteFunction(() => {
            if (ChallengeManager.InChallenge)
                return;
            activeHeadset.gameObject.SetActive(false);
            VrTrackingSystem.Avatar.Head.GetComponent<Camera>().renderingPath = RenderingPath.DeferredLighting;
            TeleportVRInternal(teleportTo);
        },false);
    }

    
    

    /// <summary>
    /// Waits for the attaching tween on the active headset, then loads HackerRoomVR when that is
    /// the name given, or an empty level name otherwise.
    /// </summary>
    protected void WaitUntilPlayerHeadsetsAndLoadLevel(string levelName, VRHeadset headset)
    {
        VRHeadset activeHeadset = headset;

        LevelPhase playerHeadsetTweenPhase = 
            NewPhase().
            OnStart(delegate
            {
                if (activeHeadset.gameObject.activeInHierarchy)
                    return;

                var headsetObject = GameObject.Find(activeHeadset.gameObject.name);
                activeHeadset = headsetObject.GetComponent<VRHeadset>();
                    
            }).
            EndCondition(delegate {
                return activeHeadset.HasFinishedAttachingTween;
            });
        ExecuteFunction(() => {
            string newIfName = (levelName == "HackerRoomVR") ? (levelName) : (string.Empty);

            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(newIfName, true, true, false);
        }, false);
    }

    /// <summary>
    /// Appends five phases: an empty phase that marks the teleport; a reversed camera effect at 5x
    /// speed that also shatters held pickups; a 0.2 s realtime wait; the avatar move with the
    /// pyramid shrink; and the forward exit effect with optional sound. pyramidMarker is read in
    /// three of those phases, so callers must pass one.
    /// </summary>
    protected void TeleportVR(GameObject targetPosition, GameObject targetLookAt = null, GameObject pyramidMarker = null, bool withSound = true)
    {
        // Empty phase flagged isTeleport. Update's jumpToNextTeleport loop stops here, so a skip
        // lands at the start of this teleport sequence.
        ExecuteFunction(() => { }, true);

        ExecuteFunction(() =>
        {
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = pyramidMarker.transform.position;
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].TimeScale = 5;
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].Play(Utilities.CameraEffects.PlayMode.Reversed);
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].TimeScale = 5;
            if (VrTrackingSystem.Avatar.LeftController.CurrentPickup != null)
                VrTrackingSystem.Avatar.LeftController.CurrentPickup.Shatter(true);
            if (VrTrackingSystem.Avatar.RightController.CurrentPickup != null)
                VrTrackingSystem.Avatar.RightController.CurrentPickup.Shatter(true);
        }, false);

        WaitRealtime(0.2f);

        ExecuteFunction(() =>
        {
            Vector3 newPosition = Vector3.zero;
            Vector3 lookAtTarget = Vector3.zero;

            // Parenting the marker to the avatar keeps its world position at this moment and then
            // carries it along when the avatar moves. The marker is unparented again before it
            // shrinks.
            pyramidMarker.transform.SetParent(VrTrackingSystem.Avatar.transform);

            // Get new position data
            var target = targetPosition.transform;
            newPosition = target.position;

            // Get lookat target
            if (targetLookAt == null)
                lookAtTarget = targetPosition.transform.position + targetPosition.transform.forward;

            // Position the player using the variables from above
            Vector3 position = newPosition;
            // The avatar lands 0.25 units along the target's forward. Example: a target at the
            // origin facing (0,0,1) puts the avatar at (0,0,0.25) with lookAtTarget at (0,0,1), so
            // the look vector is (0,0,0.75) and the yaw comes out as 0.
            position += 0.25f * targetPosition.transform.forward;
            VrTrackingSystem.Avatar.transform.position = position;

            VrTrackingSystem.Avatar.LeftController.ResetState();
            VrTrackingSystem.Avatar.RightController.ResetState();

            var v3 = new Vector3(MonoBehaviourSingleton<PlayerVR>.Instance.transform.position.x, VrTrackingSystem.Avatar.transform.position.y, MonoBehaviourSingleton<PlayerVR>.Instance.transform.position.z);

            // Rotate the player in the same direction the teleporter is facing
            Vector3 euler = Quaternion.LookRotation((lookAtTarget - VrTrackingSystem.Avatar.transform.position).normalized).eulerAngles;
            euler.x = VrTrackingSystem.Avatar.transform.rotation.x;
            euler.z = VrTrackingSystem.Avatar.transform.rotation.z;
            VrTrackingSystem.Avatar.transform.rotation = Quaternion.Euler(euler);

            pyramidMarker.transform.SetParent(null);
            // SetUpdate(true) makes the 0.7 s OutExpo shrink ignore Time.timeScale. The marker is
            // destroyed when the tween completes, after the next phase has already read its
            // position.
            pyramidMarker.transform
                .DOScale(0, 0.7f)
                .SetEase(Ease.OutExpo)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    Destroy(pyramidMarker);
                });
        }, false);

        // Start lowering the pyramid loading progress
        ExecuteFunction(() =>
        {
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = pyramidMarker.transform.position;
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].TimeScale = 1;
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].Reset();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].Play();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].TimeScale = 1;

            // Add script that will fade the clip out and then destroy it
            if (withSound)
            {
                // Plays the exit sound and attaches AudioFadeOutAndDestroy, which fades it out
                // over 1.5 s.
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzExit"], null, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true).gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
            }
        }, false);
    }

    /// <summary>
    /// Compares the head's forward with the vector from head to target. Vector3.Angle returns 0 to
    /// 180 degrees. Example: with margin 15, a target 10 degrees off-axis counts as looked at, and
    /// one 20 degrees off does not.
    /// </summary>
    protected bool IsPlayerLookingAtObject(GameObject lookTarget, float margin)
    {
        Vector3 forwardPlayer = VrTrackingSystem.Avatar.Head.forward;
        Vector3 targetLook = lookTarget.transform.position - VrTrackingSystem.Avatar.Head.position;
        return (Vector3.Angle(forwardPlayer, targetLook) < margin);
    }
    
    /// <summary>
    /// Builds one phase on scaled time. It ends when either hand comes within distance of the
    /// object or when the phase timer passes timeout. In both cases a GunPickup on the object is
    /// shattered.
    /// </summary>
    protected LevelPhase WaitTillPlayerHandIsNearOrEnoughTimePassed(GameObject objectToGrab, float distance, float timeout = 3f, string audio = null)
    {
        Transform[] controllersTransforms = null;

        // This local shadows the phase index field, and the closures below read its timer.
        LevelPhase phase = NewPhase();
        phase.SetRealTime(false);

        GunPickup gunPickup = objectToGrab.GetComponent<GunPickup>();

        // Hand transforms are taken when the phase starts, not when it is built, so they refer to
        // the avatar present at run time.
        phase.OnStart(() =>
            {
                controllersTransforms = new Transform[]{
                VrTrackingSystem.Avatar.LeftHand,
                VrTrackingSystem.Avatar.RightHand};
            });

        phase.EndCondition(() =>
            {
                bool handDistanceCheck = false;
                for (int i = 0; i < controllersTransforms.Length; i++)
                {
                    // Each hand inside the radius plays the clip on its own, so both hands in
                    // range on the same frame play it twice.
                    if (Vector3.Distance(objectToGrab.transform.position, controllersTransforms[i].position) < distance)
                    {
                        if (gunPickup)
                        {
                            gunPickup.Shatter(true);
                        }

                        if (audio!=null)
                        {
                            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(audio, objectToGrab.GetComponentInChildren<Renderer>().bounds.center, 1f, null, 128, false, false, true, true);
                        }

                         handDistanceCheck = true;
                    }
                }
                
                // timer counts scaled seconds from 0, since these phases have no delay. Example:
                // with a timeout of 3, the phase ends on the first Update after 3 s of game time,
                // even if no hand came near.
                if (phase.timer > timeout)
                {
                    handDistanceCheck = true;
                    if (gunPickup)
                        gunPickup.Shatter(true);
                }

                return handDistanceCheck;
            });

        return phase;
    }

    

    /// <summary>
    /// Appends a phase that shows the GRAB word, then returns a polling phase. With an activator,
    /// the phase succeeds once that pickup is destroyed. Without one, it succeeds on a
    /// right-trigger press.
    /// </summary>
    protected LevelPhase WaitUntilPlayerGrabObject(GameObject grabTarget)
    {
        LevelPhase grabPhase;

        var sb = new StringBuilder(); sb.Append("WaitUntilPlayerGrabObject (").Append(grabTarget.name).Append(")");
        bool inited = false;
        bool playerClicked = false;
        bool loadingStarted = false;
        bool PiramidDestroyed = false;

        GunPickup PyramidActivator = grabTarget.GetComponentInChildren<GunPickup>();

        ExecuteFunction(() =>
        {
            // The word is anchored 0.1 units above the target's position.
            grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("T>GRAB", 0.5f).SetDurationMultiplier(999f).SetScale(0.6f).SetPointAndNormal(grabTarget.transform.position + Vector3.up * 0.1f, Vector3.zero);
        }, false);
        // Assigned when the phases are built, not inside a phase. It replaces any OnDestroy
        // handler the pickup already had.
        if(PyramidActivator!=null)
        PyramidActivator.OnDestroy = () =>
        {
            PiramidDestroyed = true;
            if (grabText != null)
                grabText.CancelDisplayingWord();
        };

        grabPhase = ImplementedAction(() =>
        {
            // && binds tighter than ||, so this reads as (no activator and trigger pressed) or
            // pyramid destroyed.
            if(PyramidActivator==null && VrInputSystem.GetTriggerDown(Controller.RightController) || PiramidDestroyed == true)
            {
                if (PiramidDestroyed != true && PyramidActivator != null)
                {
                    PyramidActivator.Shatter(true);
                }

                playerClicked = true;
            }
            
            if (playerClicked == false)
            {
                return Status.Running;
            }
            return Status.Success;
        }).Name(sb.ToString());

        grabPhase.OnStart(() => 
        {
            if (PyramidActivator != null)
            {
                // Pops the activator from zero to full scale over 0.5 s with an OutBack ease,
                // ignoring timeScale.
                PyramidActivator.transform.localScale = Vector3.zero;
                PyramidActivator.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
            }
            else
                Debug.Log("Pramid activator was null but the game tried to use it at the start of phase!");
        });

        return grabPhase;
    }

    /// <summary>
    /// Gaze-dwell phase. After the appear tween ends, looking within margin adds unscaled time and
    /// looking away removes it. Scale follows 1 + 0.2 × timer / 0.7, and the phase succeeds at 0.7
    /// s. Example: 0.35 s of looking gives scale 1.1; looking away for 0.2 s drops the timer to
    /// 0.15 and the scale to about 1.043.
    /// </summary>
    protected LevelPhase WaitUntilPlayerLooksAtObject(GameObject lookTarget, float margin = 15f)
    {
        LevelPhase lookPhase;

        var sb = new StringBuilder(); sb.Append("WaitUntilPlayerLooksAtObject (").Append(lookTarget.name).Append(")");

        float timer = 0f;
        float timeToTeleport = 0.7f;
        bool tweenEnded = false;
        lookPhase = ImplementedAction(() => 
        {
            if (IsPlayerLookingAtObject(lookTarget, margin))
            {
                if (tweenEnded == true)
                {
                    // Time is only counted after tweenEnded, so the pop-in tween and the dwell
                    // scaling never write the scale at the same time.
                    timer += Time.unscaledDeltaTime;
                    float targetScale = 1f + 0.2f * (timer / timeToTeleport);
                    lookTarget.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
                }

                if (timer >= timeToTeleport)
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["CyberCageOpenDoor"], lookTarget.transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true);
                    return Status.Success;
                }

                return Status.Running;
            }
            else
            {
                if (tweenEnded == true)
                {
                    timer -= Time.unscaledDeltaTime;
                    // Clamped at zero, so looking away for a long time does not bank negative time
                    // that would have to be earned back.
                    if (timer < 0f)
                        timer = 0f;
                    float targetScale = 1f + 0.2f * (timer / timeToTeleport);
                    lookTarget.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
                }
            }
                
            return Status.Running;
        });

        // The target starts at zero scale and pops to 1 over 0.5 s, playing a sound as the tween
        // starts. tweenEnded opens the dwell logic once the tween completes.
        lookPhase.OnStart(delegate
        {
            lookTarget.transform.localScale = Vector3.zero;
            lookTarget.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnStart(delegate
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], lookTarget.transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
            }).OnComplete(delegate
            {
                tweenEnded = true;
            });
        });

        return lookPhase;
    }

    protected void WaitrUntilPlayerDestroysPyramid(GameObject pyramid)
    {
        this.Wait(999f);
    }

    /// <summary>
    /// With autoSetup, the target is placed 1.5 units up and 0.5 units along CameraRigForward.
    /// After a 0.5 s realtime wait the player must grab it, not merely look at it. Then an optional
    /// spawn runs, TeleportVR follows, and CameraRigForward takes the new facing for the next
    /// placement.
    /// </summary>
    protected void WaitUntilPlayerLooksAtObjectAndTeleport(GameObject lookTarget, GameObject teleportTargetPosition, GameObject enemiesToSpawn = null, bool autoSetup = true)
    {
        if (autoSetup)
        {
            ExecuteFunction(() =>
            {
                lookTarget.transform.position = VrTrackingSystem.Avatar.transform.position + Vector3.up * 1.5f + CameraRigForward * 0.5f;
            }, false);
        }

        WaitRealtime(0.5f);

        WaitUntilPlayerGrabObject(lookTarget);

        if (enemiesToSpawn != null)
        {
            SpawnEnemy(enemiesToSpawn);
        }

        TeleportVR(teleportTargetPosition, null, lookTarget);

        ExecuteFunction(() =>
        {
            CameraRigForward = teleportTargetPosition.transform.forward;
        }, false);
    }

    /// <summary>
    /// Uses gaze dwell instead of grabbing and teleports without the exit sound. It neither moves
    /// the target nor updates CameraRigForward.
    /// </summary>
    protected void WaitUntilPlayerLooksAtObjectAndTeleportNoSound(GameObject lookTarget, GameObject teleportTargetPosition, GameObject enemiesToSpawn = null)
    {
        WaitRealtime(0.5f);

        this.WaitUntilPlayerLooksAtObject(lookTarget);

        if (enemiesToSpawn != null)
        {
            SpawnEnemy(enemiesToSpawn);
        }

        TeleportVR(teleportTargetPosition, null, lookTarget, false);
    }

    /// <summary>
    /// Always records the objects and, when no trigger array is stored yet, a one-element array.
    /// When skipping it returns before queuing anything. Otherwise it appends a phase that sets the
    /// hands, resets the loading values centred on the trigger, shows the objects and plays their
    /// sound, plus an optional phase for the trigger text.
    /// </summary>
    protected void PrepareZwischenplatz(GameObject ZwischenplatzObjects, GunPickup ZwischenplatzTriggerObject, string TextOnTriggerObject = "", bool forceCrystalHands = false)
    {
        zwischenplatzObjects = ZwischenplatzObjects;
        // An array already assigned by a PrepareZwischenplatzAndWaitForActivation overload is
        // kept, so several triggers survive this call.
        if (zwischenplatzTriggerObject == null)
        {
            zwischenplatzTriggerObject = new GunPickup[] { ZwischenplatzTriggerObject };
        }

        // The fields above are still set in this case, so ExitZwischenplatz can deactivate the
        // objects later.
        if (skipZwischenplatz)
        {
            return;
        }

        ExecuteFunction(() =>
        {
            if (forceCrystalHands)
            {
                VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
                VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands(); 
                VrTrackingSystem.Avatar.SetVisibile(true);
            }
            else
            {
                VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
                VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
                VrTrackingSystem.Avatar.SetVisibile(true);
            }

            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0;
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = ZwischenplatzTriggerObject.transform.position;
            GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0;

            // Zwischenplatz Objects
            if (ZwischenplatzObjects != null)
            {
                ZwischenplatzObjects.SetActive(true);
            }

            // Zwischenplatz Trigger Object
            if (ZwischenplatzTriggerObject.gameObject != null)
            {
                ZwischenplatzTriggerObject.gameObject.SetActive(true);
            }
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzObjectsAppear"], ZwischenplatzObjects.transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
        }, false);

        // The empty default means no text is queued for the trigger.
        if (TextOnTriggerObject != string.Empty)
        {
            ExecuteFunction(() =>
            {
                grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord(TextOnTriggerObject, 0);
                // The normal is the head position minus the renderer centre, so it points from the
                // trigger toward the player's head at the moment the phase runs.
                grabText.SetStyle(MindControlWordStyle.World).SetPointAndNormal(ZwischenplatzTriggerObject.GetComponentInChildren<Renderer>().bounds.center, -(ZwischenplatzTriggerObject.GetComponentInChildren<Renderer>().bounds.center - VrTrackingSystem.Avatar.Head.position)).SetScale(0.35f).SetDurationMultiplier(100);
            }, false);
        }
    }

    /// <summary>
    /// Polls until every stored trigger reports UsedByPlayer. An empty array succeeds on the first
    /// poll. skipZwischenplatz is read during polling, not while building.
    /// </summary>
    protected void WaitForZwischenplatzActivation()
    {
        ImplementedAction(() =>
        {
            if (skipZwischenplatz)
            {
                return Status.Success;
            }
            for (int i = 0; i < zwischenplatzTriggerObject.Length; i++)
            {
                if (!zwischenplatzTriggerObject[i].UsedByPlayer)
                {
                    return Status.Running;
                }
            }
            return Status.Success;
        });
    }

    /// <summary>
    /// Appends the exit phase and then a phase that deactivates zwischenplatzObjects, in that
    /// order.
    /// </summary>
    protected void ExitZwischenplatz(bool withSound = true, bool instant = false)
    {
        ExecuteFunction(() =>
        {
            ExitZwishenplatzInternal(withSound, instant);

        }, false);

        Deactivate(zwischenplatzObjects);
    }

    /// <summary>
    /// Restores the background and submaster audio, cancels grabText, and then either jumps the
    /// loading progress to 1 or plays the exit camera effect. It centres the effect on the head,
    /// optionally plays the fading exit sound and starts the subscene when one exists.
    /// </summary>
    void ExitZwishenplatzInternal(bool withSound = true, bool instant = false)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeIntBGFader();
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutInterfaceBG();
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeInSubmasterChannel();

        if (grabText != null)
            grabText.CancelDisplayingWord();
        if (instant == true)
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 1;
        else
        {
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].Play();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["ExitZwischenplatz"].TimeScale = 1;
        }
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = VrTrackingSystem.Avatar.Head.position;

        if (withSound)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["ZwischenplatzExit"], null, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, true, true).gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
        }
        if (MonoBehaviourSingleton<OmniVRSubScene>.Instance != null)
        {
            MonoBehaviourSingleton<OmniVRSubScene>.Instance.StartScene();
        }
    }

    /// <summary>
    /// All steps are phases, so the order below is the run order: hide pickups, prepare, show the
    /// trigger, wait for it, exit, show pickups again. The array is stored before
    /// PrepareZwischenplatz, which then keeps it.
    /// </summary>
    protected void PrepareZwischenplatzAndWaitForActivation(GameObject ZwischenplatzObjects, GunPickup ZwischenplatzTriggerObject, string TextOnTriggerObject = "", System.Action onExit = null)
    {
        // OmniVRSubScene.Instance is read while the phases are built. A missing Folders component
        // gives null, and SetPickupsVisibility then skips the toggle.
        Folders pickups = MonoBehaviourSingleton<OmniVRSubScene>.Instance.GetComponent<Folders>();

        SetPickupsVisibility(pickups, false);

        zwischenplatzTriggerObject = new GunPickup[] { ZwischenplatzTriggerObject};
        CreateReturnPyramid(ZwischenplatzObjects);
        this.PrepareZwischenplatz(ZwischenplatzObjects, ZwischenplatzTriggerObject, TextOnTriggerObject);
        Activate(ZwischenplatzTriggerObject.gameObject);
        this.WaitForZwischenplatzActivation();
        this.ExitZwischenplatz();

        SetPickupsVisibility(pickups, true);
    }

    /// <summary>
    /// Appends a phase that sets the active state of each direct child of PickupsFolder.
    /// Enumerating a Transform yields only its immediate children.
    /// </summary>
    void SetPickupsVisibility(Folders pickups, bool activation)
    {
        ExecuteFunction(() =>
        {
            if (pickups != null)
            {
                foreach (Transform child in pickups.PickupsFolder.transform)
                {
                    child.gameObject.SetActive(activation);
                }
            }
        }, false);
    }

    /// <summary>
    /// Runs immediately rather than as a phase. After the game is finished it makes sure a monitor
    /// collector exists and places the return pyramid 1.2 units up and 0.5 to the avatar's right.
    /// In challenges with level selection or a ten-minute run it adds monitors 1.8 up and 1.5
    /// ahead. Both are parented under the Zwischenplatz objects, so they hide with them.
    /// </summary>
    protected void CreateReturnPyramid(GameObject ZwischenplatzObjects)
    {
        if ((bool)VRSaveManager.Instance.GetValue("gameFinished", false))
        {
            var _monitorScreenDistributorCollector = GameObject.Find("_MonitorScreenDistributorCollector");
            if (_monitorScreenDistributorCollector == null)
            {
                UnityEngine.Object.Instantiate(MonoBehaviourSingleton<OmniVRMainScene>.Instance.MonitorCollectorPrefab);
            }

            //Instantiate the return pyramid
            var pyramidReturn = (GameObject)Resources.Load("Prefabs/ReturnPyramid");

            GameObject tPyramidReturn = Instantiate(pyramidReturn);
            tPyramidReturn.transform.position = VrTrackingSystem.Avatar.transform.position + (Vector3.up * 1.2f) + VrTrackingSystem.Avatar.transform.right * 0.5f;
            // The look point takes the pyramid's own height, so the pyramid only turns about the
            // vertical axis toward the avatar.
            tPyramidReturn.transform.LookAt(new Vector3(VrTrackingSystem.Avatar.transform.position.x, tPyramidReturn.transform.position.y, VrTrackingSystem.Avatar.transform.position.z));
            tPyramidReturn.transform.SetParent(ZwischenplatzObjects.transform);
        }

        if (ChallengeManager.InChallenge)
        {
            if (VRModifiers.Instance.LevelSelection() || VRModifiers.Instance.TenMinRun)
            {
                var monitorsPrefab = (GameObject)Resources.Load("Prefabs/ChallengeZPMonitors");

                GameObject monitors = Instantiate(monitorsPrefab);
                monitors.transform.position = VrTrackingSystem.Avatar.transform.position + new Vector3(0, 1.8f, 0) + VrTrackingSystem.Avatar.transform.forward * 1.5f;
                monitors.transform.LookAt(new Vector3(VrTrackingSystem.Avatar.transform.position.x, VrTrackingSystem.Avatar.Head.position.y, VrTrackingSystem.Avatar.transform.position.z));
                monitors.transform.SetParent(ZwischenplatzObjects.transform);
            }
        }
    }

    /// <summary>
    /// Same flow for several triggers, but each trigger's activation phase is queued before the
    /// preparation phase. Entry 0 supplies the loading epicentre and text anchor, so an empty array
    /// throws IndexOutOfRangeException while the phases are built.
    /// </summary>
    protected void PrepareZwischenplatzAndWaitForActivation(GameObject ZwischenplatzObjects, GunPickup[] ZwischenplatzTriggerObject, string TextOnTriggerObject = "", System.Action onExit = null)
    {
        Folders pickups = MonoBehaviourSingleton<OmniVRSubScene>.Instance.GetComponent<Folders>();

        SetPickupsVisibility(pickups, false);

        for (int i = 0; i < ZwischenplatzTriggerObject.Length; i++)
        {
            Activate(ZwischenplatzTriggerObject[i].gameObject);
        }

        zwischenplatzTriggerObject = ZwischenplatzTriggerObject;
        CreateReturnPyramid(ZwischenplatzObjects);
        this.PrepareZwischenplatz(ZwischenplatzObjects, ZwischenplatzTriggerObject[0], TextOnTriggerObject);
        this.WaitForZwischenplatzActivation();
        this.ExitZwischenplatz();

        SetPickupsVisibility(pickups, true);
    }

    /// <summary>
    /// Unregisters only while active; Stop has already removed a stopped timeline.
    /// </summary>
    public void OnDestroy()
    {
        if (IsActive == true)
        {
            Instances.Remove(this);
        }
    }
    #region phaseWatchingFunctions
    /// <summary>
    /// Builds the expected class name from the loaded scene name: spaces become underscores, '#' is
    /// removed and FlowControl is appended. Example: scene "Level 2#" gives "Level_2FlowControl",
    /// which matches a type named exactly that or one starting with "Level_2FlowControlVariant".
    /// GetType().ToString() includes any namespace, so namespaced types do not match.
    /// </summary>
    bool SpecialCheck()
    {
        var fullName = Application.loadedLevelName.Replace(' ', '_').Replace("#", string.Empty) + "FlowControl";
        var myName = this.GetType().ToString();

        if(fullName == myName || myName.StartsWith(fullName + "Variant"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs one Update on the current phase, then keeps advancing while the phase is finished. A
    /// finished phase is ended and the next one gets an Update on the same frame, so a chain of
    /// ExecuteFunction phases all runs within one frame until a phase needs more time.
    /// </summary>
    void Update()
    {
        // While the subscene or the Cfiszenplac is paused, no phase advances and no phase timer
        // grows.
        if (LevelType == LevelTypeEnum.SubScene && OmniVRSubScene.Pause)
            return;
        if (LevelType == LevelTypeEnum.Cfiszenplac && MonoBehaviourSingleton<Cfiszenplac>.Instance.IsPaused)
            return;


        if (phases != null)
        {
            if (phase >= phases.Count)
            {
                finished = true;
                return;
            }
            phases[phase].Update();
            if (jumpToNextTeleport == true)
            {
                // Every phase passed over still gets one Update, so its OnStart side effects run
                // during the jump. The loop stops at the last phase if no teleport mark follows.
                while (!phases[phase].isTeleport && phase < phases.Count - 1)
                {
                    phases[phase].End();
                    phase++;
                    phases[phase].Update();
                }

                // Enemies are killed after the jump, so enemies spawned by the skipped phases are
                // included.
                EvneTiaManager.CURRENT.KillAllEnemies();

                jumpToNextTeleport = false;
            }
            // The loop stops at the last index, so the final phase is never ended here. It just
            // keeps receiving Update.
            while (phases[phase].finished == true && phase < phases.Count - 1 && phase >= 0)
            {
                phases[phase].End();
                phase++;
                phases[phase].Update();
            }
        }
    }

    /// <summary>
    /// Every phase starts with duration -1. Unless an EndCondition or EndAfter changes that, it
    /// ends on the first Update that starts it.
    /// </summary>
    protected LevelPhase NewPhase()
    {
        if (phases == null)
        {
            phases = new List<LevelPhase>();
        }
        LevelPhase newPhase = new LevelPhase().SetDuration(-1);
        phases.Add(newPhase);
        return newPhase;
    }

    /// <summary>
    /// The action runs as OnStart, and the phase finishes on that same Update because duration is
    /// -1. isTeleport marks a stop point for jumpToNextTeleport.
    /// </summary>
    protected LevelPhase ExecuteFunction(Action method, bool isTeleport = false)
    {
        var sb = new StringBuilder(); sb.Append("ExecuteFunction (").Append(method.Method.Name).Append(")");
        var phase = NewPhase().OnStart(method).EndInstantly().Name(sb.ToString());
        phase.isTeleport = isTeleport;
        return phase;
    }

    /// <summary>
    /// Uses scaled time and ends on the first Update where the timer exceeds delay; the comparison
    /// is strict.
    /// </summary>
    protected LevelPhase Wait(float delay)
    {
        var sb = new StringBuilder(); sb.Append("Wait (").Append(delay).Append(")");
        return NewPhase().EndAfter(delay).SetRealTime(false).Name(sb.ToString());
    }

    /// <summary>
    /// The EndCondition replaces the duration check, while EndAfter still sets the GetProgress
    /// denominator. onPlayerDeath fires on every Update while the player is dead and the phase is
    /// unfinished. Example: with a delay of 4 and a timer of 2, progress is 0.5; with a delay of 0,
    /// any positive timer divides to infinity, clamps to 1, and the phase ends right after
    /// starting.
    /// </summary>
    protected LevelPhase WaitXSecondsOrPerformActionOnPlayerDeath(float delay, Action onPlayerDeath)
    {
        var sb = new StringBuilder(); sb.Append("WaitXSecondsOrPerformActionOnPlayerDeath (").Append(delay).Append(")");
        LevelPhase phase = NewPhase();
        phase
            .OnUpdate(() =>
            {
                if (MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsReallyDead() && onPlayerDeath != null)
                {
                    onPlayerDeath();
                }
            })
            .EndCondition(() =>
            {
                return phase.GetProgress() >= 1f;
            })
            .EndAfter(delay)
            .SetRealTime(false)
            .Name(sb.ToString());

        return phase;
    }

    /// <summary>
    /// Counts Time.unscaledDeltaTime, so the wait still elapses while the time scale is 0 or
    /// slowed.
    /// </summary>
    protected LevelPhase WaitRealtime(float delay)
    {
        var sb = new StringBuilder(); sb.Append("WaitRealtime (").Append(delay).Append(")");
        return NewPhase().EndAfter(delay).SetRealTime(true).Name(sb.ToString());
    }

    /// <summary>
    /// The name recorded on the phase lists the duration, then the amount.
    /// </summary>
    protected LevelPhase Timeshift(float duration, float amount)
    {
        var sb = new StringBuilder(); sb.Append("Timeshift (").Append(duration).Append(",").Append(amount).Append(")");
        return ExecuteFunction(() =>
        {
            flow.Timeshift(duration, amount);
        }).Name(sb.ToString());
    }

    protected MindControlWord SpawnVRTextOnObject(string text, GameObject objectToPutTextOnto)
    {
        MindControlWord grabText = null;
        var sb = new StringBuilder(); sb.Append("SpawnVRTextOnObject (").Append(text).Append(")");
        ExecuteFunction(() =>
        {
            grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord(text, 0);
            // Here the normal is the renderer centre minus the head position, which points away
            // from the player. SpawnVRTextInWorld negates the same difference.
            grabText.SetStyle(MindControlWordStyle.World).SetPointAndNormal(objectToPutTextOnto.GetComponentInChildren<Renderer>().bounds.center, objectToPutTextOnto.GetComponentInChildren<Renderer>().bounds.center - VrTrackingSystem.Avatar.Head.position).SetScale(0.35f).SetDurationMultiplier(100);

            // Dictionary.Add throws ArgumentException if a word with this text is already tracked.
            wordsInScene.Add(text, grabText);
        }, false);



        return grabText;
    }

    /// <summary>
    /// Shows a world-style word at target at scale 0.5, with its normal pointing toward the head. A
    /// repeated text keeps the first tracked word.
    /// </summary>
    protected MindControlWord SpawnVRTextInWorld(string text, Transform target)
    {
        MindControlWord grabText = null;
        var sb = new StringBuilder(); sb.Append("SpawnVRTextInWorld (").Append(text).Append(")");
        ExecuteFunction(() =>
        {
            grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord(text, 0);
            grabText.SetStyle(MindControlWordStyle.World).SetPointAndNormal(target.position, -(target.position - VrTrackingSystem.Avatar.Head.position)).SetScale(0.5f).SetDurationMultiplier(100);
            if (!wordsInScene.ContainsKey(text))
            {
                wordsInScene.Add(text, grabText);
            }
        }, false);

        return grabText;
    }

    /// <summary>
    /// Texts that are not tracked are ignored, so a second removal of the same text does nothing.
    /// </summary>
    protected void RemoveSpawnedVRText(string textToRemove)
    {
        ExecuteFunction(() =>
        {
            if (wordsInScene.ContainsKey(textToRemove))
            {
                wordsInScene[textToRemove].CancelDisplayingWord();
                wordsInScene.Remove(textToRemove);
            }
        }, false);
    }

    /// <summary>
    /// Shows a full-frontal word that is not added to wordsInScene, so RemoveSpawnedVRText cannot
    /// cancel it.
    /// </summary>
    protected void SpawnVRTextInFront(string text)
    {
        MindControlWord grabText = null;
        var sb = new StringBuilder(); sb.Append("SpawnTextVRInFront (").Append(text).Append(")");
        ExecuteFunction(() =>
        {
            grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord(text, 0);
            grabText.SetStyle(MindControlWordStyle.FullFrontal);
        }, false);
    }

    /// <summary>
    /// Shows the overlay only outside challenges or in the challenge with ID 121. In any other
    /// challenge an empty phase that ends at once is added instead, so callers still get a phase to
    /// chain on.
    /// </summary>
    protected LevelPhase DisplayText(String text, float delay = 0.4f, bool silent = false)
    {
        var sb = new StringBuilder(); sb.Append("DisplayText (").Append(text).Append(",").Append(delay).Append(")");
        if(GameplayModifiers.CurrentChallenge == null || (GameplayModifiers.CurrentChallenge != null && GameplayModifiers.CurrentChallenge.ID == 121))
            return ExecuteFunction(() =>
            {
                flow.DisplayOverlayText(text, delay, silent);
            }).Name(sb.ToString());
        else
            return NewPhase().EndInstantly();
    }

    /// <summary>
    /// A missing ObjectTransformerDistributor is ignored, but object_transformer itself must be
    /// non-null when the phase runs.
    /// </summary>
    protected LevelPhase PlayObjectTransformers(GameObject object_transformer)
    {
        var sb = new StringBuilder(); sb.Append("ActivateObjectTransformers (").Append((object_transformer != null)).Append(")");
        return ExecuteFunction(() =>
        {
            ObjectTransformerDistributor transformerdistribitor = object_transformer.GetComponent<ObjectTransformerDistributor>();
            if (transformerdistribitor != null)
            {
                transformerdistribitor.Play();
            }
        }).Name(sb.ToString());

    }

    protected LevelPhase PlayObjectTransformersReversed(GameObject object_transformer)
    {
        var sb = new StringBuilder(); sb.Append("ActivateObjectTransformersReversed (").Append(object_transformer != null).Append(")");
        return ExecuteFunction(() =>
        {
            ObjectTransformerDistributor transformerdistribitor = object_transformer.GetComponent<ObjectTransformerDistributor>();
            if (transformerdistribitor != null)
            {
                transformerdistribitor.PlayReversed();
            }
        }).Name(sb.ToString());
    }
    protected LevelPhase PlayAnimationOnObject (GameObject objectToPlay)
    {
        var sb = new StringBuilder(); sb.Append("PlayAnimationOnObject (").Append(objectToPlay != null).Append(")");
        return ExecuteFunction(() =>
        {
            flow.PlayAnimationOnObject(objectToPlay);
        }).Name(sb.ToString());
    }
    protected LevelPhase PlayObjectTransformer(ObjectTransformer objectToPlay)
    {
        var sb = new StringBuilder(); sb.Append("PlayObjectTransformer (").Append(objectToPlay != null).Append(")");
        return ExecuteFunction(() =>
        {
            objectToPlay.Play();
        }).Name(sb.ToString());
    }
    protected LevelPhase PlayObjectTransformerReversed (ObjectTransformer objectToPlay)
    {
        var sb = new StringBuilder(); sb.Append("PlayObjectTransformerReversed (").Append(objectToPlay != null).Append(")");
        return ExecuteFunction(() =>
        {
            objectToPlay.PlayReversed();
        }).Name(sb.ToString());
    }
    /// <summary>
    /// Returns null for null, and the same component when its GameObject is active in the
    /// hierarchy. Otherwise GameObject.Find looks up an active object with the same name and takes
    /// its component of the same type, so such an object must exist when this runs.
    /// </summary>
    public static T GetActual<T>(T desired) where T : UnityEngine.Component
    {
        T actualObject = null;

        if (desired == null)
            return actualObject;

        if (desired.gameObject.activeInHierarchy)
        {
            actualObject = desired;
        }
        else
        {
            var o = GameObject.Find(desired.gameObject.name);
            actualObject = o.GetComponent<T>();
        }
        return actualObject;
    }

    /// <summary>
    /// Switches the resolved screen to distributorName. If a follow-up name is given, it switches
    /// again when the new distributor finishes. Any sequence stored for the screen's textcanvasID
    /// is marked finished and its words cancelled. Last, it plays a message sound at the screen.
    /// </summary>
    protected LevelPhase SwitchMonitorScreen(MonitorScreenDistributorSwitcher screenSwitcher, string distributorName, string distributorNameOnFinish = "")
    {
        
        var sb = new StringBuilder(); sb.Append("SwitchMonitorScreen (").Append((screenSwitcher != null)).Append(",").Append(distributorName).Append(")");
        return ExecuteFunction(() =>
        {
            MonitorScreenDistributorSwitcher actualScreenSwitcher = GetActual(screenSwitcher);

            var newDistributor = actualScreenSwitcher.SwitchDistributor(distributorName);
            if (distributorNameOnFinish != string.Empty && newDistributor != null)
            {
                // The handler is added each time the phase runs, so every run of this phase adds
                // one more follow-up switch to that distributor.
                newDistributor.OnFinish += () =>
                {
                    actualScreenSwitcher.SwitchDistributor(distributorNameOnFinish);
                };
            }

            if (monitorSequences.Count > actualScreenSwitcher.textcanvasID - 1 && monitorSequences[actualScreenSwitcher.textcanvasID] != null)
            {
                monitorSequences[actualScreenSwitcher.textcanvasID].finished = true;
                for (int i=0; i<monitorSequences[actualScreenSwitcher.textcanvasID].words.Count; ++i)
                {
                    monitorSequences[actualScreenSwitcher.textcanvasID].words[i].CancelDisplayingWord();
                }
            }

            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("HackerRoomOnScreenMessage", new Vector3?(actualScreenSwitcher.transform.position), 0.2f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 2, false, false, true, true);
        }).Name(sb.ToString()); ;
    }

    protected LevelPhase SwitchLights(LightsSwitcher lightsSwitcher, LightsSwitcher.SwiatelkoState state)
    {
        var sb = new StringBuilder(); sb.Append("SwitchLights (").Append((lightsSwitcher != null)).Append(",").Append(state).Append(")");
        return ExecuteFunction(() =>
        {
            // Resolves the live switcher by name when the given one is inactive, then applies the
            // state.
            LightsSwitcher actualLightsSwitcher = GetActual(lightsSwitcher);
            actualLightsSwitcher.setModemState(state);
        }).Name(sb.ToString()); ;
    }

    protected LevelPhase SwitchVertexRippleFromFloppy(RippleSwitcher rippleSwitcher, SUPERHOTFloppy floppyDesired)
    {
        var sb = new StringBuilder(); sb.Append("SwitchVertexRippleFromFloppy (").Append(rippleSwitcher != null).Append(",").Append(floppyDesired != null).Append(")");
        return ExecuteFunction(() =>
        {
            RippleSwitcher actualRippleSwitcher = GetActual(rippleSwitcher);
            SUPERHOTFloppy floppy = GetActual(floppyDesired);

            // A null floppy clears the ripple. Otherwise the ripple follows the resolved floppy's
            // disk object.
            if (floppyDesired != null)
            {
                actualRippleSwitcher.setRipple(floppy.DiskItself.gameObject);
            }
            else
            {
                actualRippleSwitcher.setRipple(null);
            }
        }).Name(sb.ToString()); ;
    }

    /// <summary>
    /// Appends a phase that calls DestroyBullet on every bullet under the bullets folder, where
    /// SetGodMode shatters them immediately.
    /// </summary>
    protected void DestroyBlackStuff()
    {
        ExecuteFunction(() =>
        {
            Bullet[] bullets = Folders.Bullets.GetComponentsInChildren<Bullet>();
            foreach (var bullet in bullets)
            {
                bullet.DestroyBullet();
            }
        }, false);
    }

    /// <summary>
    /// Queued as a phase. The player is moved only when the newly active room has a teleport
    /// marker.
    /// </summary>
    public void SwitchActiveHackerroomInternal(HackerFlows hackerId)
    {
        ExecuteFunction(() =>
        {
            HackerRoomManager.Instance.SwitchActiveRoom(hackerId);
            if (HackerRoomManager.Instance.CurrentRoom.TeleportMarker != null)
            {
                TeleportVRInternal(HackerRoomManager.Instance.CurrentRoom.TeleportMarker.transform);
            }
        }, false);
    }

    /// <summary>
    /// Moves and turns the avatar at once, without any phase. The yaw follows target.forward.
    /// Example: a target facing (1,0,0) gives a look vector along +x and a yaw of 90 degrees.
    /// </summary>
    protected void TeleportVRInternal(Transform target)
    {
        // Get new position data
        var newPosition = target.position;
        var lookAtTarget = Vector3.zero;

        lookAtTarget = target.position + target.forward;

        // Change the position
        VrTrackingSystem.Avatar.transform.position = newPosition;

        // Remap the player position
        var v3 = new Vector3(MonoBehaviourSingleton<PlayerVR>.Instance.transform.position.x, VrTrackingSystem.Avatar.transform.position.y, MonoBehaviourSingleton<PlayerVR>.Instance.transform.position.z);

        // Rotate the player in the same direction the teleporter is facing
        var euler = Quaternion.LookRotation((lookAtTarget - VrTrackingSystem.Avatar.transform.position).normalized).eulerAngles;
        euler.x = VrTrackingSystem.Avatar.transform.rotation.x;
        euler.z = VrTrackingSystem.Avatar.transform.rotation.z;
        VrTrackingSystem.Avatar.transform.rotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// Wraps a polling function as the phase's end condition, so it is called once per Update,
    /// before any onUpdate. Success and Failure both end the phase with no difference afterwards;
    /// Running keeps it going.
    /// </summary>
    protected LevelPhase ImplementedAction(Func<Status> method)
    {
        var sb = new StringBuilder(); sb.Append("ImplementedAction (").Append(method.Method.Name).Append(")");
        return NewPhase().EndCondition(delegate
        {
            Status status = method();
            return status == Status.Success || status == Status.Failure;
        }).Name(sb.ToString()); ;
    }

    /// <summary>
    /// Ends when the flow's enemy count, spawners included, falls below the threshold and every
    /// enemy has spawned. Example: a threshold of 1 waits for zero enemies; because that threshold
    /// is 1 or less, all bullets shatter as the phase ends.
    /// </summary>
    protected LevelPhase EnemyCountBelow(int enemyCount)
    {
        var sb = new StringBuilder(); sb.Append("EnemyCountBelow (").Append(enemyCount).Append(")");
        return NewPhase().EndCondition(delegate
        {
            return (flow.GetCurrentEnemyCountWithSpawners() < enemyCount) && EvneTiaManager.CURRENT.AreAllSpawned();
        }).Name(sb.ToString()).OnEnd(delegate
        {
            if (enemyCount <= 1)
            {
                SetGodMode(true);
            }
        });
    }

    /// <summary>
    /// Same count test as EnemyCountBelow, but it does not wait for spawning to complete and has no
    /// end action.
    /// </summary>
    protected LevelPhase EnemyCountBelowWithSpawners(int enemyCount)
    {
        var sb = new StringBuilder(); sb.Append("EnemyCountBelowWithSpawners (").Append(enemyCount).Append(")");
        return NewPhase().EndCondition(delegate
        {
            return flow.GetCurrentEnemyCountWithSpawners() < enemyCount;
        }).Name(sb.ToString());
    }

    /// <summary>
    /// The comparison is strict. Example: a threshold of 5 ends on the sixth kill counted in
    /// LevelSetupVR.CurrentGameKills.
    /// </summary>
    protected LevelPhase WaitUntilPlayerKillEnoughEnemies(int enemyCount)
    {
        var sb = new StringBuilder(); sb.Append("WaitUntilPlayerKillEnoughEnemies (").Append(enemyCount).Append(")");
        return NewPhase().EndCondition(delegate
        {
            return LevelSetupVR.CurrentGameKills > enemyCount;
        }).Name(sb.ToString()); ;
    }

    /// <summary>
    /// The spawn runs as OnStart and the phase ends on that Update, because duration stays at -1.
    /// </summary>
    protected LevelPhase SpawnEnemy(GameObject enemy)
    {
        var sb = new StringBuilder(); sb.Append("SpawnEnemy (").Append(enemy != null ? enemy.name : "null").Append(")");
        return NewPhase().OnStart(delegate
        {
            flow.SpawnEnemy(enemy);
        }).Name(sb.ToString()); ;
    }

    /// <summary>
    /// Runs immediately rather than as a phase. It plays every TextComponent returned by
    /// GetComponentsInChildren, which by default skips inactive children.
    /// </summary>
    protected void RunTextGroup(GameObject go)
    {
        foreach (var tc in go.GetComponentsInChildren<TextComponent>())
        {
            tc.Play();
        }
    }

    /// <summary>
    /// The method group binds to flow when this is called, so Init must have assigned flow before
    /// the phases are built.
    /// </summary>
    protected LevelPhase WaitForLevelLoad()
    {
        return ImplementedAction(flow.IsLevelLoaded);
    }

    protected LevelPhase DebugPhase(string message)
    {
        return ExecuteFunction(() =>
        {
            Debug.Log(message);
        },false).Name(message);
    }

    /// <summary>
    /// A null object is tolerated; the name recorded on the phase is then empty.
    /// </summary>
    protected LevelPhase Activate(GameObject g)
    {
        var sb = new StringBuilder(); sb.Append("Activate (").Append(g == null ? null : g.name).Append(")");
        return ExecuteFunction(delegate
        {
            if (g != null)
                g.SetActive(true);
        }).Name(sb.ToString());
    }

    /// <summary>
    /// LevelToLoad is read for the phase name at build time, not when the phase runs. All
    /// TextComponents are stopped before the unload.
    /// </summary>
    protected LevelPhase UnloadSubLevel()
    {
        var sb = new StringBuilder(); sb.Append("UnloadSubLevel (").Append(MonoBehaviourSingleton<OmniVRMainScene>.Instance.LevelToLoad).Append(")");
        return ExecuteFunction(() =>
        {
            // Stop any lingering text
            foreach (var tc in UnityEngine.Object.FindObjectsOfType<TextComponent>())
                tc.Stop();
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.Unloadlevel();
        }).Name(sb.ToString());
    }

    protected LevelPhase LoadSubLevel()
    {
        var sb = new StringBuilder(); sb.Append("LoadSubLevel (").Append(MonoBehaviourSingleton<OmniVRMainScene>.Instance.LevelToLoad).Append(")");
        return ExecuteFunction(delegate
        {
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.LoadLevel();
        }).Name(sb.ToString());
    }

    /// <summary>
    /// Sets LevelToLoad when the phase runs, then loads it.
    /// </summary>
    protected LevelPhase LoadSubLevel(string levelName)
    {
        var sb = new StringBuilder(); sb.Append("LoadSubLevel (").Append(levelName).Append(")");
        return ExecuteFunction(delegate
        {
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.LevelToLoad = levelName;
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.LoadLevel();
        }).Name(sb.ToString());
    }

    protected LevelPhase WaitForSubSceneLoad()
    {
        // Like WaitForLevelLoad, the method group binds to flow while the phases are built.
        return ImplementedAction(new Func<Status>(flow.IsSubSceneLoaded));
    }

    /// <summary>
    /// Activates the named Cfiszenplac timeline, then moves the player there, in that order.
    /// </summary>
    protected LevelPhase ActivateCfiszenplac(string flowName)
    {
        var sb = new StringBuilder(); sb.Append("ActivateCfiszenplac (").Append(flowName).Append(")");
        return ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<Cfiszenplac>.Instance.ActivateTimeline(flowName);
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.MovePlayerToCfiszenplac();
        }).Name(sb.ToString());
    }

    protected LevelPhase LoadCfiszenplacItems()
    {
        return ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<Cfiszenplac>.Instance.LoadItems();
        }).Name("Load Cfiszenplac");
    }

    protected void TurnMindWaveOn()
    {
        ExecuteFunction(() =>
        {
            MindDeathWaveSystem.SetActive(true);
        }, false);
    }
    
    /// <summary>
    /// The returned phase never ends. After the load request it keeps returning Running, and
    /// loadingStarted guarantees LoadLevelInternal is called only once. The GRAB word is shown
    /// only where there is a PyramidActivator.
    /// </summary>
    protected LevelPhase LoadLevelVR(string levelName, GunPickup PyramidActivator = null)
    {
        // These flags are captured per call, so each LoadLevelVR phase keeps its own state.
        var sb = new StringBuilder(); sb.Append("LoadLevelVR (").Append(levelName).Append(")");
        bool inited = false;
        bool playerClicked = false;
        bool loadingStarted = false;
        bool PiramidDestroyed = false;

        ExecuteFunction(() =>
        {
            if (PyramidActivator != null)
            grabText = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("T>GRAB", 0.5f).SetDurationMultiplier(999f).SetScale(0.6f).SetPointAndNormal(PyramidActivator.gameObject.transform.position + Vector3.up * 0.1f, Vector3.zero);
        }, false);
        if(PyramidActivator!=null)
            PyramidActivator.OnDestroy = () =>
            {
                PiramidDestroyed = true;
                if(grabText!=null)
                grabText.CancelDisplayingWord();
            };

        return ImplementedAction(() =>
        {
            // Both controllers are reset on every poll while this phase is current.
            VrTrackingSystem.Avatar.LeftController.ResetState();
            VrTrackingSystem.Avatar.RightController.ResetState();

            // While the player is dying, nothing else is checked and the load waits.
            if ((MonoBehaviourSingleton<PlayerActionsBase>.Instance as PlayerActionsVR).IsDying)
            {
                return Status.Running;
            }

            if (inited == false)
            {
                inited = true;
            }

            if (playerClicked == false)
            {
                // A pickup taken by the player, a right-trigger press when there is no activator,
                // or a destroyed pyramid each count as the click.
                if (PyramidActivator != null && PyramidActivator.PickedByPlayer || ((PyramidActivator == null && VrInputSystem.GetTriggerDown(Controller.RightController)) || PiramidDestroyed == true))
                {
                    if (PiramidDestroyed != true && PyramidActivator != null)
                    {
                        PyramidActivator.Shatter(true);
                    }

                    playerClicked = true;
                    // Forcing the time scale to 1 keeps the rest of the sequence at normal speed
                    // after the click.
                    TimeControl.forcedTimeScale = 1f;
                }
            }

            if (playerClicked == false || loadingStarted == true)
            {
                return Status.Running;
            }

            loadingStarted = true;

            if (grabText != null)
            grabText.CancelDisplayingWord();

            string newIfName = (levelName == "HackerRoomVR") ? (levelName) : (string.Empty);

            // The current challenge is told the level finished before the load request.
            if (ChallengeManager.InChallenge)
                ChallengeManager.Instance.GetCurrent().LevelFinish();

            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(newIfName, false, true);

            return Status.Running;
        }).Name(sb.ToString()); ;
    }

    /// <summary>
    /// Queued as a phase, so the challenge stops at this point of the sequence, and only when a
    /// challenge is running.
    /// </summary>
    protected void StopSpeedrunChallenge()
    {
        ExecuteFunction(() =>
        {
            if (ChallengeManager.InChallenge)
                ChallengeManager.Instance.GetCurrent().Stop();
        }, false);
    }

    protected LevelPhase JumpToCfiszenplac(string flowName)
    {
        var sb = new StringBuilder(); sb.Append("JumpToCfiszenplac (").Append(flowName).Append(")");
        return ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.SuperHotSubLevelEnding(flowName);
        }).Name(sb.ToString());
    }

    /// <summary>
    /// textGroup.name is read while the phases are built, so a null group throws there.
    /// </summary>
    protected LevelPhase DisplayTextGroup(GameObject textGroup)
    {
        var sb = new StringBuilder(); sb.Append("DisplayTextGroup (").Append(textGroup.name).Append(")");
        return ExecuteFunction(() =>
        {
            this.RunTextGroup(textGroup);

        }).Name(sb.ToString());
    }

    /// <summary>
    /// A null object is tolerated, as in Activate.
    /// </summary>
    protected LevelPhase Deactivate(GameObject g)
    {
        var sb = new StringBuilder(); sb.Append("Deactivate (").Append(g == null ? null : g.name).Append(")");
        return ExecuteFunction(() =>
        {
            if (g != null)
                g.SetActive(false);
        }).Name(sb.ToString());
    }

    /// <summary>
    /// Plays the named camera effect when the phase runs.
    /// </summary>
    protected LevelPhase Interpolator(string interpolatorName)
    {
        var sb = new StringBuilder(); sb.Append("Interpolator: ").Append(interpolatorName);
        return ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<CameraEffectsManager>.Instance[interpolatorName].Play();
        }).Name(sb.ToString());
    }

    /// <summary>
    /// Stops the named effect, then resets it, in that order.
    /// </summary>
    protected LevelPhase StopAndResetInterpolator(string interpolatorName)
    {
        var sb = new StringBuilder(); sb.Append("Stop and reset interpolator: ").Append(interpolatorName);
        return ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<CameraEffectsManager>.Instance[interpolatorName].Stop();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance[interpolatorName].Reset();
        }).Name(sb.ToString());
    }

    protected LevelPhase ConsoleCommand(string consoleCommand)
    {
        return new LevelPhase().EndInstantly();
    }

    protected LevelPhase RequestTutorialMessage(string Message, string RequiredPlayerKnowledge, float OptionalTimeout = 0f, float Delay = 0f)
    {
        var sb = new StringBuilder(); sb.Append("RequestTutorialMessage: ").Append(Message);
        return ExecuteFunction(() =>
        {
            TutorialManager.CURRENT.RequestTutorialMessage(Message, RequiredPlayerKnowledge, OptionalTimeout, Delay);
        }).Name(sb.ToString());
    }

    /// <summary>
    /// component.GetType() is evaluated for the phase name at build time, so the component must be
    /// non-null then.
    /// </summary>
    protected LevelPhase CheckComponentStatus(ILevelTimelineCheckable component)
    {
        var sb = new StringBuilder(); sb.Append("Check Status: ").Append(component.GetType());
        return ImplementedAction(delegate
        {
            return component.CheckStatus();
        }).Name(sb.ToString());
    }

    /// <summary>
    /// Ends on the first Update where the text manager reports no text on screen.
    /// </summary>
    protected LevelPhase WaitUntilNoTextOnScreen()
    {
        var sb = new StringBuilder(); sb.Append("WaitUntilNoTextOnScreen");
        return NewPhase().EndCondition(delegate
        {
            return TextManager.THIS.IsClean();
        }).Name(sb.ToString());
    }

    /// <summary>
    /// Shared by every ReactToPlayerMovement phase of this timeline and never reset, so the intro
    /// text shows at most once.
    /// </summary>
    bool playerMovementIntroDisplayed = false;
    /// <summary>
    /// Realtime phase lasting timeout. Past 45% of it, the wait text shows once. Any nonzero stick
    /// value summed over all devices plays a glitch sound and a static punch, at most once per 0.5
    /// s. Example: a timeout of 10 shows the text after 4.5 s.
    /// </summary>
    protected LevelPhase ReactToPlayerMovement(float timeout)
    {
        var sb = new StringBuilder(); sb.Append("ReactToPlayerMovement: ").Append(timeout);
        var phase = NewPhase();
        phase
            .OnUpdate(() =>
            {
                if(!playerMovementIntroDisplayed && phase.GetProgress() > 0.45f)
                {
                    TextManager.DisplayQuick(LocalizationAccessHelperExtensions.T("LevelTimeline.03.WAIT_FOR_THE_SIGNAL"), 0.4f);
                    playerMovementIntroDisplayed = true;
                }

                float hInput = 0;
                float vInput = 0;
                float hInputRight = 0;
                float vInputRight = 0;
                for (int i = 0; i < InputManager.Devices.Count; ++i)
                {
                    InputDevice device = InputManager.Devices[i];
                    hInput += device.LeftStickX;
                    hInputRight += device.RightStickX;

                    vInput += device.LeftStickY;
                    vInputRight += device.RightStickY;
                }
                if (Mathf.Abs(hInput) > 0 || Mathf.Abs(vInput) > 0 || Mathf.Abs(hInputRight) > 0 || Mathf.Abs(vInputRight) > 0)
                {
                    // afterMoveCooldown starts at 0.2 and is shared, so the first reaction comes
                    // only after it has run down, and each reaction resets it to 0.5 s.
                    if (afterMoveCooldown <= 0)
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Glitch_0"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, false, true);
                        MonoBehaviourSingleton<CameraEffectsManager>.Instance["StaticPunch"].Play();
                        afterMoveCooldown = 0.5f;
                        reactionCounter++;
                    }
                }
                // The cooldown drops every Update, input or not, so it may go well below zero
                // between reactions.
                afterMoveCooldown -= Time.unscaledDeltaTime;
            })
            .EndAfter(timeout)
            .Name(sb.ToString())
            .SetRealTime(true)
            ;
        return phase;
    }

    /// <summary>
    /// Scaled-time phase of length timeout that nags the player to move. It tracks time spent still
    /// and time since the last notification in unscaled seconds. A random localized line shows when
    /// movement stops, or after 1.5 s of stillness past the last move, at most once every 0.9 s.
    /// </summary>
    protected LevelPhase ReactToPlayerNotMovement(float timeout)
    {
        var sb = new StringBuilder(); sb.Append("ReactToPlayerNotMovement: ").Append(timeout);
        return NewPhase().OnUpdate(delegate
        {
            float hInput = 0;
            float vInput = 0;
            float hInputRight = 0;
            float vInputRight = 0;
            for (int i = 0; i < InputManager.Devices.Count; ++i)
            {
                InputDevice device = InputManager.Devices[i];
                hInput += device.LeftStickX;
                hInputRight += device.RightStickX;

                vInput += device.LeftStickY;
                vInputRight += device.RightStickY;
            }
            // The previous value lets the check below detect the frame when the player switches
            // from moving to still.
            notMovingTimerOld = notMovingTimer;
            timeSinceLastNotification += Time.unscaledDeltaTime;
            if (MonoBehaviourSingleton<PlayerControllerBase>.Instance.LastFrameMovement.magnitude > 0)
            {
                notMovingTimer = 0;
                // A zero lastMoveTime means the first movement seen, which also resets the
                // notification timer.
                if (lastMoveTime == 0)
                {
                    timeSinceLastNotification = 0;
                }
                lastMoveTime = Time.realtimeSinceStartup;
            }
            else
            {
                notMovingTimer += Time.unscaledDeltaTime;
                lastNotMoveTime = Time.realtimeSinceStartup;
            }
            // Example: a player who moves and then stops gets notMovingTimer above 0 on the next
            // frame while the old value is still 0, so a line shows if more than 0.9 s passed
            // since the last one. Afterwards the stillness branch re-fires each time
            // lastNotMoveTime runs 1.5 s past lastMoveTime.
            if ((notMovingTimerOld == 0 && notMovingTimer > 0) || (lastNotMoveTime > (lastMoveTime + 1.5f)))
            {
                if (timeSinceLastNotification > 0.9f)
                {
                    if (moveText.Count > 0)
                        TextManager.DisplayQuick(moveText[UnityEngine.Random.Range(0, moveText.Count)], 0.4f);
                    timeSinceLastNotification = 0;
                    // Both timestamps are set to now, so the 1.5 s stillness window starts again
                    // after each notification.
                    lastMoveTime = Time.realtimeSinceStartup;
                    lastNotMoveTime = Time.realtimeSinceStartup;
                }
            }
        }).EndAfter(timeout).Name(sb.ToString()).SetRealTime(false);
    }


    /// <summary>
    /// With the default duration of -1, GetProgress divides a positive timer by -1 and clamps it to
    /// 0, so this phase ends on the player's real death unless the caller chains EndAfter.
    /// </summary>
    protected LevelPhase WaitUntilPlayerReallyDies()
    {
        LevelPhase phase = NewPhase();
        phase
            .OnStart(delegate
            {
            })
            .EndCondition(delegate
            {
                return flow.IsPlayerReallyDead() || (phase.GetProgress() >= 1f);
            });
        return phase;
    }

    

    int reactionCounter = 0;
    float afterMoveCooldown = 0.2f;

    /// <summary>
    /// Starts at -2, so the first notification needs about 2.9 s of accumulated time before the 0.9
    /// s threshold is passed.
    /// </summary>
    float timeSinceLastNotification = -2;

    float notMovingTimer = 0;
    float notMovingTimerOld = 0;

    float lastMoveTime = 0;
    float lastNotMoveTime = 0;

    BlitRenderTexture blitRenderTexture;
    UnityEngine.Object[] screenshots;
    /// <summary>
    /// Starts at -1, so the first ShowNextScreenshot selects index 0.
    /// </summary>
    int currentScreenshotID = -1;

    /// <summary>
    /// Loads every asset under the given Resources folder and caches the blit effect. It returns
    /// the asset count and leaves the current index unchanged.
    /// </summary>
    protected int PrepareScreenshots(string folderName)
    {
        screenshots = Resources.LoadAll(folderName);
        blitRenderTexture = QualityEffectReferencer.Instance.BlitRenderTextureEffect as BlitRenderTexture;

        return screenshots.Length;
    }
    /// <summary>
    /// Enables the blit and advances the index immediately, while the phases are built. Past the
    /// end it returns null, and the index keeps growing on later calls. With autoProgress it also
    /// queues a phase that shows the texture with fade and static effects, then a realtime wait of
    /// delay.
    /// </summary>
    protected Texture ShowNextScreenshot(string text, bool autoProgress = false, float delay = 0.1f, float clickDelay = -1f)
    {
        blitRenderTexture.enabled = true;
        Texture currentScreenshot = null;
        currentScreenshotID++;

        if(currentScreenshotID > screenshots.Length - 1)
        {
            return null;
        }

        // The (Texture) cast throws InvalidCastException if the folder holds an asset that is not
        // a texture.
        currentScreenshot = (Texture)screenshots[currentScreenshotID];

        if (autoProgress)
        {
            ExecuteFunction(() =>
        {
                if (currentScreenshot != null)
                {
                    blitRenderTexture.SrcTexture = currentScreenshot;
                    MonoBehaviourSingleton<CameraEffectsManager>.Instance["ScreenshotFade"].Play();

                    MonoBehaviourSingleton<CameraEffectsManager>.Instance["StaticPunchWithoutFade"].Reset();
                    MonoBehaviourSingleton<CameraEffectsManager>.Instance["StaticPunchWithoutFade"].Play();
                }
                else
                    blitRenderTexture.SrcTexture = null;
        },false);
            WaitRealtime(delay);
        }
        return currentScreenshot;
    }

    /// <summary>
    /// Returns the texture at the current index without advancing it, or null once the index is
    /// past the end.
    /// </summary>
    protected Texture ShowCurrentScreenshot(string text, bool withFade = true, float clickDelay = -1f)
    {
        if (currentScreenshotID > screenshots.Length - 1)
        {
            return null;
        }

        Texture currentScreenshot = (Texture)screenshots[currentScreenshotID];

        return currentScreenshot;
    }

    protected void Punch()
    {
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["RedTextPunch"].Play();
        },false);
    }

    /// <summary>
    /// Appends the StaticPunch effect phase, then a glitch sound phase, which run on the same
    /// frame.
    /// </summary>
    protected void StaticPunch()
    {
        Interpolator("StaticPunch");

        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/R_Glitch_0"], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true, false, false, true);
        }, false);
    }
    #endregion

    //FLOPPY DISKETTES
    #region Functions related to floppy drive, headset VFX and Floppy Diskettes

    protected void WaitUntilPlayerInsertsDiskIntoDrive(SUPERHOTFloppy floppy, DiskDrive drive, bool wsysaczIsActive = false)
    {

        // Appends five phases: resolve the drive and floppy, activate the drive and show the
        // floppy, wait for a pick-up or a special drive, set the suction disk's active state, then
        // wait until the drive reports the floppy loaded.
        DiskDrive actualDrive = null;
        SUPERHOTFloppy actualFloppy = null;

        ExecuteFunction(() =>
        {
            
            if (drive.gameObject.activeInHierarchy)
            {
                actualDrive = drive;
            }
            else
            {
                var o = GameObject.Find(drive.gameObject.name);
                actualDrive = o.GetComponent<DiskDrive>();
            }
            actualFloppy = GetActual(floppy);
        },false);

        ExecuteFunction(() =>
        {
            actualDrive.Activate();

            floppy.gameObject.SetActive(true);
        },false);
        
        
        ImplementedAction(() =>
        {
            // The wait ends when the floppy is picked up, or at once when the drive has a
            // challenge name or holds the reset floppy.
            return (actualFloppy.DiskItself.PickedByPlayer == false && actualDrive.ChallengeName == string.Empty && actualDrive.ResetProgressFloppy == false) ? (Status.Running) : (Status.Success);
        });

        ExecuteFunction(() =>
        {
            // The disk object is looked up by name when the phase runs. If no active object has
            // that name, nothing changes.
            GameObject playerWysyskacz = GameObject.Find("Dyskietka Wysysacz Zielony Prefab");
            if (playerWysyskacz != null)
                playerWysyskacz.SetActive(wsysaczIsActive);
        }, false);

        ImplementedAction(() =>
        {
            return (actualDrive.FloppyLoaded == true) ? (Status.Success) : (Status.Running);
        });
    }

    /// <summary>
    /// Activates the headset, or its active namesake when the given one is inactive. If the loading
    /// sound object exists, it attaches a 0.5 s fade-out that then destroys it.
    /// </summary>
    protected LevelPhase ActivateHeadset(VRHeadset headset)
    {
        var sb = new StringBuilder(); sb.Append("ActivateHeadset");
        return ExecuteFunction(() =>
        {
            if (headset.gameObject.activeInHierarchy)
            {
                headset.Activate();
            }
            else
            {
                var headsetObject = GameObject.Find(headset.gameObject.name);
                var actualHeadSet = headsetObject.GetComponent<VRHeadset>();

                actualHeadSet.Activate();
            }

            GameObject go = GameObject.Find("audio: LevelLoadingSound");
            if (go != null)
            {
                AudioSource floppyLoadingSound = go.GetComponent<AudioSource>();
                Debug.Log("FloppyLoadingSound = " + floppyLoadingSound.name);
                if (floppyLoadingSound != null)
                {
                    floppyLoadingSound.gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 0.5f;
                }
            }
        }).Name(sb.ToString());
    }

    /// <summary>
    /// The first phase resolves the disk of the live floppy; the second waits until that disk is
    /// picked up by the player.
    /// </summary>
    protected void WaitUntilPlayerPicksFloppyUp(SUPERHOTFloppy item)
    {
        ThrowableItemVR actualObject = null; 

        ExecuteFunction(() => 
        {
            if (item.gameObject.activeInHierarchy)
            {

                actualObject = item.DiskItself;
            }
            else
            {
                var newInObject = GameObject.Find(item.gameObject.name);

                var newFloppy = newInObject.GetComponent<SUPERHOTFloppy>();
                actualObject = newFloppy.DiskItself;
            }
        },false);


        ImplementedAction(() => 
        {
            return (actualObject.PickedByPlayer == false) ? (Status.Running) : (Status.Success);
        });
    }

    #endregion

    #region Monitors and console
    /// <summary>
    /// Splits text on '|' and shows each piece as a separate word on the resolved monitor. Example:
    /// "A|B" gives two words, each delayed by wordDelay.
    /// </summary>
    protected void ShowTextOnMonitor(string text, MonitorScreenDistributorSwitcher monitor, float duration = 1f, float wordDelay = 1f, string distibutorOnComplete = "")
    {
        ExecuteFunction(() =>
        {
            MonitorScreenDistributorSwitcher newMonitor = GetActual(monitor);

            string[] splits = text.Split('|');

            TextOnMonitorInternal(splits, newMonitor, duration, wordDelay, distibutorOnComplete);
        }, false);
    }

    /// <summary>
    /// Plays the clip once at the object's position on the voice mixer, when the phase runs.
    /// </summary>
    protected void PlayVoiceOnScene(GameObject GameObjectToPlayAudioFrom, AudioClip AudioClipToPlayFromTheGameObject, float volume = 1f)
    {
        ExecuteFunction(() => 
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioClipToPlayFromTheGameObject, new Vector3?(GameObjectToPlayAudioFrom.transform.position), volume, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceVoice, 1, false, false, true, true);
        },false);
    }

    /// <summary>
    /// Builds a word sequence rendered to the monitor's text canvas with audio at the monitor. It
    /// then cancels any sequence already in that canvas slot, stores the new one and switches the
    /// monitor to its full-screen text distributor. Example: textcanvasID 2 switches to
    /// "FullScreenText_2".
    /// </summary>
    private void TextOnMonitorInternal(string[] words, MonitorScreenDistributorSwitcher actualMonitor, float duration = 1f, float wordDelay = 1f, string distibutorOnComplete = "")
    {
        MindControlSequence seq = MonoBehaviourSingleton<MindController>.Instance.Sequence();
        for (int i = 0; i < words.Length; i++)
        {
            seq.AddWord(words[i], wordDelay).SetDurationMultiplier(duration).SetScale(1f).SetRenderCameraID(actualMonitor.textcanvasID).SetAudioPositionOverrride(actualMonitor.transform.position);
        }
        if (monitorSequences.Count > actualMonitor.textcanvasID - 1 && monitorSequences[actualMonitor.textcanvasID] != null)
        {
            monitorSequences[actualMonitor.textcanvasID].finished = true;
            for (int i = 0; i < monitorSequences[actualMonitor.textcanvasID].words.Count; ++i)
            {
                monitorSequences[actualMonitor.textcanvasID].words[i].CancelDisplayingWord();
            }
        }

        monitorSequences[actualMonitor.textcanvasID] = seq;


        if (distibutorOnComplete != string.Empty)
        {
            // "loop" is a reserved value that repeats the sequence; any other non-empty name
            // becomes the distributor to switch to when the sequence completes.
            if (distibutorOnComplete == "loop")
            {
                seq.loop = true;
            }
            else
            {
                seq.OnComplete += () =>
                {
                    actualMonitor.SwitchDistributor(distibutorOnComplete);
                };
            }
        }

        actualMonitor.SwitchDistributor("FullScreenText_" + actualMonitor.textcanvasID);
    }

    /// <summary>
    /// Four empty slots, indexed by a monitor's textcanvasID, each holding the last sequence sent
    /// to that canvas.
    /// </summary>
    List<MindControlSequence> monitorSequences = new List<MindControlSequence>(new MindControlSequence[4]);
    #endregion

    /// <summary>
    /// Sets the enabled flag of every active EvneTiaSpawner found when the phase runs.
    /// FindObjectsOfType does not return inactive objects.
    /// </summary>
    protected void SetAllSpawnersActive(bool active)
    {
        ExecuteFunction(() =>
        {
            foreach (EvneTiaSpawner spawner in UnityEngine.Object.FindObjectsOfType<EvneTiaSpawner>())
            {
                spawner.enabled = active;
            }
        }, false);
    }

    /// <summary>
    /// One step of the timeline. timer starts at -delay, and Start runs on the first Update that
    /// finds it at or above 0. The phase finishes when the timer passes duration, or when the
    /// EndCondition returns true if one is set. onUpdate runs only on Updates that leave it
    /// unfinished.
    /// </summary>
    protected class LevelPhase
    {
        Action onStart;
        Action onEnd;
        Action onUpdate;

        Action onRedraw;

        Func<bool> overrideEndCondition;

        /// <summary>
        /// -1 means the phase finishes on the Update that starts it, since the timer is at least 0
        /// by then.
        /// </summary>
        float duration = -1;

        /// <summary>
        /// Public so closures such as the hand-distance check can read the elapsed time.
        /// </summary>
        public float timer = 0;

        /// <summary>
        /// Reset sets the timer to minus this value, so Update counts through the delay before it
        /// calls Start.
        /// </summary>
        float delay = 0;


        public bool finished = false;

        public bool started = false;

        public bool isRealTime = false;

        public bool isTeleport = false;

        public string name = "<<<Unnamed Phase>>>";

        /// <summary>
        /// Reset runs before onStart, so the time added on the starting frame is discarded.
        /// Example: with no delay the timer is 0 right after Start, and EndAfter(2) must then climb
        /// past 2 on later frames.
        /// </summary>
        public void Start()
        {
            Reset();
            this.started = true;
            if (onStart != null)
            {
                onStart();
            }
        }

        /// <summary>
        /// Example with ExecuteFunction: the first Update adds frame time, Start resets the timer
        /// to 0, onStart runs, 0 &gt; -1 marks it finished, and onUpdate is skipped.
        /// </summary>
        public void Update()
        {
            if (isRealTime)
            {
                this.timer += Time.unscaledDeltaTime;
            }
            else
            {
                this.timer += Time.deltaTime;
            }
            // A negative timer means the delay is still running, so nothing else happens this
            // frame.
            if (this.timer < 0)
            {
                return;
            }
            if (!this.started)
            {
                Start();
            }
            if (overrideEndCondition == null)
            {
                // The comparison is strict, so a duration of 0 still finishes on the first Update
                // after starting with a positive timer.
                if (this.timer > this.duration)
                {
                    this.finished = true;
                }
            }
            else if (overrideEndCondition())
            {
                this.finished = true;
            }
            if (onUpdate != null && this.finished == false)
            {
                onUpdate();
            }
        }

        /// <summary>
        /// Runs onUpdate without touching the timer or the finished flag.
        /// </summary>
        public void ForceUpdate()
        {
            if (onUpdate != null)
            {
                onUpdate();
            }
        }

        /// <summary>
        /// Clearing started makes a later visit run Start again, and therefore Reset. finished
        /// stays true until then.
        /// </summary>
        public void End()
        {
            started = false;
            if (onEnd != null)
            {
                onEnd();
            }
        }

        public LevelPhase Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>
        /// Each of these setters replaces the single stored callback rather than adding to it.
        /// </summary>
        public LevelPhase OnStart(Action method)
        {
            onStart = method;
            return this;
        }

        public LevelPhase OnUpdate(Action method)
        {
            onUpdate = method;
            return this;
        }

        public LevelPhase OnRedraw(Action method)
        {
            onRedraw = method;
            return this;
        }

        public LevelPhase OnEnd(Action method)
        {
            onEnd = method;
            return this;
        }

        public LevelPhase EndCondition(Func<bool> method)
        {
            overrideEndCondition = method;
            return this;
        }

        public LevelPhase SetDuration(float duration)
        {
            this.duration = duration;
            return this;
        }

        /// <summary>
        /// Same effect as SetDuration.
        /// </summary>
        public LevelPhase EndAfter(float duration)
        {
            this.duration = duration;
            return this;
        }

        public LevelPhase EndInstantly()
        {
            this.duration = -1;
            return this;
        }

        /// <summary>
        /// Clears finished and started and rewinds the timer to -delay, so the phase can run again
        /// from the beginning.
        /// </summary>
        public LevelPhase Reset()
        {
            this.finished = false;
            this.timer = -delay;
            this.started = false;
            return this;
        }

        /// <summary>
        /// Moves the timer past the duration, runs onUpdate once and marks the phase finished. The
        /// timeline's Update then advances past it.
        /// </summary>
        public LevelPhase Skip()
        {
            this.timer = duration + 0.1f;
            if (onUpdate != null)
            {
                onUpdate();
            }
            this.finished = true;
            return this;
        }

        public LevelPhase SetRealTime(bool isRealTime)
        {
            this.isRealTime = isRealTime;
            return this;
        }

        public LevelPhase Name(string name)
        {
            this.name = name;
            return this;
        }

        /// <summary>
        /// The ratio is clamped to 0..1. Example: a duration of 4 and a timer of 1 give 0.25; a
        /// negative duration with a positive timer gives 0.
        /// </summary>
        public float GetProgress()
        {
            return Mathf.Clamp01(timer / duration);
        }
    }
}
