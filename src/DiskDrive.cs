/*
 * Takes a floppy that touches the drive while it is armed, tweens it into the slot, then applies
 * its effects: it runs the floppy's executables, starts or clears a challenge, and switches the
 * level sets. ReadyToLoad is the gate. Activate sets it, a taken floppy clears it at once, and the
 * tween's completion sets it again only when AlwaysEnable is on. LoadedFloppy holds the previous
 * floppy so it can be respawned when a new one finishes loading.
 */
using UnityEngine;
using DG.Tweening;

public class DiskDrive : MonoBehaviour
{
    public Transform InsertPoint;
    public Transform LoadedIntoDrivePoint;

    public bool FloppyLoaded;
    [HideInInspector]
    public bool ReadyToLoad;
    public bool ResetProgressFloppy;
    
    public GameObject Model;
    public bool AlwaysEnable;

    public GameObject GameLevels;
    public GameObject EndlessLevels;

    public string ChallengeName = string.Empty;

    public string FloppyInClipName = "FloppyGoingIntoDrive";
    public string FloppyLoadingClipName = "FloppyLoading";
    public string FloppyInConcreteClipName = "FloppyGoingIntoDriveConcrete";
    public string FloppyLoadingConcreteClipName = "FloppyLoadingConcrete";

    private MeshRenderer r;

    AudioSource FloppyLoadingSound;

    SUPERHOTFloppy LoadedFloppy;

    private void Update()
    {
        // This runs every frame, so the model shows only while the drive is armed, and any other
        // SetActive on Model lasts only until the next Update.
        Model.SetActive(ReadyToLoad);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (ReadyToLoad)
        {
            var floppyScript = collision.gameObject.GetComponent<SUPERHOTFloppy>();

            if (floppyScript != null)
            {
                // A floppy still held in either hand is dropped from that hand before the drive
                // takes it over.
                var leftController = VrTrackingSystem.Avatar.LeftController;
                if (leftController.CurrentPickup != null)
                {
                    if (leftController.CurrentPickup.GameObject == floppyScript.gameObject)
                        VrPickupDroppingSystem.DropItem(leftController, 0f, 0f);
                }

                var rightController = VrTrackingSystem.Avatar.RightController;
                if (rightController.CurrentPickup != null)
                {
                    if (rightController.CurrentPickup.GameObject == floppyScript.gameObject)
                        VrPickupDroppingSystem.DropItem(rightController, 0f, 0f);
                }

                // Reparenting under InsertPoint's parent makes InsertPoint.localPosition a usable
                // local target for DOLocalMove on the floppy.
                floppyScript.transform.SetParent(InsertPoint.transform.parent);

                var sequence = DOTween.Sequence();

                Model.SetActive(false);

                sequence.Insert(0, floppyScript.transform.DOLocalMove(InsertPoint.localPosition, 1f).SetEase(Ease.OutExpo));

                // Timeline: from 0 to 1 s the floppy eases to InsertPoint, then a 2 s move to
                // LoadedIntoDrivePoint starts at 1 s, so OnComplete fires about 3 s after contact.
                sequence.Insert(1, floppyScript.transform.DOLocalMove(LoadedIntoDrivePoint.localPosition, 2f).SetEase(Ease.InOutExpo)
                .OnStart(()=>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(FloppyInClipName, LoadedIntoDrivePoint.position, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment);
                })
                .OnComplete(()=>
                {
                    if (AlwaysEnable)
                    {
                        ReadyToLoad = true;
                    }

                    // The floppy that was in the drive before is respawned before this one
                    // replaces it in LoadedFloppy.
                    if (LoadedFloppy != null)
                    {
                        LoadedFloppy.Respawn();
                    }

                    foreach(var x in floppyScript.Executables)
                    {
                        x.Execute();
                    }

                    // Cleared first so a floppy without ChallengeFloppy leaves no stale name; such
                    // a floppy also ends and clears the current challenge.
                    ChallengeName = string.Empty;

                    if (floppyScript.GetComponent<ChallengeFloppy>() != null)
                    {
                        ChallengeName = floppyScript.gameObject.GetComponent<ChallengeFloppy>().Challenge;
                        ChallengeManager.Instance.StartNewChallenge(ChallengeManager.Instance.GetChallengeByName(ChallengeName));
                    }
                    else
                    {
                        ChallengeManager.Instance.ClearMods();
                        ChallengeManager.Instance.FinishChallenge();
                        ChallengeManager.Instance.NullCurrent();
                    }

                    ResetProgressFloppy = floppyScript.ResetProgressDisc;

                    LoadedFloppy = floppyScript;

                    FloppyLoaded = true;

                    // The loading clip starts only on the first load and its handle is kept, so
                    // later loads do not start another copy.
                    if (FloppyLoadingSound == null)
                    {
                        FloppyLoadingSound = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(FloppyLoadingClipName, LoadedIntoDrivePoint.position, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment);
                    }

                    // When GameLevels is assigned, exactly one of the two level roots stays
                    // active, chosen by the Endless modifier.
                    if (GameLevels != null)
                    {
                        GameLevels.SetActive(!VRModifiers.Instance.Endless);
                        EndlessLevels.SetActive(VRModifiers.Instance.Endless);
                    }
                })
                );

                // The rotation runs alongside the first move, outside the sequence, and also lasts
                // 1 s.
                floppyScript.transform.DOLocalRotate(InsertPoint.localRotation.eulerAngles, 1);
        
                // A kinematic body plus the disabled grab script and collider keep physics, hands
                // and further collisions from acting on the floppy while the tweens move it.
                floppyScript.GetComponent<Rigidbody>().isKinematic = true;

                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Beep", floppyScript.transform.position, 0.2f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("FloppyRotation", floppyScript.transform.position, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment);

                floppyScript.GetComponent<ThrowableItemVR>().enabled = false;
                floppyScript.GetComponent<Collider>().enabled = false;
            
                // Disarming here stops a second floppy from loading during the 3 s animation.
                ReadyToLoad = false;
            }
        }
    }

    public void Activate()
    {
        Model.SetActive(true);
        ReadyToLoad = true;
    }
}
