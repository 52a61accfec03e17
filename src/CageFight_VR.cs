/*
 * Scripts the cage fight as timeline steps queued from Start. One Zwischen enemy must be beaten
 * next to a return pyramid; after that the Zwischenplatz is exited and its objects hidden. The
 * first wave then fights, the doors open, and looking at the grab pyramid teleports the player,
 * with SecondEnemies handed to that step. After the last enemy falls, closing words, achievement
 * updates and the pyramid pop-in run, and the next level loads with the pyramid's GunPickup.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CageFight_VR : LevelTimeline {

        public GameObject Doors;
        

        public GameObject NavMeshObstacle;

        public GameObject zwischenEnemy;

        public GameObject FirstEnemies;
        public GameObject SecondEnemies;

        public GameObject GrabPyramid;
        public GameObject TeleportTo1;

        public GunPickup Item;

        public GameObject ZwischenObjects;

        public GameObject FinalPyramid;

        public GameObject SuperText1;
        public GameObject SuperText2;


    public override void Start() {
        // Shrunk before Init so the grab pyramid is invisible from the first frame until it is
        // activated after the first wave.
        GrabPyramid.transform.localScale = Vector3.zero;

        base.Init();
        SpawnEnemy(this.zwischenEnemy);
        CreateReturnPyramid(ZwischenObjects);
        // Holds the script until the Zwischen enemy is gone.
        this.EnemyCountBelow(1);
        this.ExitZwischenplatz(true, false);
        Deactivate(ZwischenObjects);


        this.ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>PUNCH;H>THROUGH", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(this.SuperText1.transform.position, Vector3.zero);
            // Only FitnessClub is recorded in this level, and the final stage ends it.
            AchievementsSystem.StartRecording(AchievementId.FitnessClub);
        },false);
        this.SpawnEnemy(FirstEnemies);
        WaitRealtime(0.5f);
        this.EnemyCountBelow(1);
        // The doors play their ObjectTransformers only once the first wave is cleared.
        this.PlayObjectTransformers(Doors);
        Activate(GrabPyramid);
        // No SpawnEnemy call exists for SecondEnemies, so passing it here is the only place it
        // enters the script.
        WaitUntilPlayerLooksAtObjectAndTeleport(this.GrabPyramid,TeleportTo1, this.SecondEnemies);
        WaitRealtime(0.5f);

        this.ExecuteFunction(delegate {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>LAST;H>ROUND", 0.5f).SetDurationMultiplier(1f).SetScale(0.75f).SetPointAndNormal(this.SuperText2.transform.position, Vector3.zero);
        },false);
        this.EnemyCountBelow(1);
        WaitRealtime(1f);

        this.ExecuteFunction(delegate {
            flow.AudioFadeOutSubmasterChannel(0.5f);
            // Queues 200 closing words, alternating SUPER and HOT, over 100 passes.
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
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.CageFight);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.CageFight);
            AchievementsSystem.EndRecording(AchievementId.FitnessClub);
            // Resetting to zero makes the bounce tween start from nothing, whatever scale the
            // pyramid had.
            this.FinalPyramid.transform.localScale = Vector3.zero;

            this.FinalPyramid.transform.DOScale(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutBounce).OnStart(delegate() {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], new Vector3?(this.FinalPyramid.transform.position), 1F,
                    MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true);
            });
        });

        Deactivate(this.ZwischenObjects);
        // The GunPickup is fetched while Start runs, so FinalPyramid must carry one from the
        // outset or null is passed.
        LoadLevelVR("BeltatixVR_Corridor", FinalPyramid.GetComponent<GunPickup>());
    }
}
