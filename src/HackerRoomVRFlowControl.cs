/*
 * Drives the scripted sequences of the hacker room scene. Start picks one flow from the level the
 * player just left, the save flags and the demo setting. Each flow method then lays out monitor
 * screens, text and voice cues, waits and player-gated phases. Start returns void and never
 * yields, so the WaitRealtime and NewPhase calls cannot pause it; these methods instead record
 * steps that run afterwards in the order they were added, and lambdas given to ExecuteFunction
 * hold the work for each step. Locals captured by several lambdas, such as timeToSay or
 * grabbedByRightHand, carry state from one step to a later one, and the static CurrentFlow and
 * VisitedHackerRoom keep state across reloads of the scene.
 */
using DG.Tweening;
using UnityEngine;
using Utilities.CameraEffects;

/// <summary>
/// Scene component built on LevelTimeline. Its inspector fields wire in the monitors, headset,
/// floppy drive and disk, pickups and teleport markers that the flows drive. Start lays out at most
/// one flow per scene load.
/// </summary>
public class HackerRoomVRFlowControl : LevelTimeline
{
    [Header("Global Thingies")]
    public MonitorScreenDistributorSwitcher FrontMiddleMonitor;
    public MonitorScreenDistributorSwitcher FrontLeftMonitor;
    public MonitorScreenDistributorSwitcher FrontRightMonitor;
    public MonitorScreenDistributorSwitcher NearWindowMonitor;
    public VRHeadset Headset;
    public DiskDrive FloppyDrive;
    /// <summary>
    /// The disk the flows wait on. Their steps watch for it being picked up or going into
    /// FloppyDrive.
    /// </summary>
    public SUPERHOTFloppy FloppyToInsert;

    [Header("Demo Ending")]
    public GameObject WelcomeTextPosition;
    public GameObject ThankYouTextPosition;
    public GameObject PlayerHead;
    public GameObject BlackCube;
    public GameObject ZwischenplatzObjects;
    /// <summary>
    /// Pistol placed in the Zwischenplatz by PrepareZwischenplatz. ShootYourselfInHead makes it
    /// undroppable with infinite ammo, while HackerGameFinished hides it.
    /// </summary>
    public GunPickup ZwischenActivator;
    /// <summary>
    /// In HackerGameFinished a shot from one of these two pistols ends the level-select phase, and
    /// VRModifiers.Instance.Endless picks which one counts.
    /// </summary>
    public GunPickup LevelSelectActivator;
    public GunPickup EndlessSelectActivator;
    public Transform TeleportToZwishenplatzMarker;
    /// <summary>
    /// Every entry is switched off in DEMOENDING in the same step that shows BlackCube.
    /// </summary>
    public GameObject[] objectsDisabledInDemo;
    /// <summary>
    /// Holds the AudioSource of the latest SUPER or HOT clip started by the demo monitor's frame
    /// callback; each new clip replaces the reference.
    /// </summary>
    AudioSource superhotAudioLoop = null;

    [Header("Final Hacker")]
    public GunPickup RealPistol;
    /// <summary>
    /// Looking at DoorHandle ends the first HackerFinal phase, after which Door is turned to 180
    /// degrees about Y.
    /// </summary>
    public Transform Door;
    public Transform DoorHandle;
    public GameObject FinalPyramid;
    /// <summary>
    /// Destination for the avatar after the final headshot and for the demo's closing text.
    /// </summary>
    public GameObject TeleportToBlackZwishenplatz;

    [Header("Other Hackerrooms")]
    public GameObject CrashSoundHacker2;
    public GameObject DisckHacker4;
    public RippleSwitcher MonitorRipple;
    public GameObject SoundMiddleHaker4;
    public GameObject SoundLeftHaker4;
    public GameObject SoundNearWindowHaker4;
    public GameObject SoundRightHaker4;
    public GameObject SoundOfObedience4;
    public GameObject SoundLeftHaker5;
    public GameObject SoundNearWindowHaker5;
    public GameObject SoundRightHaker5;
    public GameObject FloppyHacker5;

    public GameObject HR1RadioZwischen;
    public GameObject HR1RadioL;
    public GameObject HR1RadioR;

    public GameObject HR2RadioL;
    public GameObject HR2RadioR;

    public GameObject HR3RadioL;
    public GameObject HR3RadioR;

    public GameObject HR4RadioL;
    public GameObject HR4RadioR;

    public GameObject HR5RadioL;
    public GameObject HR5RadioR;

    public GameObject HR6RadioL;
    public GameObject HR6RadioR;
    /// <summary>
    /// Source object for the three voice lines in Hacker4.
    /// </summary>
    public GameObject HandlerRadioVoice;

    public GameObject KnockingSound;
    public GameObject DoorOpeningSound;

    public DaytimeController daytimeController;
    public GameObject LevelSelectParent;
    public GameObject EndlessLevels;

    /// <summary>
    /// Static, so it keeps the last flow set by SwitchActiveHackerroom across scene loads and can
    /// be read without an instance.
    /// </summary>
    public static HackerFlows CurrentFlow;

    /// <summary>
    /// Static flag read by HackerGameFinished. While it is false that flow shows the headset,
    /// messages and disk prompt; once it is true the flow teleports straight to the Zwischenplatz.
    /// A step in that flow sets it true, and a successful level-select shot sets it back to false.
    /// </summary>
    public static bool VisitedHackerRoom = false;
    /// <summary>
    /// Runs Init, then settles the save flags before choosing a flow. The checks go in order: demo
    /// first, then finished game, then previous level.
    /// </summary>
    void Start()
    {
        Init();

        // When progressRestart is set and the scene was reached from HackerRoomVR itself, both
        // progressRestart and repeatingGame are cleared. The finished-game test below therefore
        // reads the cleared value.
        if ((bool)VRSaveManager.Instance.GetValue("progressRestart", false))
        {
            if (LevelSetupVR.PreviousLevelName == "HackerRoomVR")
            {
                VRSaveManager.Instance.SetValue("progressRestart", false);
                VRSaveManager.Instance.SetValue("repeatingGame", false);
            }
        }

        // Runs before every branch, including the demo, so its steps come ahead of any flow's
        // steps.
        SpecialHackerInit();
        // Demo mode overrides every save flag: DEMOENDING runs instead of any story flow.
        if (VrGame.DemoMode)
        {
            DEMOENDING();
            return;
        }
        // && binds tighter than ||, so this reads none OR (gameFinished AND NOT progressRestart).
        // Example: gameFinished true with progressRestart true gives false, unless the previous
        // level is none or the block above cleared progressRestart because the player came from
        // HackerRoomVR.
        if (LevelSetupVR.PreviousLevelName == "none" ||
            ((bool)VRSaveManager.Instance.GetValue("gameFinished", false)) && !(bool)VRSaveManager.Instance.GetValue("progressRestart", false))
        {
            HackerGameFinished();
            return;
        }

        // Each previous level maps to one flow, the reverse of GetPreviousLevel. The names are
        // distinct, so at most one branch matches, and an unlisted name lays out no flow. Example:
        // arriving from DorbebexVR_Helipad runs Hacker2.
        if (LevelSetupVR.PreviousLevelName == "BeltatixVR_AirportControl")
            Hacker1();
        if (LevelSetupVR.PreviousLevelName == "DorbebexVR_Helipad")
            Hacker2();
        if (LevelSetupVR.PreviousLevelName == "BeltatixVR_SHMUP")
            Hacker3();
        if (LevelSetupVR.PreviousLevelName == "BeltatixVR_Airplane")
            Hacker4();
        if (LevelSetupVR.PreviousLevelName == "DorbebexVR_TheRestaurant")
            Hacker5();
        if (LevelSetupVR.PreviousLevelName == "BeltatixVR_TowerTop")
            HackerFinal();
    }

    /// <summary>
    /// First hacker visit. Crystal hands and radios are set, and the ShootYourselfInHead sequence
    /// runs first. The monitors then ask for disk B, the flow waits for it in the drive, and the
    /// headset sends the player to BeltatixVR_AirportControl.
    /// </summary>
    void Hacker1()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker1);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker1();
        }, false);

        ExecuteFunction(() =>
        {
            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands();
        }, false);

        Activate(HR1RadioZwischen);
        Activate(HR1RadioL);
        Activate(HR1RadioR);

        ShootYourselfInHead();
        // Restores the scene's hand look and shows the avatar, running only after the headshot
        // sequence and its PopoutHeadset steps.
        ExecuteFunction(() =>
        {
            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
            VrTrackingSystem.Avatar.SetVisibile(true);
        }, false);

        ExecuteFunction(() =>
        {
            TimeControl.forcedTimeScale = 1.0f;

            AchievementsSystem.UnlockTriggerAchievement(AchievementId.YouArePrepared);
        }, false);

        SwitchMonitorScreen(FrontMiddleMonitor, "SuperHot");
        SwitchMonitorScreen(FrontRightMonitor, "SuperHot");
        SwitchMonitorScreen(FrontLeftMonitor, "SuperHot");
        SwitchMonitorScreen(NearWindowMonitor, "SuperHot");
        WaitRealtime(10.0f);
        // SuperHot holds for 10 seconds. The waits that follow stagger the change: the middle
        // screen switches first, the right 0.25 s later, the left at 0.40 s and the near-window
        // one at 0.50 s.
        SwitchMonitorScreen(FrontMiddleMonitor, "InsertDiscB");
        WaitRealtime(0.25f);
        SwitchMonitorScreen(FrontRightMonitor, "InsertDiscB");
        WaitRealtime(0.15f);
        SwitchMonitorScreen(FrontLeftMonitor, "InsertDiscB");
        WaitRealtime(0.1f);
        SwitchMonitorScreen(NearWindowMonitor, "InsertDiscB");
        WaitRealtime(0.05f);
        // Holds the flow until the disk is in the drive. The third argument is false here and in
        // every story flow; only the first-visit path of HackerGameFinished passes true.
        WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, false);

        SwitchMonitorScreen(FrontMiddleMonitor, "LoadingHappy");
        SwitchMonitorScreen(FrontRightMonitor, "LoadingHappy");
        SwitchMonitorScreen(FrontLeftMonitor, "LoadingHappy");
        SwitchMonitorScreen(NearWindowMonitor, "LoadingHappy");
        WaitRealtime(5);
        // The headset is activated before the put-on prompt appears, and the final step loads the
        // next level once the player puts it on.
        ActivateHeadset(Headset);
        SwitchMonitorScreen(FrontMiddleMonitor, "PleasePutOnHeadset");
        WaitRealtime(0.25f);
        SwitchMonitorScreen(FrontRightMonitor, "PleasePutOnHeadset");
        WaitRealtime(0.15f);
        SwitchMonitorScreen(FrontLeftMonitor, "PleasePutOnHeadset");
        WaitRealtime(0.1f);
        SwitchMonitorScreen(NearWindowMonitor, "PleasePutOnHeadset");

        WaitUntilPlayerHeadsetsAndLoadLevel("BeltatixVR_AirportControl", Headset);
    }

    /// <summary>
    /// Second visit. FrontMiddleMonitor is left untouched while the other three cycle text before
    /// settling on InsertDiscC. The disk, loading and headset steps then lead to
    /// DorbebexVR_TheBridge2.
    /// </summary>
    void Hacker2()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker2);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker2();
        }, false);

        // Hacker2 through HackerFinal each start with PopoutHeadset rather than the Zwischenplatz
        // headshot used by Hacker1.
        PopoutHeadset();

        Activate(HR2RadioL);
        Activate(HR2RadioR);

        ShowTextOnMonitor("rebooting|rebooting|rebooting|rebooting", FrontRightMonitor, 0.5f, 1.15f, "InsertDiscC");
        ShowTextOnMonitor("error|S>hardware;H>error|error|S>hardware;H>error", FrontLeftMonitor, 0.5f, 1.1f, "InsertDiscC");
        ShowTextOnMonitor("S>hardware;H>error|S>hardware;H>error|rebooting|rebooting", NearWindowMonitor, 0.5f, 1.0f, "InsertDiscC");

        WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, false);

        SwitchMonitorScreen(FrontRightMonitor, "Loading");
        SwitchMonitorScreen(FrontLeftMonitor, "Loading");
        SwitchMonitorScreen(NearWindowMonitor, "Loading");
        WaitRealtime(5);

        ActivateHeadset(Headset);
        SwitchMonitorScreen(FrontRightMonitor, "PleasePutOnHeadset");
        SwitchMonitorScreen(FrontLeftMonitor, "PleasePutOnHeadset");
        SwitchMonitorScreen(NearWindowMonitor, "PleasePutOnHeadset");
        WaitUntilPlayerHeadsetsAndLoadLevel("DorbebexVR_TheBridge2", Headset);
    }

    /// <summary>
    /// Third visit. Messages appear one by one, then the left screen plays its opening video and
    /// DisckHacker4 is activated. The player must pick up the floppy before the closing video and
    /// the usual insert, load and headset steps toward BeltatixVR_TheyAreYourTools.
    /// </summary>
    void Hacker3()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker3);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker3();
        }, false);

        PopoutHeadset();

        Activate(HR3RadioL);
        Activate(HR3RadioR);

        WaitRealtime(1f);
        ShowTextOnMonitor("YOU ARE;DEDICATED", FrontLeftMonitor, 999, 999, "loop");
        WaitRealtime(3f);
        ShowTextOnMonitor("YOU HAVE;S>POTENTIAL", FrontRightMonitor, 999, 999, "loop");
        WaitRealtime(3f);
        ShowTextOnMonitor("WE WILL;S>TEACH YOU", NearWindowMonitor, 999, 999, "loop");

        WaitRealtime(3f);
        ShowTextOnMonitor("S>REACH;H>INSIDE", FrontRightMonitor, 999, 999, "loop");
        WaitRealtime(0.2f);
        ShowTextOnMonitor("S>TAKE THE;H>DISK", NearWindowMonitor, 999, 999, "loop");
        WaitRealtime(0.15f);
        SwitchMonitorScreen(FrontLeftMonitor, "SzumLabiaOpeningVideo");
        WaitRealtime(3);
        SwitchMonitorScreen(FrontLeftMonitor, "SzumLabiaOpen");
        WaitRealtime(0.5f);

        Activate(DisckHacker4);

        // Set up just before the pick-up wait, so it is in place while the flow is held on the
        // floppy.
        SwitchVertexRippleFromFloppy(MonitorRipple, FloppyToInsert);
        WaitUntilPlayerPicksFloppyUp(FloppyToInsert);

        SwitchMonitorScreen(FrontLeftMonitor, "SzumLabiaClosingVideo");
        WaitRealtime(3);
        ShowTextOnMonitor("BODIES ARE;S>DISPOSABLE", FrontRightMonitor, 999, 999, "loop");
        WaitRealtime(0.2f);
        SwitchMonitorScreen(FrontLeftMonitor, "SuperHot");
        WaitRealtime(0.15f);
        ShowTextOnMonitor("MIND IS;SOFTWARE", NearWindowMonitor, 999, 999, "loop");

        WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, false);

        SwitchMonitorScreen(FrontRightMonitor, "Loading");
        WaitRealtime(0.25f);
        SwitchMonitorScreen(FrontLeftMonitor, "Loading");
        WaitRealtime(0.1f);
        SwitchMonitorScreen(NearWindowMonitor, "Loading");
        WaitRealtime(5);

        ActivateHeadset(Headset);
        SwitchMonitorScreen(FrontRightMonitor, "PleasePutOnHeadset");
        WaitRealtime(0.2f);
        SwitchMonitorScreen(FrontLeftMonitor, "PleasePutOnHeadset");
        WaitRealtime(0.25f);
        SwitchMonitorScreen(NearWindowMonitor, "PleasePutOnHeadset");
        WaitUntilPlayerHeadsetsAndLoadLevel("BeltatixVR_TheyAreYourTools", Headset);
    }

    /// <summary>
    /// Fourth visit. Three monitor lines are each paired with a HandlerRadioVoice clip, four
    /// seconds apart. The disk is then placed in the player's right hand instead of waiting for a
    /// pick-up, and the insert, load and headset steps lead to JalvazoVR_BeltatixDesperadosBar.
    /// </summary>
    void Hacker4()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker4);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker4();
        }, false);

        PopoutHeadset();

        Activate(HR4RadioL);
        Activate(HR4RadioR);

        WaitRealtime(5f);
        ShowTextOnMonitor("S>PROVE;H>YOUR;S>WORTH", FrontRightMonitor, 99, 99, "loop");

        // The clip is looked up when Hacker4 is called, not when the voice step runs, because the
        // indexer sits outside any lambda.
        PlayVoiceOnScene(HandlerRadioVoice, AudioManager.AudioClips["VoiceProveYourWorth"]);

        WaitRealtime(4f);
        ShowTextOnMonitor("S>REACH THE;H>PYRAMID", FrontLeftMonitor, 99, 99, "loop");

        PlayVoiceOnScene(HandlerRadioVoice, AudioManager.AudioClips["VoiceReachThePyramid"]);

        WaitRealtime(4f);
        ShowTextOnMonitor("OBEY", NearWindowMonitor, 99, 99, "loop");

        PlayVoiceOnScene(HandlerRadioVoice, AudioManager.AudioClips["VoiceObey"]);

        WaitRealtime(4f);

        ExecuteFunction(() =>
        {
            // DiskItself of the resolved floppy is the Pickup given to the right controller.
            Pickup flpObj = GetActual(FloppyToInsert).DiskItself;
            VrPickingSystem.PickupItem(VrTrackingSystem.Avatar.RightController, flpObj);

        }, false);

        WaitRealtime(1.0f);
        SwitchMonitorScreen(FrontRightMonitor, "InsertDiscEndless");
        WaitRealtime(0.15f);
        SwitchMonitorScreen(FrontLeftMonitor, "InsertDiscEndless");
        WaitRealtime(0.1f);
        SwitchMonitorScreen(NearWindowMonitor, "InsertDiscEndless");
        WaitRealtime(0.05f);
        WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, false);

        SwitchMonitorScreen(FrontRightMonitor, "Loading");
        SwitchMonitorScreen(FrontLeftMonitor, "Loading");
        SwitchMonitorScreen(NearWindowMonitor, "Loading");
        WaitRealtime(5f);

        ActivateHeadset(Headset);
        SwitchMonitorScreen(FrontRightMonitor, "PleasePutOnHeadset");
        SwitchMonitorScreen(FrontLeftMonitor, "PleasePutOnHeadset");
        SwitchMonitorScreen(NearWindowMonitor, "PleasePutOnHeadset");
        WaitUntilPlayerHeadsetsAndLoadLevel("JalvazoVR_BeltatixDesperadosBar", Headset);
    }

    /// <summary>
    /// Fifth visit. After timed prompts, two of them with voice lines, FloppyHacker5 appears with a
    /// drive sound and the player must take the disk. The floppy drive is then moved onto the head
    /// for the insert, and the flow calls LoadLevelInternal directly instead of using a headset
    /// load.
    /// </summary>
    void Hacker5()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker5);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker5();
        }, false);

        PopoutHeadset();

        WaitRealtime(4f);
        ShowTextOnMonitor("DESTROY;THE PYRAMID", FrontRightMonitor, 999, 999, "loop");
        PlayVoiceOnScene(SoundRightHaker5, AudioManager.AudioClips["VoiceDestroyThePyramid"], 1.0f);
        WaitRealtime(4f);
        ShowTextOnMonitor("YOU WILL;BE REWARDED", NearWindowMonitor, 999, 999, "loop");
        PlayVoiceOnScene(SoundNearWindowHaker5, AudioManager.AudioClips["VoiceYouWillBeRewarded"], 1.0f);
        WaitRealtime(4f);
        ShowTextOnMonitor("PREPARE;YOURSELF", FrontLeftMonitor, 999, 999, "loop");
        WaitRealtime(4f);

        // Activated only after the prompts, and the FloppyGoingOutFromDrive clip plays at its
        // position in the next step.
        Activate(FloppyHacker5);

        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("FloppyGoingOutFromDrive", FloppyHacker5.transform.position);
        }, false);

        WaitRealtime(0.5f);
        ShowTextOnMonitor("TAKE;THE DISC", FrontLeftMonitor, 999, 999, "loop");

        PlayVoiceOnScene(SoundLeftHaker5, AudioManager.AudioClips["VoiceTakeTheDisc"]);

        ShowTextOnMonitor("TAKE;THE DISC", FrontRightMonitor, 999, 999, "loop");
        ShowTextOnMonitor("TAKE;THE DISC", NearWindowMonitor, 999, 999, "loop");
        WaitUntilPlayerPicksFloppyUp(FloppyToInsert);

        ExecuteFunction(() =>
       {
           // The drive's parent, not the drive itself, is attached to the avatar head with zero
           // local offset. Everything under that parent then follows the head during the insert
           // wait that comes next.
           var actualDrive = GetActual(FloppyDrive);
           actualDrive.transform.parent.SetParent(VrTrackingSystem.Avatar.Head);
           actualDrive.transform.parent.localPosition = Vector3.zero;
       }, false);

        SwitchMonitorScreen(FrontRightMonitor, "DyskietkaDoGlowy");
        SwitchMonitorScreen(FrontLeftMonitor, "DyskietkaDoGlowy");
        SwitchMonitorScreen(NearWindowMonitor, "DyskietkaDoGlowy");

        WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, false);
        SwitchMonitorScreen(FrontRightMonitor, "Loading");
        SwitchMonitorScreen(FrontLeftMonitor, "Loading");
        SwitchMonitorScreen(NearWindowMonitor, "Loading");
        WaitRealtime(2);

        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(string.Empty, false, true, false);
        }, false);
        Wait(99999);
    }

    /// <summary>
    /// Final visit. A knock and handler screens lead to the door; looking at its handle opens it
    /// and sends the pyramid sliding in. Picking the pyramid up swaps it for RealPistol in the same
    /// hand. Shooting yourself with the pistol saves gameFinished, queues the SUPER HOT word chant
    /// and reloads HackerRoomVR, where Start then takes the HackerGameFinished path.
    /// </summary>
    void HackerFinal()
    {
        // FinalPyramid is deactivated first and activated again only after the door phase ends.
        Deactivate(FinalPyramid);

        SwitchActiveHackerroom(HackerFlows.HackerFinal6);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker6();
        }, false);

        PopoutHeadset();

        // These run immediately when the flow is laid out, not as steps: the pistol starts hidden,
        // never runs dry and cannot be dropped before it is handed over.
        RealPistol.gameObject.SetActive(false);
        PistolGun pistolScript = RealPistol.GetComponent<PistolGun>();
        pistolScript.InfiniteAmmo = true;
        RealPistol.Undroppable = true;

        WaitRealtime(4f);
        SwitchMonitorScreen(FrontLeftMonitor, "HandlerYouDidWell", "SzumyDywany");
        WaitRealtime(3f);
        Activate(KnockingSound);
        WaitRealtime(2f);
        SwitchMonitorScreen(FrontRightMonitor, "HandlerAnswerThat", "SzumyDywany");

        LevelPhase p = NewPhase();
        // Ends when IsPlayerLookingAtObject reports the handle within the 25.0f threshold, and the
        // steps after it wait for that.
        p.EndCondition(() => { return IsPlayerLookingAtObject(DoorHandle.gameObject, 25.0f); });

        Activate(FinalPyramid);
        ExecuteFunction(() =>
        {
            var actualDoor = GetActual(Door);
            // DOTween turns the door to Euler (0, 180, 0) over 2 seconds with InOutExpo easing;
            // RotateMode.Fast takes the shortest way round.
            actualDoor.DORotate(new Vector3(0, 180, 0), 2.0f, RotateMode.Fast).SetEase(Ease.InOutExpo);
        }, false);
        WaitRealtime(0.5f);
        Activate(DoorOpeningSound);
        WaitRealtime(0.5f);
        ExecuteFunction(() =>
        {
            // The target comes from the pyramid's position when this step runs: 4.9 units along
            // negative X over 10 seconds. Example: starting at x 3.0, it ends at x -1.9, slowing
            // down under OutExpo.
            FinalPyramid.transform.DOMove(new Vector3(FinalPyramid.transform.position.x - 4.9f, FinalPyramid.transform.position.y, FinalPyramid.transform.position.z), 10.0f).SetEase(Ease.OutExpo);
        }, false);

        LevelPhase l = NewPhase();
        // Ends when the ThrowableItem on the pyramid reports PickedByPlayer.
        l.EndCondition(() => { return FinalPyramid.GetComponent<ThrowableItem>().PickedByPlayer; });

        // Captured local shared by the next two steps. The first writes which hand held something,
        // and the second reads it to choose where RealPistol goes. It starts true, so the right
        // hand is the default.
        bool grabbedByRightHand = true;
        ExecuteFunction(() =>
        {
            // Every VrHandController in the scene shatters what it holds, and that includes the
            // pyramid just grabbed.
            var handsFound = GameObject.FindObjectsOfType<VrHandController>();
            foreach (var h in handsFound)
            {
                if (h.CurrentPickup != null)
                {
                    h.CurrentPickup.Shatter(true);
                }
            }
            // Read after shattering but before both CurrentPickup fields are cleared. A non-null
            // right pickup means the right hand; anything else means the left.
            grabbedByRightHand = VrTrackingSystem.Avatar.RightController.CurrentPickup != null ? true : false;
            VrTrackingSystem.Avatar.RightController.CurrentPickup = null;
            VrTrackingSystem.Avatar.LeftController.CurrentPickup = null;
        }, false);

        Activate(RealPistol.gameObject);
        ExecuteFunction(() =>
        {
            if (grabbedByRightHand == true)
                VrPickingSystem.PickupItem(VrTrackingSystem.Avatar.RightController, RealPistol);
            else
                VrPickingSystem.PickupItem(VrTrackingSystem.Avatar.LeftController, RealPistol);

        }, false);

        ExecuteFunction(() =>
        {
            (MonoBehaviourSingleton<PlayerActionsBase>.Instance as PlayerActionsVR).WaitingForHeadshot = true;
            // Each shot that misses the head floats a hint at the pistol's bounds center. The
            // normal is head minus pistol center, so the text faces the player.
            pistolScript.OnPlayerNotAimingAtHead = () =>
            {
                MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("you know\nwhat to do", 0f)
                .SetStyle(MindControlWordStyle.World)
                .SetPointAndNormal(pistolScript.GetComponentInChildren<Renderer>().bounds.center, -(pistolScript.GetComponentInChildren<Renderer>().bounds.center - VrTrackingSystem.Avatar.Head.position))
                .SetScale(0.25f)
                .SetDurationMultiplier(0.75f);
            };
        }, false);

        WaitRealtime(1f);
        SwitchMonitorScreen(FrontMiddleMonitor, "HandlerCollectYourReward", "SzumyDywany");
        SwitchMonitorScreen(FrontRightMonitor, "HandlerCollectYourReward", "SzumyDywany");
        SwitchMonitorScreen(FrontLeftMonitor, "HandlerCollectYourReward", "SzumyDywany");
        SwitchMonitorScreen(NearWindowMonitor, "HandlerCollectYourReward", "SzumyDywany");

        LevelPhase t = NewPhase();
        // The same end test as the Zwischenplatz headshot: the pistol must have fired while aimed
        // at the player.
        t.EndCondition(() => pistolScript.HasBeenShot && pistolScript.IsAimingAtPlayer);

        ExecuteFunction(() =>
        {
            // Saving gameFinished here is what sends the next Start to HackerGameFinished,
            // provided progressRestart is not set.
            VRSaveManager.Instance.SetValue("gameFinished", true);
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0;

            VrTrackingSystem.Avatar.transform.position = TeleportToBlackZwishenplatz.transform.position;

            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PistolShot");
            VrTrackingSystem.Avatar.SetVisibile(false);
            // Held items are hidden, not destroyed, after the avatar is moved to the black
            // Zwischenplatz and hidden.
            if (VrTrackingSystem.Avatar.RightController.CurrentPickup != null)
                VrTrackingSystem.Avatar.RightController.CurrentPickup.GameObject.SetActive(false);
            if (VrTrackingSystem.Avatar.LeftController.CurrentPickup != null)
                VrTrackingSystem.Avatar.LeftController.CurrentPickup.GameObject.SetActive(false);
        }, false);

        ExecuteFunction(() =>
        {
            flow.AudioFadeOutSubmasterChannel(0.5f);
        }, false);

        WaitRealtime(4);

        ExecuteFunction(() =>
        {
            // Queues 100 SUPER and HOT pairs, 200 words in all, into the main sequence in one
            // step. The 8-second wait after it is how long they run before the reload.
            const int Iterations = 100;
            for (int i = 0; i < Iterations; ++i)
                MonoBehaviourSingleton<MindController>.Instance.MainSequence()
                    .AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER", false).SetScale(1.3f)
                    .AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT", false).SetScale(1.3f)
                ;
        }, false);

        WaitRealtime(8);

        ExecuteFunction(() =>
        {
            // Reloads this scene; with gameFinished now saved, Start lays out HackerGameFinished.
            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, false, false);
        }, false);
        Wait(9999);
    }

    /// <summary>
    /// Post-game hub. It finishes a pending challenge, resets the level selectors, and either runs
    /// the first-visit reveal and disk prompt or teleports straight to the Zwischenplatz. It then
    /// marks the selectors and waits for a shot from the level-select or endless pistol before
    /// reloading HackerRoomVR.
    /// </summary>
    void HackerGameFinished()
    {
        // Outside level-selection mode, an active challenge is cleared and finished as soon as the
        // flow is laid out.
        if (ChallengeManager.InChallenge && !VRModifiers.Instance.LevelSelection())
        {
            ChallengeManager.Instance.ClearMods();
            ChallengeManager.Instance.FinishChallenge();
        }
        // Initialize runs on every LevelSelect in the scene before the speedrun and endless steps
        // below recolour or hide them.
        LevelSelect[] levelSelect = GameObject.FindObjectsOfType<LevelSelect>();
        foreach (var select in levelSelect)
        {
            select.Initialize();
        }

        SwitchActiveHackerroom(HackerFlows.HackerGameFinished7);
        // Hidden at once, so the Zwischenplatz headshot pistol does not appear in this flow.
        ZwischenActivator.gameObject.SetActive(false);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker7();
        }, false);

        // VisitedHackerRoom is read while the flow is laid out, so a value set by a later step
        // only affects the next load.
        if (VisitedHackerRoom == false)
        {
            PopoutHeadset();
            ExecuteFunction(() =>
            {
                VrTrackingSystem.Avatar.LeftController.CurrentController.SwitchCrystalHandsToDeffered();
                VrTrackingSystem.Avatar.RightController.CurrentController.SwitchCrystalHandsToDeffered();

                VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
                VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands();
            }, false);
            // The onOfUs flag makes these messages play once per save, because the last step of
            // this block stores it as true.
            if (!(bool)VRSaveManager.Instance.GetValue("onOfUs", false))
            {
                WaitRealtime(3f);
                ShowTextOnMonitor("ONE|OF|US", NearWindowMonitor, 0.6f, 1.2f);
                WaitRealtime(4f);
                ShowTextOnMonitor("YOU ARE;NOW FREE", FrontLeftMonitor, 999, 999, "loop");
                WaitRealtime(3f);
                ShowTextOnMonitor("TO REPLAY;SUPERHOT VR", FrontRightMonitor, 999, 999, "loop");
                WaitRealtime(4f);
                ShowTextOnMonitor("FOREVER", FrontRightMonitor, 999, 999, "loop");
                ShowTextOnMonitor("FOREVER", NearWindowMonitor, 999, 999, "loop");
                ShowTextOnMonitor("FOREVER", FrontLeftMonitor, 999, 999, "loop");
                WaitRealtime(4f);
                ExecuteFunction(() =>
                {
                    VRSaveManager.Instance.SetValue("onOfUs", true);
                }, false);
            }

            SwitchMonitorScreen(FrontMiddleMonitor, "InsertDiscEndless");
            WaitRealtime(0.25f);
            SwitchMonitorScreen(FrontRightMonitor, "InsertDiscEndless");
            WaitRealtime(0.15f);
            SwitchMonitorScreen(FrontLeftMonitor, "InsertDiscEndless");
            WaitRealtime(0.1f);
            SwitchMonitorScreen(NearWindowMonitor, "InsertDiscEndless");
            WaitRealtime(0.05f);
            WaitUntilPlayerInsertsDiskIntoDrive(FloppyToInsert, FloppyDrive, true);
            ActivateHeadset(Headset);
            // After the disk goes in, HeadsetOnTeleport moves the player to
            // TeleportToZwishenplatzMarker rather than loading a level.
            HeadsetOnTeleport("", TeleportToZwishenplatzMarker, Headset, FloppyDrive);
        }
        else
        {
            // Repeat visit. In a challenge, Endless picks which of LevelSelectParent and
            // EndlessLevels is shown; outside one, the endless set stays hidden. The camera is
            // switched to DeferredLighting before the teleport to the marker.
            ExecuteFunction(() =>
            {
                if (ChallengeManager.InChallenge)
                {
                    LevelSelectParent.SetActive(!VRModifiers.Instance.Endless);
                    EndlessLevels.SetActive(VRModifiers.Instance.Endless);
                }
                else
                {
                    EndlessLevels.SetActive(false);
                }

                ExitZwischenplatz(false, true);
                VrTrackingSystem.Avatar.Head.GetComponent<Camera>().renderingPath = UnityEngine.RenderingPath.DeferredLighting;
                TeleportVRInternal(TeleportToZwishenplatzMarker);
            }, false);
        }

        ExecuteFunction(() =>
        {
            // Returns early in a challenge without level selection, skipping selector marking, the
            // VisitedHackerRoom update and the hand cleanup.
            if (ChallengeManager.InChallenge && !VRModifiers.Instance.LevelSelection())
                return;

            // Speedrun modes hide every selector whose LevelName is not in the current challenge;
            // the rest are marked by comparing the stored best against the level's time.
            if (VRModifiers.Instance.SpeedrunGT || VRModifiers.Instance.SpeedrunRT)
            {
                LevelSelect[] levelSelectors = GameObject.FindObjectsOfType<LevelSelect>();
                foreach (var select in levelSelectors)
                {
                    bool isInChallenge = false;
                    for (int i = 0; i < ChallengeManager.Instance.GetCurrent().Levels.Count; i++)
                    {
                        if (ChallengeManager.Instance.GetCurrent().Levels[i].Name.Equals(select.LevelName))
                        {
                            isInChallenge = true;
                            break;
                        }
                    }

                    if (!isInChallenge)
                    {
                        select.gameObject.SetActive(false);
                        continue;
                    }

                    LevelSetupVR.LevelInfoVR li = MonoBehaviourSingleton<LevelSetupVR>.Instance.GetLevelByName(select.LevelName);
                    // A best of 0 counts as unfinished. Example with SpeedrunGT: BestGT 90 against
                    // GameTime 120 gives true, while BestGT 130 gives false. SpeedrunRT uses
                    // BestRT and RealTime the same way.
                    bool levelFinished = VRModifiers.Instance.SpeedrunGT ? (li.BestGT != 0 && li.BestGT < li.GameTime) : (li.BestRT != 0 && li.BestRT < li.RealTime);
                    select.SwitchMaterial(levelFinished);
                }
            }
            else if (VRModifiers.Instance.Endless)
            {
                LevelSelect[] levelSelectors = GameObject.FindObjectsOfType<LevelSelect>();
                foreach (var select in levelSelectors)
                {
                    LevelSetupVR.LevelInfoVR li = MonoBehaviourSingleton<LevelSetupVR>.Instance.GetLevelByName(select.LevelName);
                    // Strictly greater: BestKillCount 20 against KillsNeeded 20 leaves the
                    // selector unmarked, while 21 marks it.
                    bool levelFinished = li.BestKillCount > li.KillsNeeded;
                    select.SwitchMaterial(levelFinished);
                }
            }

            var floppyDrive = GameObject.FindObjectOfType<DiskDrive>();
            // In a challenge the flag is always set. Otherwise it is set only when the drive's
            // ResetProgressFloppy is false and repeatingGame is not saved.
            if (ChallengeManager.InChallenge || (!floppyDrive.ResetProgressFloppy && !(bool)VRSaveManager.Instance.GetValue("repeatingGame", false)))
                VisitedHackerRoom = true;
            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands();
            if (VrTrackingSystem.Avatar.LeftController.CurrentPickup != null)
            {
                // Unity's Destroy takes effect after the current update, so Drop on the next line
                // still reaches the pickup.
                Destroy(VrTrackingSystem.Avatar.LeftController.CurrentPickup.GameObject);
                VrTrackingSystem.Avatar.LeftController.CurrentPickup.Drop();
            }
            if (VrTrackingSystem.Avatar.RightController.CurrentPickup != null)
            {
                Destroy(VrTrackingSystem.Avatar.RightController.CurrentPickup.GameObject);
                VrTrackingSystem.Avatar.RightController.CurrentPickup.Drop();
            }
        }, false);

        // Both activators are set up immediately with infinite ammo and made undroppable,
        // whichever one the phase below watches.
        PistolGun pistolScript = LevelSelectActivator.GetComponent<PistolGun>();
        pistolScript.InfiniteAmmo = true;
        LevelSelectActivator.Undroppable = true;
        PistolGun pistolEndlessScript = EndlessSelectActivator.GetComponent<PistolGun>();
        pistolEndlessScript.InfiniteAmmo = true;
        EndlessSelectActivator.Undroppable = true;
        // Returns true at once in a challenge without level selection. Otherwise it ends when the
        // pistol for the current mode fires while aimed at the player. On that check the challenge
        // is cleared and finished, and VisitedHackerRoom is reset.
        this.NewPhase().EndCondition(() =>
        {
            if (ChallengeManager.InChallenge && !VRModifiers.Instance.LevelSelection())
                return true;

            bool shot = false;
            if (VRModifiers.Instance.Endless)
                shot = pistolEndlessScript.HasBeenShot && pistolEndlessScript.IsAimingAtPlayer;
            else
                shot = pistolScript.HasBeenShot && pistolScript.IsAimingAtPlayer;

            if (shot == true)
            {
                ChallengeManager.Instance.ClearMods();
                ChallengeManager.Instance.FinishChallenge();
                // To be safe
                VisitedHackerRoom = false;
            }

            return shot;
        });
        // Inside a challenge nothing is loaded here. Otherwise HackerRoomVR is reloaded with the
        // third argument true, unlike the false used at the end of HackerFinal.
        ExecuteFunction(() =>
        {
            if (ChallengeManager.InChallenge)
                return;
            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, true, false);
        }, false);
    }

    void PutHeadSetAndGoToBreakIn()
    {
        WaitRealtime(0.1f);
        ExitZwischenplatz(true);
    }

    /// <summary>
    /// Zwischenplatz headshot used by Hacker1 and the demo. The player is teleported to the
    /// Zwischenplatz and prompted, and the activator pistol is set up by PrepareZwischenplatz.
    /// After the activation wait the player must shoot while aiming at themselves, then is returned
    /// to the current room and given the headset.
    /// </summary>
    void ShootYourselfInHead()
    {
        ZwischenActivator.gameObject.SetActive(false);
        // Loading values are reset only when the shader control instance exists, and this check
        // runs as the flow is laid out.
        if (GlobalVRShaderValueControl.Instance != null)
        {
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
            GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
        }

        // Filled by a later step and read by the step after the activation wait, so the first
        // prompt can be cancelled. The two steps must keep this order, or the read finds null.
        MindControlWord timeToSay = null;

        ZwischenActivator.Undroppable = true;

        ExecuteFunction(() =>
        {
            TimeControl.forcedTimeScale = 1.0f;
            this.flow.AudioFadeInSubmasterChannel(0.5f);
            MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutBGFader();

            TeleportVRInternal(TeleportToZwishenplatzMarker);
        }, false);
        WaitRealtime(1.5f);

        ExecuteFunction(() =>
        {
            Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 1);
            timeToSay = MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>ARE YOU READY;H>TO PLAY?", 0.5f).SetDurationMultiplier(99).SetScale(1f).SetPointAndNormal(WelcomeTextPosition.transform.position, Vector3.zero);

            (MonoBehaviourSingleton<PlayerActionsBase>.Instance as PlayerActionsVR).WaitingForHeadshot = true;
        }, false);

        WaitRealtime(3f);
        // Three seconds after the prompt, the Zwischenplatz objects and the activator are
        // prepared, and WaitForZwischenplatzActivation holds the flow until it is triggered.
        PrepareZwischenplatz(ZwischenplatzObjects, ZwischenActivator);

        ExecuteFunction(() =>
        {
            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands();
        }, false);

        WaitForZwischenplatzActivation();
        ExecuteFunction(() =>
        {
            timeToSay.CancelDisplayingWord();
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>SHOW YOUR;H>DEDICATION", 30f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(WelcomeTextPosition.transform.position, Vector3.zero);
        }, false);

        PistolGun pistolScript = ZwischenActivator.GetComponent<PistolGun>();
        pistolScript.InfiniteAmmo = true;
        ExecuteFunction(() =>
        {
            TimeControl.forcedTimeScale = 1.0f;
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["HackerWeaponGrab"], ZwischenActivator.transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment);
            // Each time the player fires without aiming at the head, a small world-space hint
            // appears at the pistol, turned toward the head.
            pistolScript.OnPlayerNotAimingAtHead = () =>
            {
                MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("aim for\nthe head", 0f)
                .SetStyle(MindControlWordStyle.World)
                .SetPointAndNormal(pistolScript.GetComponentInChildren<Renderer>().bounds.center, -(pistolScript.GetComponentInChildren<Renderer>().bounds.center - VrTrackingSystem.Avatar.Head.position))
                .SetScale(0.25f)
                .SetDurationMultiplier(0.75f);
            };
        }, false);

        LevelPhase p = NewPhase();
        p.EndCondition(() => pistolScript.HasBeenShot && pistolScript.IsAimingAtPlayer);
        // After the shot, time scale is forced to 1 and held items are dropped and shattered. The
        // avatar is teleported to HackerRoomManager.Instance.CurrentRoom's marker, so the popout
        // that follows happens in the active room.
        ExecuteFunction(() =>
        {
            Time.timeScale = 1.0f;
            TimeControl.forcedTimeScale = 1.0f;
            if (VrTrackingSystem.Avatar.LeftController.CurrentPickup != null)
            {
                VrTrackingSystem.Avatar.LeftController.CurrentPickup.Drop();
                VrTrackingSystem.Avatar.LeftController.CurrentPickup.Shatter(true);
            }
            if (VrTrackingSystem.Avatar.RightController.CurrentPickup != null)
            {
                VrTrackingSystem.Avatar.RightController.CurrentPickup.Drop();
                VrTrackingSystem.Avatar.RightController.CurrentPickup.Shatter(true);
            }
            TeleportVRInternal(HackerRoomManager.Instance.CurrentRoom.TeleportMarker.transform);
        }, false);

        PopoutHeadset();
    }

    /// <summary>
    /// Demo ending. After the headshot sequence the room is stripped to the black cube, and the
    /// monitors switch to SuperHot one by one with voice synced to the middle screen's frames. A
    /// crescendo and fade lead to the black Zwischenplatz, then thank-you text and a five-step
    /// countdown end in DemoControlSystem.BeginRestartCountdown.
    /// </summary>
    void DEMOENDING()
    {
        SwitchActiveHackerroom(HackerFlows.Hacker1);
        ExecuteFunction(() =>
        {
            GetActual(daytimeController).SetHacker1();
            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleCrystalHands();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleCrystalHands();
        }, false);

        ShootYourselfInHead();
        WaitRealtime(0.1f);
        ExecuteFunction(() =>
        {
            for (int i = 0; i < objectsDisabledInDemo.Length; ++i)
                objectsDisabledInDemo[i].SetActive(false);

            BlackCube.SetActive(true);
            TimeControl.forcedTimeScale = 1.0f;
            VrTrackingSystem.Avatar.SetVisibile(false);
            VrTrackingSystem.Avatar.SetInteractive(false);
        }, false);

        WaitRealtime(2);

        SwitchMonitorScreen(FrontMiddleMonitor, "SuperHot");

        // Captured by the frame callback below and kept between calls, so SUPER and HOT alternate
        // instead of firing on every frame in their windows.
        bool FrameAudioPingPong = true;

        ExecuteFunction(() =>
        {
            MonitorScreenController msc = FrontMiddleMonitor.GetComponentInChildren<MonitorScreenController>();
            // Set through the type, so these static times are shared by every
            // MonitorScreenController.
            MonitorScreenController.time = 0.9f;
            MonitorScreenController.unscaledTime = 0.9f;
            msc.OnFrameSwitch = (int frameID) =>
            {
                // Both windows exclude their bounds: SUPER fires on frames 11 to 19 when the flag
                // is true, HOT on frames 77 to 86 when it is false. Example: frames 12, 15, 80 and
                // 83 play SUPER at 12 and HOT at 80 only.
                if (frameID > 10 && frameID < 20 && FrameAudioPingPong == true)
                {
                    superhotAudioLoop = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["SUPER"], FrontMiddleMonitor.transform.position, 0.4f, MonoBehaviourSingleton<AudioManager>.Instance.mixerAmbience);
                    FrameAudioPingPong = false;
                }
                else if (frameID > 76 && frameID < 87 && FrameAudioPingPong == false)
                {
                    superhotAudioLoop = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["HOT"], FrontMiddleMonitor.transform.position, 0.4f, MonoBehaviourSingleton<AudioManager>.Instance.mixerAmbience);
                    FrameAudioPingPong = true;
                }
            };
        }, false);
        WaitRealtime(2.5f);
        SwitchMonitorScreen(FrontRightMonitor, "SuperHot");
        WaitRealtime(2);
        SwitchMonitorScreen(FrontLeftMonitor, "SuperHot");
        WaitRealtime(1);
        SwitchMonitorScreen(NearWindowMonitor, "SuperHot");
        WaitRealtime(0.1f);

        ExecuteFunction(() =>
        {
            Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 1);
            GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = VrTrackingSystem.Avatar.transform.position;
            // TimeScale is set both before and after Play on the EnterZwischenplatz effect, so the
            // 0.1 value is in place on either side of the call.
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].TimeScale = 0.1f;
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].Play();
            MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].TimeScale = 0.1f;

            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["HackerCrescendo"]);

        }, false);

        WaitRealtime(6.5f);
        ExecuteFunction(() =>
        {
            this.flow.AudioFadeOutSubmasterChannel(10f);
        }, false);

        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            ScreenOverlayController.instance.FadeIn(true, 0.5f);
        }, false);

        WaitRealtime(0.5f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["HackerCrescendoEnd"]);
        }, false);

        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            TeleportVRInternal(TeleportToBlackZwishenplatz.transform);
        }, false);

        WaitRealtime(3);
        ExecuteFunction(() =>
        {
            // Clears the overlay set by the earlier FadeIn, flagging the next fade as a fade-in,
            // before the thank-you text appears at its anchor.
            ScreenOverlayController.instance.SetIntensity(0f, ScreenOverlayController.FADE_STATUS.FS_NEXT_IS_FADEIN);
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("H>THANK YOU;S>FOR PLAYING", 0.5f).SetDurationMultiplier(2.5f).SetScale(1.0f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);

        WaitRealtime(5f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>YOU CAN NOW SAFELY;H>TAKE OFF YOUR HEADSET", 0.5f).SetDurationMultiplier(2.5f).SetScale(1.0f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);

        WaitRealtime(5f);
        // Countdown words go out one second apart, from 5 down to 1; the last one keeps the
        // default duration multiplier.
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>DEMO RESTART IN;H>5", 0f).SetDurationMultiplier(0.5f).SetScale(1f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);
        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>DEMO RESTART IN;H>4", 0f).SetDurationMultiplier(0.5f).SetScale(1f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);
        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>DEMO RESTART IN;H>3", 0f).SetDurationMultiplier(0.5f).SetScale(1f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);
        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>DEMO RESTART IN;H>2", 0f).SetDurationMultiplier(0.5f).SetScale(1f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);
        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence().AddWord("S>DEMO RESTART IN;H>1", 0f).SetScale(1f).SetPointAndNormal(ThankYouTextPosition.transform.position, Vector3.zero);
        }, false);

        WaitRealtime(1f);
        ExecuteFunction(() =>
        {
            DemoControlSystem.BeginRestartCountdown();
        }, false);
        WaitRealtime(999999);
    }
    /// <summary>
    /// Sets the hacker-room shader global at once. As a step, it sets the player state to
    /// HackerRoom and restores the scene's hands and avatar visibility.
    /// </summary>
    void SpecialHackerInit()
    {
        Shader.SetGlobalFloat("_GlobalVRIsHackerRoom", 1);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.PlayerState = OmniVRMainScene.PlayerStateEnum.HackerRoom;

            VrTrackingSystem.Avatar.LeftController.CurrentController.ToggleHandsAppearanceBasedOnScene();
            VrTrackingSystem.Avatar.RightController.CurrentController.ToggleHandsAppearanceBasedOnScene();
            VrTrackingSystem.Avatar.SetVisibile(true);
        }, false);
    }

    /// <summary>
    /// As a step, numbers the four monitors' text canvases 0 to 3 in the order middle, right, left,
    /// near window.
    /// </summary>
    void PrepareMonitors()
    {
        ExecuteFunction(() =>
        {
            GetActual(FrontMiddleMonitor).textcanvasID = 0;
            GetActual(FrontRightMonitor).textcanvasID = 1;
            GetActual(FrontLeftMonitor).textcanvasID = 2;
            GetActual(NearWindowMonitor).textcanvasID = 3;
        }, false);
    }

    /// <summary>
    /// Reverse of Start's dispatch: maps a story flow to the level whose exit leads here. Example:
    /// Hacker4 gives BeltatixVR_Airplane, while HackerGameFinished7 or any other value gives an
    /// empty string.
    /// </summary>
    public static string GetPreviousLevel(HackerFlows flow)
    {
        if (flow == HackerFlows.Hacker1)
            return "BeltatixVR_AirportControl";
        if (flow == HackerFlows.Hacker2)
            return "DorbebexVR_Helipad";
        if (flow == HackerFlows.Hacker3)
            return "BeltatixVR_SHMUP";
        if (flow == HackerFlows.Hacker4)
            return "BeltatixVR_Airplane";
        if (flow == HackerFlows.Hacker5)
            return "DorbebexVR_TheRestaurant";
        if (flow == HackerFlows.HackerFinal6)
            return "BeltatixVR_TowerTop";

        return "";
    }

    /// <summary>
    /// Every flow begins here. CurrentFlow is set immediately, the room switch and canvas numbering
    /// follow, and time scale is forced back to 1 as a step.
    /// </summary>
    void SwitchActiveHackerroom(HackerFlows hackerId)
    {
        CurrentFlow = hackerId;
        SwitchActiveHackerroomInternal(hackerId);
        PrepareMonitors();
        ExecuteFunction(() =>
        {
            TimeControl.forcedTimeScale = 1.0f;
        }, false);
    }

    /// <summary>
    /// Places the headset at the head, exits the Zwischenplatz, then 0.05 s later pops it out and
    /// detaches it.
    /// </summary>
    void PopoutHeadset()
    {
        ExecuteFunction(() =>
        {
            var headset = GetActual(Headset);
            // Made kinematic so physics does not move it while it is parented to the head.
            headset.Rigidbody.isKinematic = true;
            headset.Snap = null;
            headset.HeadsetStartPosition = null;

            headset.transform.SetParent(VrTrackingSystem.Avatar.Head);
            // A head-relative offset and a 270-degree turn about Y place it at the head before
            // PopOut is called in the next step.
            headset.transform.localPosition = new Vector3(-0.015f, -0.2f, -0.01f);
            headset.transform.localRotation = Quaternion.Euler(0f, 270f, 0f);
            VrTrackingSystem.Avatar.HmdController.Camera.renderingPath = UnityEngine.RenderingPath.DeferredShading;
        }, false);
        ExitZwischenplatz(false, true);

        WaitRealtime(0.05f);
        ExecuteFunction(() =>
        {
            var headset = GetActual(Headset);
            headset.PopOut();
            // Unparented after PopOut, so it no longer follows the head.
            headset.transform.SetParent(null);
        }, false);
    }
}
