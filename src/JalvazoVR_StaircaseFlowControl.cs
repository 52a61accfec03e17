/*
 * Scripts the staircase level as a sequence queued from Start: six enemy waves separated by five
 * look-and-teleport steps, with a floating word sequence at four of the waves. Loading-progress
 * shader values are reset first, then the Zwischenplatz is prepared and MindWave switched on.
 * After the fourth teleport, Winda1 is swapped for Winda2 and Navmesh is enabled before the fifth
 * wave spawns. Once the sixth wave is cleared, the speedrun challenge stops, closing words and
 * achievement updates run, and the pyramid bounces in before the next level loads.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class JalvazoVR_StaircaseFlowControl : LevelTimeline {
    /// <summary>
    /// Spawned in this order; each wave's EnemyCountBelow(1) must pass before the next marker
    /// appears.
    /// </summary>
    public GameObject FirstEnemies;
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GameObject FourthEnemies;
    public GameObject FifthEnemies;
    public GameObject SixthEnemies;

    public GunPickup Item;

    public GameObject ZwischenObjects;

       /// <summary>
       /// Anchors whose positions are read when each word step runs.
       /// </summary>
       public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject SuperText4;
    public GameObject SuperText5;

    /// <summary>
    /// Start shrinks all five to zero scale so none shows before its Activate step.
    /// </summary>
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;
    public GameObject LookAtTeleport4;
    public GameObject LookAtTeleport5;

    public GameObject AIPoint;

    public GameObject AIPoint1;
        public GameObject AIPoint2;

    /// <summary>
    /// Winda2 starts deactivated and replaces Winda1 after the fourth teleport.
    /// </summary>
    public GameObject Winda1;
    public GameObject Winda2;
    public GameObject Navmesh;

    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    public GameObject TeleportTo3;
        public GameObject TeleportTo4;
        public GameObject TeleportTo5;
    

    public GameObject FinalPyramid;

    private void Start() {
        base.Init();
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;
        LookAtTeleport4.transform.localScale = Vector3.zero;
        LookAtTeleport5.transform.localScale = Vector3.zero;


        // Both the controller fields and the shader globals are zeroed; Unity keeps shader globals
        // across scene loads, so a value left by an earlier scene would otherwise persist.
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0f);
        Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0f);
        
        PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, string.Empty, null);
        TurnMindWaveOn();
        // Winda2 stays off until the swap after the fourth teleport.
        Deactivate(Winda2);
        
        SpawnEnemy(FirstEnemies);
        // Three achievements start recording as the first wave spawns; in the final stage two are
        // ended and ChosenOne is broken.
        ExecuteFunction(delegate {
        AchievementsSystem.StartRecording(AchievementId.NewPerspective);
        AchievementsSystem.StartRecording(AchievementId.FitnessClub);
        AchievementsSystem.StartRecording(AchievementId.ChosenOne);
    });
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S >BARK; H >BARK!", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
        });
        EnemyCountBelow(1);
        // One second of delay precedes the first marker; the second marker has none and appears as
        // soon as its wave is cleared.
        WaitRealtime(1f);
        Activate(this.LookAtTeleport1);
                WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport1,TeleportTo1);

                SpawnEnemy(SecondEnemies);
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S >SHOOT; H >THEM!", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);
        });
        EnemyCountBelow(1);
        Activate(this.LookAtTeleport2);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport2,TeleportTo2);     
                
                SpawnEnemy(ThirdEnemies);
        EnemyCountBelow(1);
        WaitRealtime(1f);
        Activate(this.LookAtTeleport3);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport3,TeleportTo3);


        SpawnEnemy(FourthEnemies);
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S >NOW; H >SIT!", 0.5f).SetDurationMultiplier(1f).SetScale(0.7f).SetPointAndNormal(this.SuperText3.transform.position, Vector3.zero);
        },false);
        EnemyCountBelow(1);
        WaitRealtime(0.5f);
        Activate(this.LookAtTeleport4);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport4,TeleportTo4);
        // Winda1 goes off and Navmesh comes on before Winda2 and the fifth wave, so those enemies
        // spawn with the swap already done.
        Deactivate(Winda1);
        Activate(Navmesh);  
        Activate(Winda2); 
        SpawnEnemy(FifthEnemies);
        
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S >; H >HAMMER TIME", 1f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero);                
        });
        EnemyCountBelow(1);
        WaitRealtime(0.5f);    
        Activate(this.LookAtTeleport5);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport5,TeleportTo5);
                
        // The count is checked again after the fifth teleport, so SixthEnemies spawns only when
        // nothing from earlier waves remains.
        EnemyCountBelow(1);
        WaitRealtime(0.5f);
        

        SpawnEnemy(SixthEnemies);
        EnemyCountBelow(1);

        // Stopped once the last wave is down, before the one-second pause and the closing effects.
        StopSpeedrunChallenge();
        WaitRealtime(1f);
        ExecuteFunction(delegate {
            flow.AudioFadeOutSubmasterChannel(0.5f);
            // 100 passes queue 200 words on the main sequence, alternating SUPER and HOT.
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
        WaitRealtime(1.5f);
        Activate(this.FinalPyramid);
        this.ExecuteFunction(delegate {
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Staircase);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Staircase);
            AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
            AchievementsSystem.EndRecording(AchievementId.FitnessClub);
            AchievementsSystem.EndRecording(AchievementId.NewPerspective);
            // Starting from zero scale makes the pyramid grow to full size over the 0.5 second
            // tween.
            this.FinalPyramid.transform.localScale = Vector3.zero;

            // SetUpdate(true) keeps the tween on unscaled time so a slowed time scale cannot stall
            // it; the appear sound fires when the tween starts.
            this.FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBounce).OnStart(delegate() {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1F,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true);
            });
        });

        Deactivate(this.ZwischenObjects);
        // GetComponent is evaluated while Start runs; it works on the still-inactive pyramid and
        // yields null if no GunPickup is there.
        LoadLevelVR("BeltatixVR_Dojo", this.FinalPyramid.GetComponent<GunPickup>());
    }
}
