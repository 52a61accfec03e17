/*
 * Scripts a VR shooter level as one ordered chain of steps built in Start. Enemy waves are
 * spawned, and the flow waits on EnemyCountBelow before moving on. Between waves a look-at marker
 * is shown, and looking at it teleports the player, with floating text and door or elevator
 * animations along the way. Actions that must fire at a given moment are passed as lambdas to
 * ExecuteFunction, and some of them hand state to later ones through the two audio-source fields.
 * After the last wave the speedrun challenge stops and the flow splits: outside a challenge the
 * player falls and HackerRoomVR is loaded directly, while inside one a final pyramid appears and
 * serves as the item for loading HackerRoomVR.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Utilities.CameraEffects;

/// <summary>
/// Holds the scene objects that the timeline in Start drives; the public fields are assigned in the
/// Unity Inspector.
/// </summary>
public class BeltatixVR_SHMUPFlowControl : LevelTimeline {
    //--Variables---------------------------------------------------------------

    public GameObject FirstEnemies; 
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GameObject FourthEnemies;
    public GameObject FifthEnemies;
    public GameObject SixthEnemies;
    public GameObject SeventhEnemies;
    public GameObject EightEnemies;
    /// <summary>
    /// Pickup handed, with ZwischenObjects, to PrepareZwischenplatzAndWaitForActivation at the very
    /// start of the timeline.
    /// </summary>
    public GunPickup Item;
    public GameObject ZwischenObjects;
    /// <summary>
    /// Played once, together with the third wave's spawn.
    /// </summary>
    public ObjectTransformer MovingDoor;
    /// <summary>
    /// Its transformers are played forward before the fourth wave and played in reverse right after
    /// the second teleport.
    /// </summary>
    public GameObject ElevatorDoor;
    /// <summary>
    /// Played forward after the third teleport and not reversed afterwards.
    /// </summary>
    public GameObject ElevatorDoor2;
    /// <summary>
    /// Used only in the challenge branch, where it pops in from zero scale and its GunPickup is the
    /// item passed to LoadLevelVR.
    /// </summary>
    public GameObject FinalPyramid;

    /// <summary>
    /// Look-at markers; Start shrinks them to zero scale, and each is activated only when its
    /// teleport comes up.
    /// </summary>
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;
    public GameObject LookAtTeleport4;
    public GameObject LookAtTeleport5;
    public GameObject LookAtTeleport6;
    /// <summary>
    /// Destination for the LookAtTeleport marker with the same number.
    /// </summary>
    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    public GameObject TeleportTo3;
    public GameObject TeleportTo4;
    public GameObject TeleportTo5;
    public GameObject TeleportTo6;
    /// <summary>
    /// Only their positions are read, as anchors for floating text; SuperText6 anchors two
    /// messages.
    /// </summary>
    public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject SuperText4;
    public GameObject SuperText5;
    public GameObject SuperText6;
    public MonitorScreenDistributorSwitcher Ryjek;
    public GameObject LatajaceMonitory;
    public ObjectTransformer OstatniMonihanin;
    /// <summary>
    /// The avatar is parented to this transformer before it plays, so the player moves with it
    /// during the fall.
    /// </summary>
    public ObjectTransformer PlayerFaller;
    public GameObject BlackCube;
    /// <summary>
    /// Switched to ambient B just before the last look-at teleport.
    /// </summary>
    public LocalAmbientSwitcher localAmbientSwitcher;
    /// <summary>
    /// Assigned by the lambda that starts the wind loop and faded by a later lambda once the fall
    /// begins, so that later step relies on the earlier one having run.
    /// </summary>
    private AudioSource OminousWind;
    /// <summary>
    /// Started when the fall begins and faded over 0.1 s just before the level load.
    /// </summary>
    private AudioSource JumpingLoop;
    /// <summary>
    /// Turned on after the fifth teleport and left on until the level changes.
    /// </summary>
    public GameObject JEBANYWIELKISPOTLIGHTTTTTTTKURWAMAC;
    /// <summary>
    /// On from the third teleport until the fourth.
    /// </summary>
    public GameObject SpotlightWinda;
    /// <summary>
    /// On from the third wave until the third teleport.
    /// </summary>
    public GameObject SpotlightWinda2;




    //-----------------------------------------

    //--Methods-----------------------------------------------------------------

    void Start() {
        Init();

        // The markers start invisible through zero scale, before Activate is ever called on them.
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;
        LookAtTeleport4.transform.localScale = Vector3.zero;
        LookAtTeleport5.transform.localScale = Vector3.zero;
        LookAtTeleport6.transform.localScale = Vector3.zero;

        // Zeroes the loading progress both on the singleton and as global shader floats, so
        // shaders reading _GlobalVRLoadingProgress and _GlobalVRIsHackerRoom begin this level at
        // 0.
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0f);
        Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0f);


        PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item);
        // MindWave is turned on here only when the VRModifiers flag is set.
        if (VRModifiers.Instance.MindWaveOn) {
            TurnMindWaveOn();
        }
        Deactivate(ZwischenObjects);

        // Text is wrapped in ExecuteFunction so it fires at this point in the chain; the position
        // comes from a SuperText anchor, and the normal passed is Vector3.zero.
        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>DODGE;S>THIS", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });

        SpawnEnemy(FirstEnemies);
        // Three achievement recordings start with the first wave; the non-challenge ending breaks
        // ChosenOne and ends the other two.
        ExecuteFunction(() => {
            AchievementsSystem.StartRecording(AchievementId.NewPerspective, null);
            AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
            AchievementsSystem.StartRecording(AchievementId.ChosenOne, null);
        });
        EnemyCountBelow(1);
        // The second wave spawns only after the gate on the first.
        SpawnEnemy(SecondEnemies);
        WaitRealtime(1f);

        // Gated twice, first with a threshold of 2 and then 1, before the first marker appears.
        EnemyCountBelow(2);
        EnemyCountBelow(1);

        // Same pattern for every teleport: activate the zero-scaled marker, then wait for the
        // player to look at it and move them to the paired TeleportTo object.
        Activate(LookAtTeleport1);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>TAKE;S>A PEEK", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
        });

        // The third wave, the second spotlight and the moving door all start in one go.
        SpawnEnemy(ThirdEnemies);
        Activate(SpotlightWinda2);
        PlayObjectTransformer(MovingDoor);

        WaitRealtime(.5f);
        EnemyCountBelow(1);
        PlayObjectTransformers(ElevatorDoor);
        SpawnEnemy(FourthEnemies);

        WaitRealtime(.5f);
        EnemyCountBelow(1);


        Activate(LookAtTeleport2);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2);
        // Plays ElevatorDoor back in reverse, after the player has been moved past it.
        PlayObjectTransformersReversed(ElevatorDoor);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>WRONG;S>FLOOR", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        SpawnEnemy(FifthEnemies);
        
        WaitRealtime(.5f);
        EnemyCountBelow(1);
        WaitRealtime(3);
     
        Activate(LookAtTeleport3);
        // This teleport passes null and false as extra arguments, unlike the others, which leave
        // them at their defaults.
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3, null, false);
        // Spotlights swap here: SpotlightWinda2 goes off and SpotlightWinda comes on for the
        // seventh wave.
        Deactivate(SpotlightWinda2);
        Activate(SpotlightWinda);
        SpawnEnemy(SeventhEnemies);
        PlayObjectTransformers(ElevatorDoor2);
        Wait(0.2f);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>WELCOME;S>COMITEE", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText4.transform.position, Vector3.zero);
        });


        EnemyCountBelow(1);


        Activate(LookAtTeleport4);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport4, TeleportTo4);
        Deactivate(SpotlightWinda);
        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>CRASH;S>THE PARTY", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText5.transform.position, Vector3.zero);
        });
        SpawnEnemy(EightEnemies);

        WaitRealtime(.5f);
        EnemyCountBelow(1);
        // The speedrun challenge is stopped once the last wave is down, ahead of the branch.
        StopSpeedrunChallenge();

        // InChallenge is read while Start builds the chain, not when the player reaches this
        // point, so the ending is fixed when the level starts.
        if (!ChallengeManager.InChallenge) {


            Activate(LookAtTeleport5);
            WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport5, TeleportTo5);
            Activate(JEBANYWIELKISPOTLIGHTTTTTTTKURWAMAC);


            // Plays the wind loop on the ambience mixer and keeps the returned source in
            // OminousWind for the later fade.
            ExecuteFunction(() => {
                OminousWind = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("CyberCageBackgroundLoop", null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerAmbience, 128,
                    false, true);
            });

            WaitRealtime(2);

            ExecuteFunction(() => {
                MonoBehaviourSingleton<MindController>.Instance
                    .Sequence()
                    .AddWord("S>SHOW YOUR;H>COMMITMENT", 0.5f)
                    .SetDurationMultiplier(1.5f)
                    .SetScale(1f)
                    .SetPointAndNormal(SuperText6.transform.position, Vector3.zero);
            });

            WaitRealtime(3);
            ExecuteFunction(() => {
                MonoBehaviourSingleton<MindController>.Instance
                    .Sequence()
                    .AddWord("H>LOOK;DOWN", 0.5f)
                    .SetDurationMultiplier(2f)
                    .SetScale(1f)
                    .SetPointAndNormal(SuperText6.transform.position, Vector3.zero);
            });

            ExecuteFunction(() => {
                localAmbientSwitcher.activateLocalAmbient(LocalAmbientSwitcher.LocalAmbientId.B);
            });

            Activate(LookAtTeleport6);
            WaitUntilPlayerLooksAtObjectAndTeleportNoSound(LookAtTeleport6, TeleportTo6);


            // Parenting the avatar to PlayerFaller before playing it makes the player travel with
            // the fall animation.
            ExecuteFunction(() => {
                VrTrackingSystem.Avatar.transform.SetParent(PlayerFaller.transform);
            });
            PlayObjectTransformer(PlayerFaller);
            ExecuteFunction(() => {
                // Forces a black skybox, starts the jump loop and fades the wind over 1.5 s by
                // adding AudioFadeOutAndDestroy to its object.
                MonoBehaviourSingleton<GlobalShaderValueControl>.Instance.forceBlackSkybox = true;
                JumpingLoop = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("JumpingLoop", null, 0.8f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment,
                    128, false, true);
                OminousWind.gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 1.5f;
            });

            ExecuteFunction(() => {
                // Settles the three recordings started with the first wave and updates two field
                // lists with VrLevelId.Shmup.
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Shmup, null);
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Shmup, null);
                AchievementsSystem.BreakRecording(AchievementId.ChosenOne, null);
                AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
                AchievementsSystem.EndRecording(AchievementId.NewPerspective, null);
            });

            WaitRealtime(1.5f);

            ExecuteFunction(() => {
                // Hides the avatar and plays EnterZwischenplatz at 1.3× time scale, with the
                // loading epicentrum set to the head position read at this moment.
                VrTrackingSystem.Avatar.SetVisibile(false);
                MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].Play();
                MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].TimeScale = 1.3f;
                GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = VrTrackingSystem.Avatar.Head.position;
            });

            WaitRealtime(.3f);
            ExecuteFunction(() => {
                // The jump loop fades over 0.1 s while the death sound plays on the interface
                // mixer.
                JumpingLoop.gameObject.AddComponent<AudioFadeOutAndDestroy>().fadeoutTime = 0.1f;
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["Sounds/Source/player_death"], null, 0.8f,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, true);
            });

            // Real-time gaps of 1.5, 0.3 and 0.7 s put 2.5 s between the achievement step and the
            // load.
            WaitRealtime(.7f);
            ExecuteFunction(() => {
                MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, false, false);
            });
        }
        else {
            // Fades the submaster over 0.5 s and queues 100 SUPER/HOT pairs, 200 words in total,
            // on the main sequence.
            ExecuteFunction(() => {
                flow.AudioFadeOutSubmasterChannel(0.5f);
                for (int i = 0; i < 100; i++) {
                    MonoBehaviourSingleton<MindController>.Instance.MainSequence()
                    .AddWord("S>SUPER", 1.5f)
                    .SetDurationMultiplier(.75f)
                    .SetStyle(MindControlWordStyle.FullFrontal)
                    .SetAppearAudio("SUPER")
                    .SetScale(1.3f)
                    .AddWord("H>HOT", 1.5f)
                    .SetDurationMultiplier(.75f)
                    .SetStyle(MindControlWordStyle.FullFrontal)
                    .SetAppearAudio("HOT")
                    .SetScale(1.3f);
                }
            });
            WaitRealtime(2f);
            Activate(FinalPyramid);
            // The pyramid is activated, then shrunk to zero and tweened back to full size over 0.5
            // s with OutBack; SetUpdate(true) runs the DOTween tween on unscaled time, and the
            // appear sound plays when the tween starts.
            ExecuteFunction(() => {
                FinalPyramid.transform.localScale = Vector3.zero;

                FinalPyramid.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnStart(() => {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128);
                });
            });

            Deactivate(ZwischenObjects);
            // LoadLevelVR takes the pyramid's GunPickup component, so FinalPyramid must carry one.
            LoadLevelVR("HackerRoomVR", FinalPyramid.GetComponent<GunPickup>());
        }
    }
}
