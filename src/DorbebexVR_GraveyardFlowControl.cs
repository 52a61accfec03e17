/*
 * Scripts the graveyard level as four waves joined by glance teleports, ending with a grabbable
 * pyramid that loads the next level. Start only queues steps for the LevelTimeline base. Direct
 * statements in Start, such as the scale resets and the MindWave check, run once while the queue
 * is built, while ExecuteFunction bodies run when their turn comes. Achievement recording brackets
 * the combat: ChosenOne is broken first, three recordings start after the first spawn, and the
 * closing step breaks or ends them. Each wave is cleared by EnemyCountBelow(1) before the next
 * glance target is shown.
 */
using DG.Tweening;
using UnityEngine;

public class DorbebexVR_GraveyardFlowControl : LevelTimeline
{
    [Header("WORLD ITEMS")]
    public GunPickup Item;
    public GameObject ZwischenObjects;

    [Header("Positions")]
    public GameObject TeleportTo1;
    public GameObject TeleportTo2;
    public GameObject TeleportTo3;
    public GameObject TeleportTo4;

    [Header("Teleports (Glances)")]
    public GameObject LookAtTeleport1;
    public GameObject LookAtTeleport2;
    public GameObject LookAtTeleport3;
    public GameObject LookAtTeleport4;

    [Header("Enemies")]
    public GameObject FirstEnemies;
    public GameObject SecondEnemies;
    public GameObject ThirdEnemies;
    public GameObject FourthEnemies;

    [Header("TXTSequences")]
    public GameObject SuperText1;
    public GameObject SuperText2;
    public GameObject SuperText3;
    public GameObject SuperText4;

    [Header("FinalPyramid")]
    public GameObject FinalPyramid;

    private void Start()
    {
        Init();



        // Zero scale keeps the four glance targets from rendering before their Activate steps,
        // whatever their state in the scene.
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;
        LookAtTeleport4.transform.localScale = Vector3.zero;


        // This runs immediately, ahead of every queued step, so ChosenOne is broken before the
        // StartRecording step below begins it again.
        AchievementsSystem.BreakRecording(AchievementId.ChosenOne);

        PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, string.Empty);


        // Checked once at build time; changing the modifier later in the level does not add or
        // remove this step.
        if (VRModifiers.Instance.MindWaveOn)
            TurnMindWaveOn();

        SpawnEnemy(FirstEnemies);

        // Queued after the first spawn, so recording begins with combat; the pyramid step at the
        // end breaks ChosenOne and ends the other two.
        ExecuteFunction(() =>
        {
            AchievementsSystem.StartRecording(AchievementId.NewPerspective);
            AchievementsSystem.StartRecording(AchievementId.FitnessClub);
            AchievementsSystem.StartRecording(AchievementId.ChosenOne);
        });

        Wait(0.15f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("H>BAM;S>BAM", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });




        EnemyCountBelow(1);


        Wait(0.25f);

        Activate(LookAtTeleport1);

       

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1, null, true);





        SpawnEnemy(SecondEnemies);

        EnemyCountBelow(1);



        Activate(LookAtTeleport2);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2);

        SpawnEnemy(ThirdEnemies);

        ExecuteFunction(() =>
        {
            // The third group spawns just before this step; the cap on high-quality AI is 3 here
            // and is lowered to 2 after the third teleport.
            EvneTiaManager.CURRENT.MaxNumberOfHighQualityAI = 3;


            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("H>LAST;H>WORDS ?", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(0.5f)
                .SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
        });


        Wait(1);

        Activate(LookAtTeleport3);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3);

        Wait(0.1f);

        ExecuteFunction(() =>
        {
            EvneTiaManager.CURRENT.MaxNumberOfHighQualityAI = 2;


            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("H>SURPRISE;S>MOTHERHACKERS", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText3.transform.position, Vector3.zero);
        });



        EnemyCountBelow(1);



        Activate(LookAtTeleport4);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport4, TeleportTo4, null, true);




        SpawnEnemy(FourthEnemies);

        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("H>OVER;S>and;H>OUT", 0.1f)
                .SetDurationMultiplier(1f)
                .SetScale(0.7f)
                .SetPointAndNormal(SuperText4.transform.position, Vector3.zero);
        });


        EnemyCountBelow(1);




        // The speedrun challenge is stopped once the fourth wave is cleared, before any closing
        // effects run.
        StopSpeedrunChallenge();
        
        



        ExecuteFunction(() =>
        {
            ZwischenObjects.SetActive(false);
            // Unity's overloaded null test also catches a destroyed pickup, so hiding is skipped
            // when Item is unassigned or already gone.
            if (Item != null && Item.gameObject != null)
            {
                Item.gameObject.SetActive(false);
            }
        });




        


        ExecuteFunction(() =>
        {
            flow.AudioFadeOutSubmasterChannel(0.5f);

            // Each of the 100 passes queues one SUPER and one HOT word on the main sequence, 200
            // words in all, after the submaster fade is started with 0.5.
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




        WaitRealtime(2);

        Activate(FinalPyramid);


        ExecuteFunction(() =>
        {
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.Graveyard);
            AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.Graveyard);

            AchievementsSystem.BreakRecording(AchievementId.ChosenOne);

            AchievementsSystem.EndRecording(AchievementId.FitnessClub);
            AchievementsSystem.EndRecording(AchievementId.NewPerspective);




            // Scale is zeroed before the tween so DOScale grows the pyramid from 0 to 1 over 0.5
            // s. OutBack overshoots past 1 before settling, and SetUpdate(true) makes it run
            // regardless of Time.timeScale.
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



        Deactivate(ZwischenObjects);

        // The pyramid's own GunPickup is handed over, so the FinalPyramid object must carry that
        // component; GetComponent returns null if it does not.
        LoadLevelVR("BeltatixVR_NewDarkAlley", FinalPyramid.GetComponent<GunPickup>());
    }
}
