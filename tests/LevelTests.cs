using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.CameraEffects;
using Xunit;

/// <summary>
/// J4 level catalogue, J6 attract mode, J19 level scripting, J20 endless mode, J21 hacker room hub,
/// J22 challenges, J23 achievements, J27 props: on the scenes a level would hold.
/// </summary>
public class LevelTests : GameTest
{
    private readonly List<string> errors = new List<string>();

    public LevelTests()
    {
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception)
        {
            errors.Add(message + "\n" + stack);
        }
    }

    /// <summary>
    /// The game's statics outlive a scene, so they are put back as a new run of the game has them.
    /// </summary>
    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        base.Dispose();
        ChallengeManager.InChallenge = false;
        ForgetModifiers();
        LevelSetupVR.PreviousLevelName = "none";
        LevelTimeline.Instances.Clear();
        HackerRoomVRFlowControl.VisitedHackerRoom = false;
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.ProgressStats.Clear();
    }

    /// <summary>
    /// The modifiers are read from the save when first used in a run.
    /// </summary>
    private static void ForgetModifiers() =>
        typeof(VRModifiers).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

    /// <summary>
    /// What the boot scene keeps across loads (LevelSetupVR, the delayed invokes, the challenges).
    /// </summary>
    private static void BootObjects()
    {
        var boot = new GameObject("VRLaunch");
        boot.AddComponent<LevelSetupVR>();
        boot.AddComponent<DelayedInvokeMarshal>();
        boot.AddComponent<ChallengeManager>();
    }

    /// <summary>
    /// What every level scene holds besides its script: the player rig and the scene singletons, and
    /// the level's sub-scene, which waits paused until the Zwischenplatz is left.
    /// </summary>
    private static void LevelScene()
    {
        SceneObjects();
        Folders.Instance.gameObject.AddComponent<OmniVRSubScene>();
    }

    private static void SceneObjects(params Type[] systems)
    {
        PlayerRig.Build(VrDevice.HtcVive, systems);
        var scene = new GameObject("Scene");
        scene.AddComponent<GlobalVRShaderValueControl>();
        scene.AddComponent<GlobalShaderValueControl>();
        scene.AddComponent<MindController>();
        scene.AddComponent<OmniVRMainScene>();
        scene.AddComponent<AIEnvironment>();
        scene.AddComponent<EvneTiaManager>();
        foreach (string effect in new[] { "EnterZwischenplatz", "ExitZwischenplatz", "PlatzSciemPunch", "StaticPunch" })
        {
            CameraEffectsManager.Instance.Effects.Add(new CameraEffect { Name = effect });
        }
    }

    /// <summary>
    /// Registers the level scene (built by build, or as a plain level) and loads it.
    /// </summary>
    private static void Open(string level, Action build = null)
    {
        Engine.RegisterScene(level, build ?? LevelScene);
        SceneManager.LoadScene(level);
        Frames(2);
    }

    private static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// True when a word with this text is on show, in the world or on a canvas.
    /// </summary>
    private static bool Shown(string text) =>
        UnityEngine.Object.FindObjectsOfType<TextMesh>().Any(t => t.text == text) ||
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == text);

    [Fact]
    public void AfterTheIdleTimeTheAttractSceneIsLoaded()
    {
        int loads = 0;
        Engine.RegisterScene("AttractPC", () => loads++);
        var player = new GameObject("_Player");
        new GameObject("Attract").AddComponent<AttractMode>();
        Frames(1);
        // The game is paused: the idle timer runs on real time all the same, and a move restarts it.
        Time.timeScale = 0f;
        Frames(1, 60000f);
        player.transform.position = Vector3.forward;
        Frames(2, 60000f);
        Assert.Equal(0, loads);
        Frames(3, 30000f);
        Assert.Equal((1, "AttractPC"), (loads, Active));

        // The menu loads it as well once nothing was pressed for as long.
        new GameObject("AttractMenu").AddComponent<AttractModeMenu>();
        Frames(1);
        Frames(1, 90000f);
        Assert.Equal(1, loads);
        Frames(2, 10000f);
        Assert.Equal(2, loads);
    }

    [Fact]
    public void LevelsFollowTheListTheFinishedGameLeadsToTheHubAndAChallengePicksItsLevel()
    {
        BootObjects();
        var setup = LevelSetupVR.Instance;
        foreach (var name in new[] { "BeltatixVR_Dojo", "BeltatixVR_AirportControl", "HackerRoomVR" })
        {
            Engine.RegisterScene(name, LevelScene);
        }
        Open("BeltatixVR_Corridor");

        // A finished level loads the one after it in the list, and that one is saved as the highest.
        setup.LoadLevelInternal();
        Seconds(2.5f);
        Assert.Equal("BeltatixVR_Dojo", Active);
        Assert.Equal("BeltatixVR_Dojo", VRSaveManager.Instance.GetValue("highestfinishedLevel"));

        // Once the game is finished the hub room follows instead; it is not saved as the highest.
        VRSaveManager.Instance.SetValue("gameFinished", true);
        setup.LoadLevelInternal();
        Seconds(2.5f);
        Assert.Equal("HackerRoomVR", Active);
        Assert.Equal("BeltatixVR_Dojo", VRSaveManager.Instance.GetValue("highestfinishedLevel"));
        Assert.Equal(true, VRSaveManager.Instance.GetValue("finishedInHacker"));

        // During a challenge the challenge picks the level, whatever name is asked for.
        ChallengeManager.Instance.StartNewChallenge(ChallengeManager.Instance.GetChallengeByName("NoGunsAllowed"));
        setup.LoadLevelInternal("BeltatixVR_Corridor");
        Seconds(2.5f);
        Assert.Equal("BeltatixVR_AirportControl", Active);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    /// <summary>
    /// A level script as the levels write them: phases queued in Start, run in order by the timeline.
    /// </summary>
    private class ScriptedLevel : LevelTimeline
    {
        public GameObject Target;
        public GameObject Marker;
        public GunPickup Pyramid;
        public readonly List<string> Ran = new List<string>();

        public override void Start()
        {
            Init();
            ExecuteFunction(() => Ran.Add("start"));
            Wait(1f);
            ExecuteFunction(() => Ran.Add("waited"));
            EnemyCountBelow(1);
            ExecuteFunction(() => Ran.Add("cleared"));
            DisplayText("CLEARED");
            TeleportVR(Target, null, Marker);
            ExecuteFunction(() => Ran.Add("teleported"));
            LoadLevelVR("BeltatixVR_Dojo", Pyramid);
        }
    }

    /// <summary>
    /// A pickup as a level holds it (a pyramid, an item), made active in the scene.
    /// </summary>
    private static T Item<T>(string name, Vector3 position) where T : GunPickup
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A living enemy as the manager counts it; the kill path unregisters it.
    /// </summary>
    private static EvneTiaController Enemy()
    {
        var go = new GameObject("Enemy");
        go.SetActive(false);
        var enemy = go.AddComponent<EvneTiaController>();
        EvneTiaManager.CURRENT.controllers.Add(enemy);
        return enemy;
    }

    [Fact]
    public void ALevelScriptRunsItsPhasesInOrderAndLoadsTheNextLevel()
    {
        BootObjects();
        Engine.RegisterScene("BeltatixVR_Dojo", LevelScene);
        ScriptedLevel level = null;
        Open("BeltatixVR_Corridor", () =>
        {
            LevelScene();
            var go = new GameObject("Flow");
            go.SetActive(false);
            go.AddComponent<LevelFlowControl>();
            level = go.AddComponent<ScriptedLevel>();
            level.Target = new GameObject("TeleportTarget");
            level.Target.transform.position = new Vector3(5, 0, 5);
            level.Marker = new GameObject("Marker");
            level.Pyramid = Item<GunPickup>("Pyramid", new Vector3(0, 1, 1));
            go.SetActive(true);
        });
        var enemy = Enemy();
        TimeControl.forcedTimeScale = 1f;
        Frames(1);
        Assert.Equal(new[] { "start" }, level.Ran);

        Seconds(1.1f);
        Assert.Equal(new[] { "start", "waited" }, level.Ran);

        EvneTiaManager.CURRENT.UnregisterController(enemy);
        Seconds(0.5f);
        Assert.Equal(new[] { "start", "waited", "cleared", "teleported" }, level.Ran);
        Assert.True(Shown("CLEARED"));
        Assert.Equal(new Vector3(5, 0, 5.25f), PlayerRig.Avatar.transform.position);

        VrPickingSystem.PickupItem(PlayerRig.Right, level.Pyramid);
        Seconds(2.5f);
        Assert.Equal("BeltatixVR_Dojo", Active);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void TheCorridorScriptWaitsForItsItemClearsItsWaveAndLeadsToTheDojo()
    {
        BootObjects();
        Engine.RegisterScene("BeltatixVR_Dojo", LevelScene);
        BeltatixVR_CorridorFlowControl level = null;
        Open("BeltatixVR_Corridor", () =>
        {
            LevelScene();
            var go = new GameObject("BeltatixVR_CorridorFlowControl");
            go.SetActive(false);
            go.AddComponent<LevelFlowControl>();
            level = go.AddComponent<BeltatixVR_CorridorFlowControl>();
            level.FirstEnemies = new GameObject("FirstEnemies");
            level.ZwischenObjects = new GameObject("ZwischenObjects");
            level.ZwischenObjects.SetActive(false);
            level.Item = Item<GunPickup>("Item", new Vector3(0, 1, 0.5f));
            level.Item.gameObject.SetActive(false);
            level.FinalPyramid = Item<GunPickup>("FinalPyramid", new Vector3(0, 1, 1)).gameObject;
            level.FinalPyramid.SetActive(false);
            level.SuperText1 = new GameObject("SuperText1");
            go.SetActive(true);
        });
        var enemy = Enemy();
        Seconds(1f);
        // The Zwischenplatz and its item are shown; nothing else runs until the item is taken.
        Assert.True(level.ZwischenObjects.activeSelf && level.Item.gameObject.activeSelf);

        VrPickingSystem.PickupItem(PlayerRig.Right, level.Item);
        Seconds(2f);
        Assert.False(level.ZwischenObjects.activeSelf);
        Assert.True(Shown("MOVE"));
        Assert.False(level.FinalPyramid.activeSelf);

        // The wave cleared, the pyramid appears; taking it loads the next level.
        EvneTiaManager.CURRENT.UnregisterController(enemy);
        Seconds(1.2f);
        Assert.True(level.FinalPyramid.activeSelf);
        VrPickingSystem.PickupItem(PlayerRig.Left, level.FinalPyramid.GetComponent<GunPickup>());
        Seconds(2.5f);
        Assert.Equal("BeltatixVR_Dojo", Active);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void TheCarCarScriptEndsWithNoPyramidAndATriggerPressLoadsTheHub()
    {
        BootObjects();
        Engine.RegisterScene("HackerRoomVR", LevelScene);
        Open("BeltatixVR_CarCar", () =>
        {
            LevelScene();
            var go = new GameObject("BeltatixVR_CarCarFlowControl");
            go.SetActive(false);
            go.AddComponent<LevelFlowControl>();
            var level = go.AddComponent<BeltatixVR_CarCarFlowControl>();
            level.FirstEnemies = new GameObject("FirstEnemies");
            level.SecondEnemies = new GameObject("SecondEnemies");
            level.ThirdEnemies = new GameObject("ThirdEnemies");
            go.SetActive(true);
        });
        TimeControl.forcedTimeScale = 1f;
        Seconds(3f);
        Assert.False(Shown("GRAB"));
        Assert.Equal("BeltatixVR_CarCar", Active);

        PlayerRig.Vive(Controller.RightController).triggerPressed = true;
        Seconds(2.5f);
        Assert.Equal("HackerRoomVR", Active);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    private static GameObject Child(Transform parent, string name, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// An endless arena: its spawner (points A and B under Spawner/Points), the endless flow with two
    /// teleport points (the start turns on A, the other B) and the arena's own level script.
    /// </summary>
    private static void EndlessArena()
    {
        LevelScene();
        var spawner = new GameObject("Spawner").AddComponent<EvneTiaSpawner>();
        spawner.Endless = true;
        var points = Child(spawner.transform, "Points").transform;
        Child(points, "A");
        Child(points, "B");
        var template = Engine.CreatePrefab("EnemyTemplate");
        template.AddComponent<MeshRenderer>();
        spawner.Templates.Add(template.AddComponent<EvneTiaFactory>());

        var go = new GameObject("EndlessFlow");
        go.SetActive(false);
        var endless = go.AddComponent<EndlessVRFlowControl>();
        endless.teleportPyramidPrefab = Engine.CreatePrefab("TeleportPyramid").AddComponent<GunPickup>();
        endless.teleportToPoints = new List<Transform>();
        foreach (var (name, point, isStart) in new[] { ("StartPoint", "A", true), ("FarPoint", "B", false) })
        {
            var teleport = Child(null, name, new Vector3(isStart ? 0 : 10, 0, 0));
            var active = teleport.AddComponent<ActiveSpawningPoints>();
            active.isStart = isStart;
            active.ActiveSpawnerPointsList = new List<GameObject> { points.Find(point).gameObject };
            endless.teleportToPoints.Add(teleport.transform);
        }
        go.SetActive(true);

        var script = new GameObject("DorbebexVR_TheRoomEndlessFlowControl");
        script.SetActive(false);
        script.AddComponent<LevelFlowControl>();
        var room = script.AddComponent<DorbebexVR_TheRoomEndlessFlowControl>();
        room.ZwischenObjects = new GameObject("ZwischenObjects");
        room.Item = Item<GunPickup>("Item", new Vector3(0, 1, 0.5f));
        script.SetActive(true);
    }

    [Fact]
    public void InEndlessModeKillsRaiseTheWavesAndTheBestKillsAreSaved()
    {
        BootObjects();
        ThrowableItem pyramid = null;
        Open("HackerRoomVR", () =>
        {
            LevelScene();
            // A level selector of the hub: picking its pyramid loads its level.
            var selectObject = new GameObject("SelectTheRoom");
            selectObject.SetActive(false);
            pyramid = Item<ThrowableItem>("Pyramid", Vector3.up);
            pyramid.unpickableByEnemy = true;
            pyramid.transform.SetParent(selectObject.transform);
            var select = selectObject.AddComponent<LevelSelect>();
            select.LevelName = "DorbebexVR_TheRoomEndless";
            selectObject.SetActive(true);
            var selector = new GameObject("ReturnTohacker").AddComponent<ReturnTohacker>();
            selector.Pyramid = select;
            selector.SelectedPyramide = pyramid;
        });
        Engine.RegisterScene("DorbebexVR_TheRoomEndless", EndlessArena);
        ChallengeManager.Instance.StartNewChallenge(ChallengeManager.Instance.GetChallengeByName("Endless"));
        EndlessVRFlowControl.lastKillCount = 7;
        VrPickingSystem.PickupItem(PlayerRig.Right, pyramid);
        Seconds(1f);
        Assert.Equal(("DorbebexVR_TheRoomEndless", 0), (Active, EndlessVRFlowControl.lastKillCount));
        var endless = UnityEngine.Object.FindObjectOfType<EndlessVRFlowControl>();
        var spawner = UnityEngine.Object.FindObjectOfType<EvneTiaSpawner>();
        Assert.False(spawner.enabled);
        VrPickingSystem.PickupItem(PlayerRig.Right, GameObject.Find("Item").GetComponent<GunPickup>());
        Seconds(0.5f);
        Assert.True(spawner.enabled);

        // Each kill is counted and shown; three kills end the first wave and bring the pyramid.
        var enemies = Enumerable.Range(0, 3).Select(i => Enemy()).ToList();
        Frames(1);
        foreach (var enemy in enemies)
        {
            EvneTiaManager.CURRENT.UnregisterController(enemy);
            Frames(1);
        }
        Assert.Equal((3, 2, 2, 3), (endless.totalKilled, endless.currentWave, spawner.MaxEnemiesOnScene, EndlessVRFlowControl.lastKillCount));
        Assert.Equal(new[] { "1", "2", "3" }, MindController.Instance.MainSequence().words.Select(w => w.word));
        var teleportPyramid = endless.GetComponentInChildren<GunPickup>();
        Assert.NotNull(teleportPyramid);

        // Breaking the pyramid takes the player to the other point, whose spawn points turn on.
        teleportPyramid.Shatter(true);
        Frames(1);
        Assert.Equal(new Vector3(10, 0, 0.25f), PlayerRig.Avatar.transform.position);
        Assert.True(GameObject.Find("Spawner/Points/B").activeSelf);
        Assert.Null(GameObject.Find("Spawner/Points/A"));

        // The player dies: the level restarts and its best kills are saved.
        PlayerActionsBase.Instance.Kill(Vector3.zero, true, true, true);
        var saved = new LevelSetupVR.LevelInfoVR("DorbebexVR_TheRoomEndless", 0, 0);
        saved.Load();
        Assert.Equal(3, saved.BestKillCount);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void ChallengesSaveFailureProgressAndBestTimesAndModifiersComeFromTheSave()
    {
        BootObjects();
        Engine.RegisterScene("HackerRoomVR", LevelScene);
        Engine.RegisterScene("BeltatixVR_Dojo", LevelScene);
        var save = VRSaveManager.Instance;
        save.SetValue("challenge_10MinChallange", 3);
        Open("BeltatixVR_TowerTop");

        // A challenge's level played to its end (the level script stops the challenge): its progress is saved.
        var noGuns = ChallengeManager.Instance.GetChallengeByName("NoGunsAllowed");
        ChallengeManager.Instance.StartNewChallenge(noGuns);
        Assert.True(VRModifiers.Instance.NoAmmo);
        noGuns.Stop();
        Assert.Equal((1, 1), (save.GetValue("challenge_NoGunsAllowed"), save.GetValue("challenge_NoGunsAllowed_current")));

        // Ten minutes run out while a level plays: the run fails, its progress is wiped, the hub follows.
        var tenMin = (TenMinChallenge)ChallengeManager.Instance.GetChallengeByName("10MinChallange");
        Assert.Equal(3, tenMin.CurrentLevelID);
        ChallengeManager.Instance.StartNewChallenge(tenMin);
        Assert.True(VRModifiers.Instance.TenMinRun);
        OmniVRSubScene.Instance.StartScene();
        Seconds(595f, 1f);
        Assert.Equal("BeltatixVR_TowerTop", Active);
        Seconds(15f, 0.5f);
        Assert.True(tenMin.ChallengeFailed);
        Assert.Equal((0, 0, "HackerRoomVR"), (save.GetValue("challenge_10MinChallange"), save.GetValue("challenge_10MinChallange_current"), Active));

        // A speedrun: the level picked in the hub is timed from the Zwischenplatz's exit to its end,
        // and the time is its best.
        ChallengeManager.Instance.StartNewChallenge(ChallengeManager.Instance.GetChallengeByName("SpeedrunRT"));
        Assert.False(VRModifiers.Instance.TenMinRun);
        LevelSelect.LevelLoaded = true;
        LevelSetupVR.Instance.LoadLevelInternal("BeltatixVR_Dojo", true, true, true);
        Seconds(1f);
        Assert.Equal("BeltatixVR_Dojo", Active);
        OmniVRSubScene.Instance.StartScene();
        Seconds(12f, 0.1f);
        ChallengeManager.Instance.GetCurrent().Stop();
        var dojo = new LevelSetupVR.LevelInfoVR("BeltatixVR_Dojo", 25, 25);
        dojo.Load();
        Assert.InRange(dojo.BestRT, 11.5f, 12f);

        // A new run reads the modifiers back from the save.
        save.SetValue("HeadshotOnly", true);
        save.SetValue("NoShooting", true);
        ForgetModifiers();
        Assert.True(VRModifiers.Instance.HeadshotOnly);
        Assert.True(new GameObject("Modifiers").AddComponent<GameplayModifiers>().NoShooting);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    /// <summary>
    /// A decal as the scene sets it up: a rendered material and no decal textures of its own.
    /// </summary>
    private static void Decal(GameObject go)
    {
        go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        var decal = go.AddComponent<ShaderDecalController>();
        (decal.decalAlbedos, decal.decalMetalnesses, decal.decalMasks) = (new Texture2D[0], new Texture2D[0], new Texture2D[0]);
    }

    [Fact]
    public void AchievementsCountStoreTheirStatInSteamUnlockOnceAndShowTheNote()
    {
        // The app's Steam records: each achievement unlocks when its stat reaches the max; one kill
        // of the three was stored in an earlier session.
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.ProgressStats["Achiv_BloodyMess"] = ("Stat_BloodyMess", 3);
        SteamUserStats.ProgressStats["Achiv_YouArePrepared"] = ("Stat_YouArePrepared", 1);
        SteamUserStats.Stats["Stat_BloodyMess"] = 1;
        PlayerRig.Build(VrDevice.HtcVive, PlayerRig.DefaultSystems.Append(typeof(SteamNetworkSystem)).ToArray());
        new GameObject("MindController").AddComponent<MindController>();

        var go = new GameObject("Achievements");
        go.SetActive(false);
        var system = go.AddComponent<AchievementsSystem>();
        system.notificationMode = AchievementNotificationMode.NoteAndTitle;
        system.AchievementNotification = Engine.CreatePrefab("AchievementNote").AddComponent<AchievementUnlockNote>();
        system.AchievementNotification.gameObject.AddComponent<GunPickup>();
        Decal(system.AchievementNotification.gameObject);
        var kills = Child(go.transform, "BloodyMess").AddComponent<BloodyMessAchievement>();
        (kills.Id, kills.type, kills.shotgunGunKillsToAchieve) = (AchievementId.BloodyMess, AchievementType.Counter, 3);
        var prepared = Child(go.transform, "YouArePrepared").AddComponent<YouArePreparedAchievement>();
        (prepared.Id, prepared.type, prepared.achievementIcon) = (AchievementId.YouArePrepared, AchievementType.Trigger, new Texture2D(1, 1));
        var noon = Child(go.transform, "ItsHighNoon").AddComponent<ItsHighNoonAchievement>();
        (noon.Id, noon.type) = (AchievementId.ItsHighNoon, AchievementType.Trigger);
        go.SetActive(true);

        // The hub room's board shows a post-it for each unlocked achievement.
        var room = new GameObject("Room").AddComponent<HackerRoomContainer>();
        room.DynamicObjects = Child(room.transform, "Dynamic");
        room.DynamicObjects.SetActive(false);
        var badge = Child(room.DynamicObjects.transform, "Badge").AddComponent<AchievementBoardNote>();
        badge.id = AchievementId.YouArePrepared;
        badge.postitObject = Child(badge.transform, "PostIt");
        badge.decalObject = Child(badge.transform, "Decal");
        Decal(badge.postitObject);
        Decal(badge.decalObject);
        room.DynamicObjects.AddComponent<AchievementsBoard>();
        room.DynamicObjects.SetActive(true);
        Frames(3);
        Assert.True(AchievementsSystem.Initialized);
        Assert.Equal(1, kills.progressCounter);
        AchievementsSystem.FindAndAddBoard(room);
        AchievementsSystem.UpdateAchievementsBoard();
        Assert.False(badge.postitObject.activeSelf);

        AchievementsSystem.IncrementAchievementProgress(AchievementId.BloodyMess, 1);
        Frames(1);
        Assert.Equal((2, 66, false), (SteamUserStats.Stats["Stat_BloodyMess"], kills.progressPercent, kills.unlocked));
        AchievementsSystem.IncrementAchievementProgress(AchievementId.BloodyMess, 1);
        AchievementsSystem.UnlockTriggerAchievement(AchievementId.YouArePrepared);
        AchievementsSystem.UnlockTriggerAchievement(AchievementId.YouArePrepared);
        Frames(2);
        AchievementsSystem.IncrementAchievementProgress(AchievementId.BloodyMess, 1);
        Frames(2);
        Assert.Equal((3, 1), (SteamUserStats.Stats["Stat_BloodyMess"], SteamUserStats.Stats["Stat_YouArePrepared"]));
        Assert.True(kills.unlocked && prepared.unlocked);
        Assert.True(SteamUserStats.Achievements["Achiv_BloodyMess"]);

        // Each unlock shows one note before the head and its title; the board puts up the post-it.
        Assert.Equal(new[] { AchievementId.YouArePrepared, AchievementId.BloodyMess }, system.activeNotes.Select(n => n.id).OrderBy(i => i));
        Assert.True(Vector3.Distance(system.activeNotes[0].transform.position, PlayerRig.Head.position) < 1f);
        Assert.Contains("H>Bloody Mess", MindController.Instance.MainSequence().words.Select(w => w.word));
        Assert.True(badge.postitObject.activeSelf);

        // High noon: the pistol's starting rounds, fired with no owner, unlock it; its later rounds count for nothing.
        var pistol = new GameObject("Pistol").AddComponent<PistolGun>();
        Frames(1);
        pistol.startingAmmo = 2;
        for (int i = 0; i < 3; i++)
        {
            var round = new GameObject("Bullet").AddComponent<Bullet>();
            round.Weapon = pistol;
            AchievementsSystem.IncrementAchievementProgress(AchievementId.ItsHighNoon, 1, round);
        }
        Assert.True(noon.unlocked);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    private static T Prop<T>(string name, Transform parent = null) where T : Component
    {
        var go = Child(parent, name);
        return go.AddComponent<T>();
    }

    [Fact]
    public void PropsMoveResizeTurnAndSwitchWhatTheySceneGivesThem()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<PlayerActionsBase>();
        player.AddComponent<SphereCollider>().radius = 0.2f;
        player.AddComponent<Rigidbody>().isKinematic = true;
        var level = new GameObject("Level");
        level.SetActive(false);
        level.AddComponent<OmniVRSubScene>();
        var mover = Prop<ObjectMover>("Mover");
        var resizer = Prop<ObjectResizer>("Resizer");
        var rotator = Prop<ObjectRotator>("Rotator");
        (rotator.rotationAxis, rotator.rotationAmount) = (Vector3.up, 90f);
        var sinner = Prop<ObjectSinner>("Sinner");
        (sinner.moveY, sinner.period) = (1f, 1f);
        var door = Prop<ObjectTransformerDistributor>("Doors");
        var transformer = Prop<ObjectTransformer>("Door", door.transform);
        (transformer.moveX, transformer.length) = (2f, 1f);
        var follower = Prop<FollowPlayer>("Follower");
        var parent = new GameObject("Parent").transform;
        Prop<Reparent>("Reparented").TargetParent = parent;
        var pinned = Prop<ResetTransform>("Pinned");
        var bodies = Prop<RigidbodyOverrider>("Bodies");
        (bodies.isKinematic, bodies.isOverriderActive) = (true, true);
        var crate = Prop<Rigidbody>("Crate", bodies.transform);
        var pauser = Prop<RigidbodyPauser>("Paused", level.transform);
        pauser.Rigidbody = pauser.gameObject.AddComponent<Rigidbody>();
        (pauser.Rigidbody.useGravity, pauser.Rigidbody.velocity) = (false, Vector3.forward);
        var car = Prop<WheelRotator>("Car");
        var wheel = Child(car.transform, "Wheel");
        car.wheels.Add(wheel);
        var lamp = new GameObject("Lamp");
        var trigger = Prop<SwitchActivityTrigger>("Switch");
        trigger.transform.position = new Vector3(0, 0, 5);
        trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        trigger.ObjectToChange = lamp;

        // The level waits paused: its bodies stand still until it resumes, then move on as before.
        level.SetActive(true);
        Frames(1);
        Assert.True(pauser.Rigidbody.isKinematic);
        level.GetComponent<OmniVRSubScene>().StartSceneSilent();
        Frames(2);
        Assert.Equal((false, Vector3.forward), (pauser.Rigidbody.isKinematic, pauser.Rigidbody.velocity));

        mover.MoveTo(Vector3.zero, new Vector3(1, 2, 3), 1f);
        resizer.ResizeTo(1f, 2f, 1f);
        door.Play();
        player.transform.position = new Vector3(0, 0.3f, 5);
        pinned.transform.position = Vector3.one;
        car.transform.position = new Vector3(1, 0, 0);
        sinner.Play();
        Frames(1, 0.25f);
        car.transform.position = new Vector3(2, 0, 0);
        Frames(1, 0.25f);
        // A quarter of its period in, the sinner is at the top of its sway.
        Assert.InRange(sinner.transform.localPosition.y, 0.99f, 1.01f);
        Frames(2, 0.25f);
        Frames(1, 0.02f);

        Assert.Equal(new Vector3(1, 2, 3), mover.transform.localPosition);
        Assert.Equal(Vector3.one * 2f, resizer.transform.localScale);
        Assert.InRange(Quaternion.Angle(Quaternion.identity, rotator.transform.rotation), 90f, 95f);
        Assert.InRange(transformer.transform.position.x, 1.99f, 2.01f);
        Assert.Equal(new Vector3(0, 0, 5), follower.transform.position);
        Assert.Equal(parent, GameObject.Find("Parent/Reparented").transform.parent);
        Assert.Equal(Vector3.zero, pinned.transform.position);
        Assert.True(crate.isKinematic);
        Assert.InRange(Quaternion.Angle(Quaternion.identity, wheel.transform.localRotation), 99.9f, 100.1f);
        // The player walked into the switch: the lamp went out.
        Assert.False(lamp.activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    private static MonitorScreenDistributorSwitcher Monitor(string name)
    {
        var monitor = new GameObject(name).AddComponent<MonitorScreenDistributorSwitcher>();
        var screen = Child(monitor.transform, "Screen");
        screen.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        screen.AddComponent<SingleSlotSpritesheetMaterialController>();
        screen.AddComponent<MonitorScreenController>();
        return monitor;
    }

    /// <summary>
    /// The hub room scene: its rooms, monitors, headset, floppy drive and a floppy (a challenge's when
    /// challenge is given), and the hub's level script.
    /// </summary>
    private static void HackerRoom(string challenge)
    {
        SceneObjects(PlayerRig.DefaultSystems.Append(typeof(SteamNetworkSystem)).ToArray());
        new GameObject("Achievements").AddComponent<AchievementsSystem>();
        new GameObject("Monitors").AddComponent<MonitorScreenDistributorCollector>();
        var manager = new GameObject("HackerRoomManager").AddComponent<HackerRoomManager>();
        for (int i = 1; i <= 7; i++)
        {
            var room = new GameObject("Hacker" + i).AddComponent<HackerRoomContainer>();
            room.ID = i;
            room.DynamicObjects = Child(room.transform, "Dynamic");
            room.TeleportMarker = Child(room.transform, "Marker", new Vector3(i, 0, 3));
            manager.Rooms.Add(room);
        }
        manager.HackerBase = manager.Rooms[0].gameObject;

        var go = new GameObject("HackerRoomVRFlowControl");
        go.SetActive(false);
        go.AddComponent<LevelFlowControl>();
        var hub = go.AddComponent<HackerRoomVRFlowControl>();
        (hub.FrontMiddleMonitor, hub.FrontLeftMonitor, hub.FrontRightMonitor, hub.NearWindowMonitor) = (Monitor("Middle"), Monitor("Left"), Monitor("Right"), Monitor("Window"));
        hub.daytimeController = new GameObject("Daytime").AddComponent<DaytimeController>();

        var headsetObject = new GameObject("VRHeadset", typeof(Rigidbody));
        headsetObject.SetActive(false);
        var headset = hub.Headset = headsetObject.AddComponent<VRHeadset>();
        headset.HelmTransformItself = headsetObject.transform;
        headset.NormalCollider = headsetObject.AddComponent<BoxCollider>();
        headset.Geometry = Child(headsetObject.transform, "Geometry");
        headset.Direction = Child(headsetObject.transform, "Direction", Vector3.forward).transform;
        headset.SpringRendererTransform = Child(headsetObject.transform, "Spring").transform;
        headset.SpringConnectedAnchor = Child(null, "SpringAnchor").transform;
        headset.Light = headsetObject.AddComponent<Light>();
        headset.SpringJoint = headsetObject.AddComponent<SpringJoint>();
        var screen = Child(headsetObject.transform, "Screen").AddComponent<VRHeadsetScreen>();
        screen.ActiveScreenLight = screen.gameObject.AddComponent<Light>();
        screen.ActiveScreenMaterial = new Material((Shader)null) { name = "On" };
        screen.DisabledScreenMaterial = new Material((Shader)null) { name = "Off" };
        screen.gameObject.AddComponent<MeshRenderer>().materials = new[] { screen.DisabledScreenMaterial };
        headset.VRHeadsetScreen = screen;
        headsetObject.SetActive(true);

        // The drive stays where it is (no gravity); a floppy brought to it in the hand touches it.
        var drive = hub.FloppyDrive = Prop<DiskDrive>("FloppyDrive");
        drive.transform.position = new Vector3(0, 1, 2);
        drive.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        drive.gameObject.AddComponent<Rigidbody>().useGravity = false;
        drive.Model = Child(drive.transform, "Model");
        drive.InsertPoint = Child(drive.transform, "InsertPoint", new Vector3(0, 1, 2.1f)).transform;
        drive.LoadedIntoDrivePoint = Child(drive.transform, "Loaded", new Vector3(0, 1, 2)).transform;

        var floppyObject = new GameObject("Floppy");
        floppyObject.SetActive(false);
        floppyObject.transform.position = new Vector3(0, 1, 0.5f);
        floppyObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        floppyObject.AddComponent<Rigidbody>();
        floppyObject.AddComponent<MeshRenderer>();
        floppyObject.AddComponent<ThrowableItemVR>();
        hub.FloppyToInsert = floppyObject.AddComponent<SUPERHOTFloppy>();
        hub.FloppyToInsert.Executables = new GenericExecutable[0];
        if (challenge != null)
        {
            floppyObject.AddComponent<ChallengeFloppy>().Challenge = challenge;
        }
        floppyObject.SetActive(true);
        go.SetActive(true);
    }

    [Theory]
    [InlineData(null, "BeltatixVR_NewDarkAlley", true)]
    [InlineData("NoGunsAllowed", "BeltatixVR_AirportControl", false)]
    public void TheHubPicksItsRoomFromTheLevelLeftAndAFloppyInTheDriveStartsTheNextLevelOrAChallenge(string challenge, string next, bool replaying)
    {
        BootObjects();
        // A finished game played again from the start takes the rooms of the story, not the finished one.
        VRSaveManager.Instance.SetValue("gameFinished", replaying);
        VRSaveManager.Instance.SetValue("progressRestart", replaying);
        Engine.RegisterScene("HackerRoomVR", () => HackerRoom(challenge));
        Engine.RegisterScene(next, LevelScene);
        Open("DorbebexVR_Helipad");
        // The level ends in the hub room, which picks its second room from the level left.
        LevelSetupVR.Instance.LoadLevelInternal("HackerRoomVR", true, true, false);
        Seconds(1f, 1f / 30);
        Assert.Equal(("HackerRoomVR", HackerFlows.Hacker2), (Active, HackerRoomVRFlowControl.CurrentFlow));
        Assert.True(HackerRoomManager.Instance.Rooms[1].gameObject.activeSelf && !HackerRoomManager.Instance.Rooms[0].gameObject.activeSelf);
        Assert.Equal(new Vector3(2, 0, 3), PlayerRig.Avatar.transform.position);

        // The player takes the floppy and brings it to the drive, which takes it in.
        var hub = UnityEngine.Object.FindObjectOfType<HackerRoomVRFlowControl>();
        Seconds(5f, 1f / 30);
        Assert.True(hub.FloppyDrive.ReadyToLoad);
        VrPickingSystem.PickupItem(PlayerRig.Right, hub.FloppyToInsert.DiskItself);
        Frames(2);
        PlayerRig.Pose(PlayerRig.RightTouch.transform, hub.FloppyDrive.transform.position);
        Seconds(3.5f, 1f / 30);
        Assert.True(hub.FloppyDrive.FloppyLoaded);
        Assert.Equal(challenge != null, ChallengeManager.InChallenge);
        Assert.Equal(challenge, ChallengeManager.Instance.GetCurrent()?.Name);

        // Then the headset lights up; put on, it starts the level.
        Seconds(5.5f, 1f / 30);
        Assert.StartsWith("On", hub.Headset.VRHeadsetScreen.GetComponent<MeshRenderer>().sharedMaterials[0].name);
        hub.Headset.transform.position = PlayerRig.LeftTouch.transform.position;
        VrPickingSystem.PickupItem(PlayerRig.Left, hub.Headset);
        Frames(1);
        PlayerRig.Pose(PlayerRig.LeftTouch.transform, PlayerRig.Head.position);
        Seconds(4f, 1f / 30);
        Assert.Equal(next, Active);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void ATenMinuteRunFinishedButLeftBeforeItsTimeWasKeptStillLoadsTheChallenges()
    {
        // The last level's end saved the run complete; the game was left before the hub saved its time.
        BootObjects();
        int levels = LevelSetupVR.Instance.LevelsInfo.Count(l => l.ChallengeReady);
        VRSaveManager.Instance.SetValue("challenge_10MinChallange", levels);
        var tenMin = (TenMinChallenge)ChallengeManager.Instance.GetChallengeByName("10MinChallange");
        Assert.Equal((true, 0f), (tenMin.IsComplete, tenMin.CurrentRecord));
    }

    [Fact]
    public void ATenMinuteRunStartedAfterAWonRunIsTimedFromZero()
    {
        BootObjects();
        Open("BeltatixVR_TowerTop");
        var tenMin = (TenMinChallenge)ChallengeManager.Instance.GetChallengeByName("10MinChallange");
        ChallengeManager.Instance.StartNewChallenge(tenMin);
        OmniVRSubScene.Instance.StartScene();
        Seconds(300f, 1f);
        // Past the last level the run is won, and its time is the record.
        tenMin.CurrentLevelID = tenMin.Levels.Count;
        Assert.Equal("HackerRoomVR", tenMin.GetLevel());
        Assert.InRange(tenMin.CurrentRecord, 290f, 300f);
        ChallengeManager.Instance.StartNewChallenge(tenMin);
        Assert.Equal(0f, tenMin.GetTime());
    }
}
