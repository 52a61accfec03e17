/*
 * Holds two components. AudioSpeedShit ties an AudioSource's pitch to the game's time scale on
 * every frame. The helipad timeline is built once in Start and played later by the LevelTimeline
 * base. It waits for the scene to hold no enemies, starts the helicopter sound, then runs four
 * enemy groups joined by glance teleports. Whether the player is in a challenge is read once while
 * the queue is built, and that picks one of two endings. Outside a challenge there is a fourth
 * teleport, a falling helicopter and a pyramid that switches straight to HackerRoomVR. Inside one,
 * a challenge pyramid loads HackerRoomVR through LoadLevelVR.
 */
using DG.Tweening;
using UnityEngine;

public class AudioSpeedShit : MonoBehaviour
{
    public AudioSource audio;


    private void Start()
    {
    }

    void Update()
    {
        // Pitch follows Time.timeScale, so at a time scale of 0.5 the clip plays at half speed,
        // one octave lower.
        audio.pitch = Time.timeScale;
    }
}

public class DorbebexVR_HelipadFlowControl : LevelTimeline
{
    [Header("WORLD ITEMS")]
    public GunPickup Item;
    public GameObject ZwischenObjects;

    [Header("Enemies")]
    public GameObject FirstEnemies;
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GameObject ForthEnemies;
    public GameObject FifthEnemies;
    public GameObject SixthEnemies;

    [Header("Teleports")]
    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    public GameObject TeleportTo3;
    public GameObject TeleportTo4;

    [Header("Teleports (Glances)")]
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;
    public GameObject LookAtTeleport4;

    [Header("Forcefield")]
    public GameObject Forcefield;

    [Header("TXTSequences")]
    public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject SuperText4;
    public GameObject SuperText5;

    public GameObject FinalPyramid;
    public GameObject FinalPyramidChallenge;
    public float DistanceToPyramide;

    public GameObject ShrlHelicopter;

    public GameObject BlackCube;
    public Animator falling_helicopter_animator;



    private void Start()
    {
        Init();
        // No intermission pickup is awaited here; ZwischenObjects gets a return pyramid and is
        // left through ExitZwischenplatz and Deactivate further down.
        CreateReturnPyramid(ZwischenObjects);

        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;
        LookAtTeleport4.transform.localScale = Vector3.zero;

        // The controller's two progress fields and the shader global are set to 0 together so they
        // agree from the start; the pyramid ending repeats the same three writes.
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0.0f);



        // Queued before any spawn, so the opening steps wait until the scene holds no enemies.
        EnemyCountBelow(1);
        if (VRModifiers.Instance.MindWaveOn)
            TurnMindWaveOn();

        ExecuteFunction(() =>
        {
            AchievementsSystem.StartRecording(AchievementId.NewPerspective);
            AchievementsSystem.StartRecording(AchievementId.FitnessClub);
            AchievementsSystem.StartRecording(AchievementId.ChosenOne);
        });


        ExitZwischenplatz(true, false);
        Deactivate(ZwischenObjects);



        ExecuteFunction(() =>
        {
            // The AudioFadeIn component is added only when this step is reached, with
            // desiredVolume 1.
            ShrlHelicopter.gameObject.AddComponent<AudioFadeIn>().desiredVolume = 1;
        });


        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("S>BYE;H>BYE", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });
        ExecuteFunction(() =>
        {
            // Checked when the step runs, unlike the ending branch below; the current challenge is
            // triggered only when either speedrun modifier is on.
            if (ChallengeManager.InChallenge)
            {
                if (VRModifiers.Instance.SpeedrunGT || VRModifiers.Instance.SpeedrunRT)
                    ChallengeManager.Instance.GetCurrent().Trigger();
            }
        });
        WaitRealtime(2);

        Activate(LookAtTeleport1);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1, null, true);



        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("WHAT", 0.5f)
                .SetDurationMultiplier(0.3f)
                .SetScale(1)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero)
                .AddWord("COMES", 0.5f)
                .SetDurationMultiplier(0.3f)
                .SetScale(1)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero)
                .AddWord("UP", 0.5f)
                .SetDurationMultiplier(0.3f)
                .SetScale(0.8f)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero);


        });


        SpawnEnemy(SecondEnemies);


        ExecuteFunction(() =>
        {
            // The forcefield is switched off right after the second group spawns, so its removal
            // coincides with that wave.
            Forcefield.SetActive(false);
        });

        WaitRealtime(1);

        EnemyCountBelow(1);


        SpawnEnemy(ThirdEnemies);
        WaitRealtime(1);
        EnemyCountBelow(1);




        Activate(LookAtTeleport2);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2, null, true);





        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("S>MAKE;H>THEM;S>PAY", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        SpawnEnemy(ForthEnemies);

        WaitRealtime(1);

        EnemyCountBelow(1);

        Activate(LookAtTeleport3);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3, null, true);





        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("S>LET LOOSE", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText4.transform.position, Vector3.zero);
        });

        SpawnEnemy(FifthEnemies);

        WaitRealtime(1);

        EnemyCountBelow(1);
        // The speedrun challenge stops after the fifth group is cleared, before the ending is
        // chosen.
        StopSpeedrunChallenge();
        // Evaluated once while Start builds the queue, so the ending is fixed for this run even if
        // the challenge state changes while the level plays.
        if(!ChallengeManager.InChallenge)
        {
            Activate(LookAtTeleport4);

            WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport4, TeleportTo4, null, true);
            ExecuteFunction(() =>
            {
                MonoBehaviourSingleton<MindController>.Instance.Sequence()
                    .AddWord("S>WAIT;H>FOR IT", 0.5f)
                    .SetDurationMultiplier(1f)
                    .SetScale(1)
                    .SetPointAndNormal(SuperText5.transform.position, Vector3.zero);

            });

          

            // Enabling the animator lets the falling helicopter animation play once the player has
            // teleported to the fourth spot.
            ExecuteFunction(delegate { falling_helicopter_animator.enabled = true; });
            ExecuteFunction(() =>
            {
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Helipad);
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Helipad);

                AchievementsSystem.BreakRecording(AchievementId.ChosenOne);

                AchievementsSystem.EndRecording(AchievementId.FitnessClub);
                AchievementsSystem.EndRecording(AchievementId.NewPerspective);
            });
            Wait(1.2f);
            Activate(FinalPyramid);

            // DistanceToPyramide is the hand reach passed in from the inspector.
            WaitTillPlayerHandIsNearOrEnoughTimePassed(FinalPyramid, DistanceToPyramide);
           

            Activate(BlackCube);

            ExecuteFunction(() =>
            {
                // Hides the avatar and zeroes the loading progress again before switching levels.
                // The smash clip is placed at the bounds centre of a Renderer found on the pyramid
                // or its children.
                VrTrackingSystem.Avatar.SetVisibile(false);
                GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
                GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
                Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0.0f);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("MonitorSmash",
                    FinalPyramid.GetComponentInChildren<Renderer>().bounds.center, 0.7f,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX);
                // GameObject.Find matches the exact name, so the scene object must keep this name;
                // Find returns null when nothing matches.
                MonoBehaviourSingleton<AudioManager>.Instance.FadeoutAndDestroy(GameObject.Find("Shrl Test Helicopter Falling"), 0.1f);
                // HackerRoomVR is loaded directly through LevelSetupVR, unlike the challenge
                // branch, which hands a pickup to LoadLevelVR.
                MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, false, false);
            });

        }
        else
        {
            
            Activate(FinalPyramidChallenge);

            ExecuteFunction(() =>
            {
                // The submaster fade is started with 0.5, then 100 passes queue 200 SUPER and HOT
                // words on the main sequence.
                flow.AudioFadeOutSubmasterChannel(0.5f);

                for (int i = 0; i < 100; ++i)
                {
                    MonoBehaviourSingleton<MindController>.Instance.MainSequence()
                        .AddWord("S>SUPER", 1.5f)
                        .SetDurationMultiplier(0.75f)
                        .SetStyle(MindControlWordStyle.FullFrontal)
                        .SetAppearAudio("SUPER")
                        .SetScale(1.3f)
                        .AddWord("H>HOT", 1.5f)
                        .SetDurationMultiplier(0.75f)
                        .SetStyle(MindControlWordStyle.FullFrontal)
                        .SetAppearAudio("HOT")
                        .SetScale(1.3f);
                }

            });
          

            ExecuteFunction(() =>
            {
                TimeControl.forcedTimeScale = 1;
                // The pyramid tween grows from 0 to 1 over 0.5 s with an OutBack overshoot.
                // SetUpdate(true) makes it ignore Time.timeScale, and its clip plays when the
                // tween starts.
                FinalPyramid.transform.localScale = Vector3.zero;

                FinalPyramid.transform.DOScale(1, 0.5f)
                            .SetEase(Ease.OutBack)
                            .SetUpdate(true)
                            .OnStart(() =>
                            {
                                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(
                                    AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position, 1f,
                                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX);
                            });
            });

            var vrTextHolder = SpawnVRTextInWorld("grab", FinalPyramidChallenge.transform);

            Deactivate(ZwischenObjects);
            // The level change is tied to FinalPyramidChallenge's GunPickup, which must be present
            // on that object.
            LoadLevelVR("HackerRoomVR", FinalPyramidChallenge.GetComponent<GunPickup>());

        }
    }

}
