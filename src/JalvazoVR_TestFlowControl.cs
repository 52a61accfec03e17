/*
 * Scripts the test level as queued timeline steps: four enemy waves with a look-and-teleport step
 * between each, and a floating word sequence for each wave. Loading-progress shader values are
 * cleared first, and MindWave is switched on only when VRModifiers has it enabled at load. The
 * helicopter audio fades in at the start and down after the first teleport, and the real-time
 * directional light goes off after the second. Clearing the last wave stops the speedrun challenge
 * and runs the closing words, achievement updates, pyramid pop-in and the load of the next level.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class JalvazoVR_TestFlowControl : LevelTimeline {
    /// <summary>
    /// Spawned in this order, each after the previous wave's count check and teleport.
    /// </summary>
    public GameObject firstEnemies;
    public GameObject secondEnemies;
    public GameObject thirdEnemies;
    public GameObject fourthEnemies;

    public GunPickup Item;

    public GameObject ZwischenObjects;
    public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject SuperText4;

    /// <summary>
    /// Start shrinks all three markers to zero scale so none shows before its Activate step.
    /// </summary>
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;

    public GameObject TeleportTo1;
    public GameObject TeleportTo2;

    public GameObject TeleportTo3;

    public GameObject EvneTia;

    public GameObject FinalPyramid;

    /// <summary>
    /// Gets an AudioFadeIn toward volume 1 at the start and an AudioFadeOut to 0.2 after the first
    /// teleport.
    /// </summary>
    public GameObject ShrlHelicopter;

    /// <summary>
    /// Its GameObject is deactivated after the second teleport, so it must be assigned when Start
    /// runs or that call throws.
    /// </summary>
    public Light DirectionalRealTime;

    private void Start() {
        base.Init();
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;


        // Zeroes both the controller fields and the shader globals, which Unity keeps across scene
        // loads.
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0f);
        Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 0f);
        
        PrepareZwischenplatzAndWaitForActivation(this.ZwischenObjects, this.Item, "\n", null);
        // Read once while Start builds the steps, so a later change to the modifier does not add
        // or remove this step.
        if(VRModifiers.Instance.MindWaveOn) {
            TurnMindWaveOn();
        }
        
        ExecuteFunction(delegate {
            // Only desiredVolume is set here; the fade time stays at whatever AudioFadeIn uses by
            // default.
            ShrlHelicopter.gameObject.AddComponent<AudioFadeIn>().desiredVolume = 1.0f;
        });

        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H>BREAK IN",0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
        });   
                SpawnEnemy(firstEnemies);
        ExecuteFunction(delegate {
        AchievementsSystem.StartRecording(AchievementId.NewPerspective);
        AchievementsSystem.StartRecording(AchievementId.FitnessClub);
        AchievementsSystem.StartRecording(AchievementId.ChosenOne);
    });

        // Half a second passes before the first count check, then two more seconds before the
        // first marker appears.
        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        WaitRealtime(2f);
        Activate(this.LookAtTeleport1);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport1,TeleportTo1);
        
        ExecuteFunction(delegate {
            // Fades the helicopter down to 0.2 rather than silencing it.
            ShrlHelicopter.gameObject.AddComponent<AudioFadeOut>().fadeOutVolume = 0.2f;
        });
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>CLOSING;H>DOWN",0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);                
        });
        SpawnEnemy(secondEnemies);
        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        Activate(this.LookAtTeleport2);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport2,TeleportTo2);    
        Deactivate(this.DirectionalRealTime.gameObject); 
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H>NO RETURNS",0.5f).SetDurationMultiplier(1f).SetScale(1.3f).SetPointAndNormal(this.SuperText3.transform.position, Vector3.zero);                
        });
        SpawnEnemy(thirdEnemies);
        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        Activate(this.LookAtTeleport3);
        WaitUntilPlayerLooksAtObjectAndTeleport(this.LookAtTeleport3,TeleportTo3);  
        // EvneTia appears only after the third teleport, together with the last wave.
        Activate(EvneTia);  

        SpawnEnemy(fourthEnemies);
        WaitRealtime(0.5f);
        ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>EMERGENCY;H>EXIT",1f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText4.transform.position, Vector3.zero);                
        });
        EnemyCountBelow(1);

        // Stops as soon as the fourth wave is cleared.
        StopSpeedrunChallenge();
        // finish section
        ExecuteFunction(delegate {
            flow.AudioFadeOutSubmasterChannel(0.5f);
            // 100 passes queue 200 words, alternating SUPER and HOT, after the submaster fade
            // starts.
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
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Test);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Test);
            AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
            AchievementsSystem.EndRecording(AchievementId.FitnessClub);
            AchievementsSystem.EndRecording(AchievementId.NewPerspective);
            // Zero scale first, so the bounce tween grows the pyramid from nothing over 0.5
            // seconds.
            this.FinalPyramid.transform.localScale = Vector3.zero;

            // SetUpdate(true) runs the tween on unscaled time; OnStart plays PyramidAppear at the
            // pyramid's position.
            this.FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBounce).OnStart(delegate() {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1F,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true);
            });
            
        });

        Deactivate(this.ZwischenObjects);
        // The pyramid's GunPickup is fetched while Start runs; if there is none, null is passed.
        LoadLevelVR("BeltatixVR_SHMUP", this.FinalPyramid.GetComponent<GunPickup>());
    }

    
}
