/*
 * Runs the airplane level as one script of timeline steps queued from Start. The Zwischenplatz is
 * prepared, MindWave is switched on and the Zwischenplatz is exited before the first wave. The
 * player then clears six enemy waves. After each of the first five, a marker appears, and looking
 * at it teleports the player onward, so every later wave spawns only after the previous one is
 * gone and the player has moved. When the last wave falls, the speedrun challenge stops, closing
 * words play, achievements are settled, the final pyramid bounces in and its GunPickup goes to the
 * next level's load.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BeltatixVR_AirplaneFlowControl : LevelTimeline {
    /// <summary>
    /// Waves spawned one per stage, in this order; each waits for EnemyCountBelow(1) on the
    /// previous wave and for the teleport step that follows it.
    /// </summary>
    public GameObject FirstEnemies;
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GameObject FourthEnemies;
    public GameObject FifthEnemies;
    public GameObject SixthEnemies;

    public GameObject Spawner;

    /// <summary>
    /// Destinations for the five look-and-teleport steps; TeleportToN pairs with LookAtTeleportN.
    /// </summary>
    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    public GameObject TeleportTo3;
    public GameObject TeleportTo4;
    public GameObject TeleportTo5;

    

    /// <summary>
    /// Markers the player must look at to be teleported; Start shrinks the first four to zero scale
    /// so they render nothing from the outset.
    /// </summary>
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;
    public GameObject LookAtTeleport4;
    public GameObject LookAtTeleport5;

    /// <summary>
    /// Anchors whose positions place the two floating word sequences, read when each step runs
    /// rather than at Start.
    /// </summary>
    public GameObject SuperText1;
    public GameObject SuperText2;

    public GameObject Door;
    public ObjectTransformer Opona;
    public GameObject ForceFields;
    public GameObject PilotDoor;
    public GameObject Secret;
    /// <summary>
    /// Handed to the Zwischenplatz setup, and hidden in the final stage if it still exists.
    /// </summary>
    public GunPickup Item;

    public GameObject ZwischenObjects;

    public GameObject FinalPyramid;

    public AudioClip WheelOpeningSound;


    /// <summary>
    /// Its animations start after the fifth teleport, and its first child animator also hosts the
    /// wheel sound, so childrenAnimators needs at least one entry by then.
    /// </summary>
    public AnimationDistributor animationDistributor;

    /// <summary>
    /// Receives an AudioFadeIn shortly after the sixth wave spawns.
    /// </summary>
    public GameObject WindFromLandingGearDoor;

    private void Start() {
        base.Init();
        // Zero scale hides each marker without deactivating it.
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;
        LookAtTeleport4.transform.localScale = Vector3.zero;
        
        PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, string.Empty, null);
        TurnMindWaveOn();
        ExitZwischenplatz(true, false);
       
        
        // The delegate reads SuperText1's position when the step runs; plain arguments such as the
        // marker objects are captured when Start builds the list.
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H> HIJACK", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
        });
        SpawnEnemy(FirstEnemies);
        // Recording for three achievements starts right after the first wave spawns; in the final
        // stage FitnessClub and NewPerspective are ended and ChosenOne is broken.
        ExecuteFunction(delegate {
        AchievementsSystem.StartRecording(AchievementId.NewPerspective);
        AchievementsSystem.StartRecording(AchievementId.FitnessClub);
        AchievementsSystem.StartRecording(AchievementId.ChosenOne);
    });
        // Each stage keeps this order: wait until the enemy count is below one, pause 0.25, show
        // the marker, then teleport before the next wave spawns.
        EnemyCountBelow(1);
        Wait(0.25f);
        Activate(this.LookAtTeleport1);
        // The last argument differs per teleport (false here and at the fourth, true at the
        // others), so keep it with its step when reordering.
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport1,TeleportTo1, null, false);
        SpawnEnemy(SecondEnemies);
        EnemyCountBelow(1);
        Wait(0.25f);
        Activate(this.LookAtTeleport2);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport2,TeleportTo2, null, true);     
        SpawnEnemy(ThirdEnemies);
        EnemyCountBelow(1);

        Wait(0.25f);
        Activate(this.LookAtTeleport3);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport3,TeleportTo3, null, true);
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H> ESCAPE", 0.5f).SetDurationMultiplier(1f).SetScale(0.7f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);
        });
        SpawnEnemy(FourthEnemies);
        EnemyCountBelow(1);

        Wait(0.25f);
        Activate(this.LookAtTeleport4);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport4,TeleportTo4, null, false);
        SpawnEnemy(FifthEnemies);
        EnemyCountBelow(1);

        Wait(0.25f);
        Activate(this.LookAtTeleport5);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport5,TeleportTo5, null, true);
        ExecuteFunction(delegate {
            animationDistributor.playAnimations();
        });
        // Secret becomes active together with the sixth wave, just after the animations start.
        Activate(Secret);
        SpawnEnemy(SixthEnemies);
        ExecuteFunction(delegate {
        // With no clip assigned the sound is skipped and the rest of the level still runs.
        if (WheelOpeningSound != null) {

            AudioSource audioSource = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(WheelOpeningSound,null,1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, true, true);
            // Unity ties pitch to playback rate, so 0.2 lowers the clip and plays it at a fifth of
            // normal speed.
            audioSource.pitch = .2f;
            // Placing and parenting the source on the first child animator keeps the sound on that
            // object as it moves.
            audioSource.transform.position = animationDistributor.referencer.childrenAnimators[0].transform.position;
            audioSource.transform.SetParent(animationDistributor.referencer.childrenAnimators[0].transform);
        }
        });
        Wait(0.2f);

        ExecuteFunction(delegate {
            // The wind fades toward volume 0.7 over 5 seconds; both values are set right after the
            // component is added.
            WindFromLandingGearDoor.gameObject.AddComponent<AudioFadeIn>().desiredVolume = 0.7f;
            WindFromLandingGearDoor.gameObject.GetComponent<AudioFadeIn>().fadeinTime = 5f;
        });
        EnemyCountBelow(1);

        // Stops as soon as the sixth wave is cleared, before the closing effects begin.
        StopSpeedrunChallenge();
        ExecuteFunction(delegate {
            ZwischenObjects.SetActive(false);
            // Unity's overloaded null check also treats a destroyed Item as null, so the hide is
            // skipped then.
            if (Item != null && Item.gameObject != null)
                Item.gameObject.SetActive(false);
        });

        ExecuteFunction(delegate {
            flow.AudioFadeOutSubmasterChannel(0.5f);
            // 100 passes queue 200 words on the main sequence, alternating SUPER and HOT, right
            // after the submaster channel begins a 0.5 fade.
            for (int i = 0; i < 100; i++) {
                MonoBehaviourSingleton<MindController>.Instance.MainSequence().AddWord("S>SUPER", 1.5f)
                                                                              .SetDurationMultiplier(0.75f)
                                                                              .SetStyle(MindControlWordStyle.FullFrontal)
                                                                              .SetAppearAudio("SUPER", false)
                                                                              .SetScale(1.3f)
                                                                              .AddWord("H>HOT", 1.5f)
                                                                              .SetDurationMultiplier(0.75f)
                                                                              .SetStyle(MindControlWordStyle.FullFrontal)
                                                                              .SetAppearAudio("HOT", false)
                                                                              .SetScale(1.3f);
            }
        });
        WaitRealtime(2f);
        Activate(this.FinalPyramid);
        ExecuteFunction(delegate {
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Airplane);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Airplane);
            AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
            AchievementsSystem.EndRecording(AchievementId.FitnessClub);
            AchievementsSystem.EndRecording(AchievementId.NewPerspective);
            // Forcing zero scale first makes the tween grow the pyramid from nothing to full size
            // over 0.5 seconds.
            this.FinalPyramid.transform.localScale = Vector3.zero;

            // SetUpdate(true) runs the tween on unscaled time, so it finishes even when the time
            // scale is slowed; OnStart plays PyramidAppear at the pyramid when it begins.
            this.FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBounce).OnStart(delegate() {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1F,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true);
            });
        });

        Deactivate(this.ZwischenObjects);
        // GetComponent runs while Start builds the steps, not when this step executes; it still
        // finds the component on the inactive pyramid and yields null if there is none.
        LoadLevelVR("HackerRoomVR", FinalPyramid.GetComponent<GunPickup>());
    }
}
