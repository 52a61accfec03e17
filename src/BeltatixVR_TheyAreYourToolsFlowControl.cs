/*
 * Builds the level's timeline in Start as an ordered chain of steps. Achievement recording begins,
 * the flow waits on the enemy count, leaves the Zwischenplatz and shows text. Two look-at
 * teleports follow, each followed by a wave and floating text. The last wave is paced by a 3-2-1
 * text countdown before a final AGAIN. The ending fades the submaster audio, floods the main text
 * sequence with SUPER HOT, settles achievements for the tutorial level and pops the pyramid in
 * from zero scale before passing it to LoadLevelVR.
 */
using UnityEngine;
using DG.Tweening;
using Utilities;
using Utilities.CameraEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// This is the MindWave tutorial. MindWave is always on here, and the level ends by loading
/// DorbebexVR_Graveyard through the final pyramid.
/// </summary>
public class BeltatixVR_TheyAreYourToolsFlowControl : LevelTimeline {
    //--Variables---------------------------------------------------------------

    public GameObject FirstEnemies;
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GunPickup Item;
    /// <summary>
    /// Deactivated right after ExitZwischenplatz.
    /// </summary>
    public GameObject ZwischenObjects;
    public GameObject FinalPyramid;
    /// <summary>
    /// Look-at markers shrunk to zero scale in Start and activated later; looking at one teleports
    /// the player to the TeleportTo object with the same number.
    /// </summary>
    public GameObject LookAtPyramid1;
    public GameObject LookAtPyramid2;
    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    /// <summary>
    /// Only their positions are used, as text anchors; after the second teleport every anchored
    /// message uses SuperText3.
    /// </summary>
    public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject Monitorki;




    //-----------------------------------------

    //--Methods-----------------------------------------------------------------

    void Start() {
        Init();
        LookAtPyramid1.transform.localScale = Vector3.zero;
        LookAtPyramid2.transform.localScale = Vector3.zero;
        TurnMindWaveOn();

        // Starts the three recordings that the pyramid ending resolves: ChosenOne is broken and
        // the other two are ended.
        ExecuteFunction(() => {
            AchievementsSystem.StartRecording(AchievementId.NewPerspective, null);
            AchievementsSystem.StartRecording(AchievementId.FitnessClub, null);
            AchievementsSystem.StartRecording(AchievementId.ChosenOne, null);
        });
        WaitRealtime(.5f);
        // ExitZwischenplatz is held until this enemy gate passes.
        EnemyCountBelow(1);
        ExitZwischenplatz(true, false);
        Deactivate(ZwischenObjects);
        WaitRealtime(3);

        ExecuteFunction(() => {
            // MindBlown is unlocked in the same step as the MIND BLOWN text, 3 s after leaving the
            // Zwischenplatz.
            AchievementsSystem.UnlockTriggerAchievement(AchievementId.MindBlown, null);
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("MIND;BLOWN", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1f)
                .SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });

        WaitRealtime(3);
        Activate(LookAtPyramid1);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtPyramid1, TeleportTo1);
        // The second wave spawns only after the first teleport.
        SpawnEnemy(SecondEnemies);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>TRY;S>AGAIN", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
        });
        WaitRealtime(.5f);
        EnemyCountBelow(1);

        WaitRealtime(.5f);


        Activate(LookAtPyramid2);
        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtPyramid2, TeleportTo2);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>AGAIN", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        SpawnEnemy(ThirdEnemies);

        WaitRealtime(.5f);
        // The countdown starts once the gate at 2 passes; the gate at 1 comes only after the
        // countdown.
        EnemyCountBelow(2);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("3", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        // The countdown uses Wait rather than WaitRealtime: gaps of 1, 1 and 0.6 s separate 3, 2,
        // 1 and AGAIN, 2.6 s in all.
        Wait(1f);
        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("2", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });
        Wait(1f);
        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("1", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        Wait(.6f);
        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>AGAIN", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        EnemyCountBelow(1);
        WaitRealtime(3);

        ExecuteFunction(() => {
            MonoBehaviourSingleton<MindController>.Instance
                .Sequence()
                .AddWord("H>YOU'RE;ALMOST;READY", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });

        WaitRealtime(3);

        ExecuteFunction(() => {
            // Fades the submaster over 0.5 s and queues 100 SUPER/HOT pairs, 200 words, on the
            // main sequence instead of a positioned Sequence.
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
        // The pyramid is activated and then, in the next step, reset to zero scale and tweened to
        // full size over 0.5 s; SetUpdate(true) keeps the tween on unscaled time.
        Activate(FinalPyramid);
        ExecuteFunction(() => {
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.MindwaveTutorial, null);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.MindwaveTutorial, null);
            AchievementsSystem.BreakRecording(AchievementId.ChosenOne, null);
            AchievementsSystem.EndRecording(AchievementId.FitnessClub, null);
            AchievementsSystem.EndRecording(AchievementId.NewPerspective, null);
            FinalPyramid.transform.localScale = Vector3.zero;
            FinalPyramid.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnStart(() => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128);
            });

        });
        Deactivate(ZwischenObjects);
        // The pyramid's GunPickup is the exit item that leads to DorbebexVR_Graveyard.
        LoadLevelVR("DorbebexVR_Graveyard", FinalPyramid.GetComponent<GunPickup>());


    }
}
