/*
 * Scripts the lotus road level. After the intermission pickup, five enemy groups are fought across
 * three glance teleports. The intermission objects are then hidden and a pyramid appears that
 * leads to HackerRoomVR. Start only queues the steps: the glance scales and loading-progress
 * resets run immediately, while everything inside ExecuteFunction waits its turn in the timeline.
 */
using DG.Tweening;
using UnityEngine;

public class DorbebexVR_LotusRoadFlowControl : LevelTimeline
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


 [Header("Teleports")]
 public GameObject TeleportTo1;
 public GameObject TeleportTo2;
 public GameObject TeleportTo3;

 [Header("Glances")]
 public GameObject LookAtTeleport1;
 public GameObject LookAtTeleport2;
 public GameObject LookAtTeleport3;

 public GameObject HighWaySign;

 public GameObject BridgeCrush;
 public GameObject GunsFlying;
 public GameObject Falling_Track;
 public Animator Falling_Track_Animator;

 public GameObject FinalPyramid;

    private void Start()
    {
        Init();

        // Bridge, sign and falling track are hidden by the first queued step; only the sign is
        // activated again later, after the fourth group spawns.
        ExecuteFunction(delegate
        {
            BridgeCrush.gameObject.SetActive(false);
            HighWaySign.gameObject.SetActive(false);
            Falling_Track.SetActive(false);
        });


        // Zero scale keeps the three glance targets from rendering until their Activate steps.
        LookAtTeleport1.transform.localScale = Vector3.zero;
        LookAtTeleport2.transform.localScale = Vector3.zero;
        LookAtTeleport3.transform.localScale = Vector3.zero;


        // Controller fields and shader global are reset together so the loading progress reads 0
        // everywhere at level start.
        GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0.0f);
        PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, "Pick It Up");

        SpawnEnemy(FirstEnemies);

        WaitRealtime(1);

        EnemyCountBelow(1);


        WaitRealtime(2f);

        Activate(LookAtTeleport1);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport1, TeleportTo1, null, true);



        // Two groups spawn at once, and EnemyCountBelow(1) waits until both are cleared.
        SpawnEnemy(SecondEnemies);
        SpawnEnemy(ThirdEnemies);
        WaitRealtime(0.5f);
        EnemyCountBelow(1);


        Activate(LookAtTeleport2);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport2, TeleportTo2, null, true);



        SpawnEnemy(ForthEnemies);
        WaitRealtime(0.5f);

        Activate(HighWaySign);


        EnemyCountBelow(1);
        // Waits 4 s real time after the fourth group is cleared, the longest pause before any
        // glance target.
        WaitRealtime(4);

        Activate(LookAtTeleport3);

        WaitUntilPlayerLooksAtObjectAndTeleport(LookAtTeleport3, TeleportTo3, null, true);


        SpawnEnemy(FifthEnemies);

        EnemyCountBelow(1);

        ExecuteFunction(() =>
        {
            ZwischenObjects.SetActive(false);
            // The null test also covers a destroyed pickup, so hiding is skipped when Item is
            // gone.
            if (Item != null && Item.gameObject != null)
            {
                Item.gameObject.SetActive(false);
            }
        });

        ExecuteFunction(() =>
        {
            flow.AudioFadeOutSubmasterChannel(0.5f);

            // 100 passes queue 200 words, one SUPER and one HOT each, on the main sequence after
            // the submaster fade is started with 0.5.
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
            // The pyramid starts at zero scale, and DOScale grows it to 1 over 0.5 s with an
            // OutBack overshoot; SetUpdate(true) keeps it independent of Time.timeScale.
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


        var vrTextHolder = SpawnVRTextInWorld("grab", FinalPyramid.transform);


        Deactivate(ZwischenObjects);

        // FinalPyramid must carry a GunPickup, since that component is what LoadLevelVR receives.
        LoadLevelVR("HackerRoomVR", FinalPyramid.GetComponent<GunPickup>());
    }
}
