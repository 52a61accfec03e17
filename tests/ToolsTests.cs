using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ObdaDex;
using ObdaDex.Core;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using Xunit;

/// <summary>
/// J36 screenshots, J37 settings and quality, J38 analytics, J40 object pools, J41 map generator, J42 editor
/// tools, J44 debug tools. (J39's replay classes are empty in the game's code: nothing records or plays back.)
/// </summary>
public class ToolsTests : GameTest
{
    private static string Body(WWW request) =>
        request.requestHeaders.ContainsKey("Content-Encoding")
            ? new StreamReader(new GZipStream(new MemoryStream(request.postData), CompressionMode.Decompress)).ReadToEnd()
            : Encoding.UTF8.GetString(request.postData);

    private static (int width, int height) PngSize(string file)
    {
        byte[] b = File.ReadAllBytes(file);
        Assert.Equal("PNG", Encoding.ASCII.GetString(b, 1, 3));
        return (b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
    }

    [Fact]
    public void ScreenshotsAreWrittenWhereTheCodeSays()
    {
        string workingDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Directory.CreateDirectory(DataPath).FullName);
        try
        {
            // J takes a screenshot; a scream (a loud sound on the ScreamShot's source) takes another.
            new GameObject("ScreenShot").AddComponent<ScreenShot>();
            AudioSource mic = new GameObject("Mic").AddComponent<ScreamShot>().GetComponent<AudioSource>();
            mic.clip = AudioClip.Create("scream", 44100, 1, 44100, false);
            mic.clip.SetData(Enumerable.Repeat(0.9f, 44100).ToArray(), 0);
            Seconds(0.6f); // the scream shot waits half a second of real time from the start
            Input.PressKey(KeyCode.J);
            mic.Play();
            Frames(2);
            Input.ReleaseKey(KeyCode.J);
            Assert.All(Directory.GetFiles("Screenshots", "SUPERSHOT-*.png"), f => Assert.Equal((1920, 1080), PngSize(f)));
            Assert.Equal(2, Directory.GetFiles("Screenshots", "SUPERSHOT-*.png").Length);

            // The light-sweeping camera saves each pass and their average.
            new GameObject("Directional light rt");
            new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<TakeScreenshotCamera>().take(8, 4, 2, true);
            Assert.Single(Directory.GetFiles("Screenshots", "ScreenShot-*_1.png"));
            Assert.Equal((8, 4), PngSize(Directory.GetFiles("Screenshots", "ScreenShot *_FINAL.png").Single()));

            // The VR capture renders its child camera at 4K into the data folder.
            var rig = new GameObject("VRScreenshotCapture");
            new GameObject("Eye").AddComponent<Camera>().transform.SetParent(rig.transform);
            rig.AddComponent<VRScreenshotCapture>();
            Frames(1);
            VRScreenshotCapture.TakeScreenshot();
            Assert.Equal((3840, 2160), PngSize(Directory.GetFiles(Application.dataPath + "/screenshots", "VR_screenshot_*.png").Single()));
        }
        finally
        {
            Directory.SetCurrentDirectory(workingDirectory);
        }
    }

    [Fact]
    public void SettingsAreSavedAndReadBackAndTheQualityPresetApplied()
    {
        string workingDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Directory.CreateDirectory(DataPath).FullName);
        try
        {
            // The player's quality choice survives a save and a new load, and its preset is applied.
            Settings.Instance.SavedQualitySettings = SHQualitySettings.QualityLevelID.Low;
            Settings.Instance.SaveSettigs();
            VRSaveManager.Instance.SaveData.Clear();
            VRSaveManager.Instance.Load();
            Settings.Instance.LoadSettings();
            var quality = new SHQualitySettings();
            quality.Init();
            Assert.Equal(SHQualitySettings.QualityLevelID.High, quality.Current.ID); // the engine's level in use
            Assert.True(quality.SetQualityLevel(Settings.Instance.SavedQualitySettings));
            Assert.Equal(("Fast", 960, LightShadows.None), (quality.Current.Name, quality.Current.MenuRTQuality.Width, quality.Current.MuzzleFlashShadows));

            // The configuration is written as JSON into the data folder.
            ConfigurationManager.Instance.Config.fps_limit = 90;
            ConfigurationManager.Instance.Save();
            Assert.Contains("\"fps_limit\":90", File.ReadAllText(DataPath + ConfigurationManager.fileName));

            // MainDebug reads its settings file (file://c:/settings.xml, here under the working directory).
            Directory.CreateDirectory("c:");
            File.WriteAllText("c:/settings.xml", "<settings><setting name=\"maxParticles\">42</setting><setting name=\"defaultGodmode\">false</setting></settings>");
            new GameObject("MainDebug").AddComponent<MainDebug>();
            Frames(2);
            Assert.Equal((42, false), (MainDebug.maxParticles, MainDebug.defaultGodmode));
            Assert.True(Shader.IsKeywordEnabled("HIGH"));
        }
        finally
        {
            Directory.SetCurrentDirectory(workingDirectory);
            Settings.Instance.SavedQualitySettings = SHQualitySettings.QualityLevelID.Undefined;
            MainDebug.maxParticles = 1500;
            MainDebug.defaultGodmode = true;
        }
    }

    [Fact]
    public void APooledEffectIsHandedOutAndReturnsItselfWhenItsLifetimeEnds()
    {
        var pooler = new GameObject("Pooler").AddComponent<PoolerScript>();
        pooler.DefaultPoolCapacity = 2;
        GameObject sparks = Engine.CreatePrefab("Sparks");
        var poolable = sparks.AddComponent<PoolableObject>();
        poolable.ID = 7;
        var effect = sparks.AddComponent<ParticlesControler>();
        effect.Particles.Add(sparks.AddComponent<ParticleSystem>());
        effect.CustomLifeTime = true;
        effect.LifeTime = 0.5f;
        poolable.PoolableComponents.Add(effect);

        // The first request prewarms the pool in its folder and hands out one of its objects.
        GameObject first = PoolerScript.Instance.GetObject(sparks);
        Transform folder = first.transform.parent;
        Assert.Equal(("Sparks", 2, true), (folder.name, folder.childCount, first.activeSelf));
        Seconds(0.4f);
        Assert.True(first.activeSelf);
        Seconds(0.2f);
        Assert.False(first.activeSelf);

        // The returned object is handed out again in its turn; nothing new is made.
        PoolerScript.Instance.GetObject(sparks);
        Assert.Same(first, PoolerScript.Instance.GetObject(sparks));
        Assert.Equal(2, folder.childCount);
    }

    [Fact]
    public void TheMapGeneratorLaysOutFloorAndWallsAndPutsThePlayerAtTheSpawn()
    {
        UnityEngine.Random.InitState(41);
        var player = new GameObject("_Player");
        var hotcraft = new GameObject("Hotcraft").AddComponent<Hotcraft>();
        Frames(1);

        // A floor cube under each of the 35 x 35 cells, walls stacked on it, all in the environment layer.
        Assert.Equal(35 * 35, hotcraft.cubes.Count(c => c.y == 0));
        Assert.Contains(hotcraft.cubes, c => c.y == 3);
        Assert.All(hotcraft.cubes, c => Assert.Equal(LayerMask.NameToLayer("Environment"), c.cube.layer));
        HotcraftCube wall = hotcraft.cubes.First(c => c.y == 1);
        Assert.Equal(new Vector3(wall.x, 1, wall.z) * 0.5f, wall.cube.transform.position);

        // The player stands above the middle of the first room, on open floor.
        Vector3 spawn = player.transform.position;
        Assert.Equal(8f, spawn.y);
        Assert.Null(hotcraft.GetCubeInWorld(spawn.x, 0.5f, spawn.z));
        Assert.NotNull(hotcraft.GetCubeInWorld(spawn.x, 0f, spawn.z));
    }

    [Fact]
    public void EditorToolsBakeTheProbesAndPairTheLinkEnds()
    {
        // The bake spreads probes over the walkable area, at least 1.5 m apart, boosted inside a boost area.
        NavMesh.SetTriangulation(new[] { new Vector3(-5f, 0f, -5f), new Vector3(5f, 0f, -5f), new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f) }, new[] { 0, 2, 1, 1, 2, 3 });
        try
        {
            new GameObject("Player") { tag = "Player" }.transform.position = new Vector3(0f, 1.6f, 0f);
            var boost = new GameObject("Boost").AddComponent<EvneTiaTacticalBoostArea>();
            boost.transform.localScale = new Vector3(4f, 1f, 4f);
            var navMesh = ScriptableObject.CreateInstance<SHNavMesh>();
            navMesh.RandomSeed = false;
            navMesh.Bake();
            var probes = navMesh.EnvironmentProbes;
            Assert.True(probes.Count > 10);
            Assert.All(probes, p => Assert.True(Mathf.Abs(p.Position.x) <= 5f && Mathf.Abs(p.Position.z) <= 5f));
            Assert.All(probes, p => Assert.DoesNotContain(probes, q => q != p && Vector3.Distance(p.Position, q.Position) < 1.5f));
            Assert.All(probes, p => Assert.Equal(boost.IsPointInsideArea(p.Position) ? 2f : 1f, p.Multiplier));
            Assert.Contains(probes, p => p.Multiplier == 2f);
        }
        finally
        {
            NavMesh.SetTriangulation(new Vector3[0], new int[0]);
        }

        // The two ends of an off-mesh link know each other; the A end sets the link's endpoints, and
        // removing one end removes the other.
        var a = new GameObject("LinkA");
        var link = a.AddComponent<OffMeshLink>();
        a.AddComponent<OffMeshLinkHelper>().isA = true;
        var b = new GameObject("LinkB");
        b.AddComponent<OffMeshLink>();
        b.AddComponent<OffMeshLinkHelper>().link = a;
        Frames(1);
        a.GetComponent<OffMeshLinkHelper>().Setup(b);
        Assert.Equal((a.transform, b.transform), (link.startTransform, link.endTransform));
        UnityEngine.Object.Destroy(a);
        Frames(1);
        Assert.True(b == null);
    }

    [Fact]
    public void DebugToolsShowTheirTextInADebugBuild()
    {
        Debug.isDebugBuild = true;
        MainDebug.isDebugActive = true;
        try
        {
            PlayerRig.Build(VrDevice.HtcVive, typeof(VrTrackingSystem));
            new GameObject("MindController").AddComponent<MindController>();
            new GameObject("MainDebug").AddComponent<MainDebug>();
            var frame = new GameObject("DebugText").AddComponent<GUIText>();
            frame.gameObject.AddComponent<DebugText>().textFrame = frame;
            var line = new GameObject("Line").AddComponent<LineRenderer>();
            line.enabled = false;
            line.gameObject.AddComponent<LineRendererOnlyInDebug>();
            var crate = new GameObject("Crate").AddComponent<Rigidbody>();
            crate.isKinematic = true;
            crate.velocity = new Vector3(0f, 0f, 2f);
            crate.gameObject.AddComponent<DebugTextBillboard>();
            var dummy = new GameObject("Dummy").AddComponent<Animation>();
            dummy.playAutomatically = false;
            dummy.clip = new AnimationClip { name = "Death", length = 2f };
            dummy.gameObject.AddComponent<DeathTest>();
            var manager = new GameObject("EvneTiaManager").AddComponent<EvneTiaManager>();
            var enemies = new GameObject("Enemies");
            enemies.SetActive(false);
            for (int i = 0; i < 3; i++)
            {
                manager.controllers.Add(enemies.AddComponent<EvneTiaController>());
            }
            var counters = new GameObject("Counters");
            counters.AddComponent<EnemyCountDowner>();
            counters.AddComponent<EnemyCountUpper>();
            Frames(3);

            // The frame rate is written on screen, the debug line stays, the crate's label shows its velocity.
            Assert.StartsWith("FPS: ", frame.text);
            Assert.True(line.enabled);
            Assert.Null(line.GetComponent<LineRendererOnlyInDebug>());
            Assert.Equal(crate.velocity.ToString(), crate.GetComponentInChildren<TextMesh>().text);

            // A click plays the death animation.
            Input.PressKey(KeyCode.Mouse0);
            Frames(1);
            Input.ReleaseKey(KeyCode.Mouse0);
            Assert.True(dummy.IsPlaying("Death"));

            // An enemy gone: one counter shows the enemies left, the other the deaths so far.
            manager.controllers.RemoveAt(0);
            Seconds(0.5f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMesh>(), t => t.text == "2");
            Seconds(1.5f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMesh>(), t => t.text == "1");
        }
        finally
        {
            Debug.isDebugBuild = false;
            MainDebug.isDebugActive = false;
        }
    }

    [Fact]
    public void AnalyticsSessionStartsAtLaunchAndUploadsItsRecordsToThisMachine()
    {
        Eltalin_Core._Instance = null; // a new run of the game has no session yet
        VRSettings.loadedDeviceName = "OpenVR";
        WWW.requests.Clear();
        try
        {
            Engine.RegisterScene(BootScene.Name, BootScene.Build);
            SceneManager.LoadScene(BootScene.Name);
            Frames(5);
            Assert.True(Eltalin.IsActive());

            Eltalin.RecordMoment("FirstKill", 1f);
            Eltalin.Action("GunPickedUp", new Vector3(1f, 2f, 3f));
            Seconds(1.5f);

            Assert.All(WWW.requests, r => Assert.StartsWith("http://127.0.0.1:", r.url));
            Assert.Equal(new[] { "sessions", "actions", "moments" }, WWW.requests.Select(r => r.url.Substring(r.url.LastIndexOf('/') + 1)));
            Assert.Contains("\"SDKVersion\":\"0.6.3\"", Body(WWW.requests[0]));
            Assert.Contains("GunPickedUp", Body(WWW.requests[1]));
            Assert.Contains("FirstKill", Body(WWW.requests[2]));

            // The headset's walk of 0.45 m reaches the scene record through the SteamVR pose event.
            InputTracking.SetLocal(VRNode.Head, Vector3.zero, Quaternion.identity);
            Frames(2);
            double before = Eltalin_Core._Instance._CurrentContext.Head.Movement;
            for (int step = 1; step <= 45; step++)
            {
                InputTracking.SetLocal(VRNode.Head, new Vector3(0f, 0f, step * 0.01f), Quaternion.identity);
                Frames(1);
            }
            Frames(1);
            Assert.Equal(0.45, Eltalin_Core._Instance._CurrentContext.Head.Movement - before, 3);

            // The level's playthrough record, with the actions logged during it, goes out as a custom event.
            Analytics.sentEvents.Clear();
            AnalProbe.ActionListBuilder.Clear(); // actions logged by earlier tests
            AnalProbe.CurrentPlaythrough.LevelName = "BeltatixVR_Dojo";
            AnalProbe.CurrentPlaythrough.AttemptSuccessful = true;
            AnalProbe.ActionListBuilder.Append("s").Append("k");
            AnalProbe.PushProbeAsync(AnalProbe.CurrentPlaythrough);
            AnalProbe.PushEnvironmentSurvey();
            Assert.Equal(new[] { "LevelPlaythrough", "EnvironmentSurvey" }, Analytics.sentEvents.Select(e => e.Key));
            var playthrough = Analytics.sentEvents[0].Value;
            Assert.Equal(("BeltatixVR_Dojo", true, "sk", Preloader.deviceID), (playthrough["LevelName"], playthrough["AttemptSuccessful"], playthrough["ActionList"], playthrough["UserID"]));
            Assert.Equal(0, AnalProbe.ActionListBuilder.Length);
        }
        finally
        {
            Eltalin.SubmitSession();
            VRSettings.loadedDeviceName = "";
        }
    }
}
