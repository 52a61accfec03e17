using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.CameraEffects;
using Xunit;

/// <summary>
/// J28 mind-control words, J29 mind death wave, J30 overlays, J31 text and tutorial triggers, J32 audio,
/// J33 localization, J34 material, shader and camera effects, J35 particles, decals and trails: on the
/// objects a level scene would hold.
/// </summary>
public class LookTests : GameTest
{
    private readonly List<string> errors = new List<string>();

    public LookTests()
    {
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception)
        {
            errors.Add(string.Join("\n", (message + "\n" + stack).Split('\n').Take(6)));
        }
    }

    private void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors));

    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    /// <summary>The player's body as a trigger sees it: a kinematic collider tagged "Player".</summary>
    private static GameObject PlayerBody(Vector3 position)
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = position;
        player.AddComponent<SphereCollider>().radius = 0.3f;
        player.AddComponent<Rigidbody>().isKinematic = true;
        return player;
    }

    /// <summary>A trigger volume at the origin, inactive so its fields can be set before Awake.</summary>
    private static T TriggerVolume<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * 2f;
        box.isTrigger = true;
        return go.AddComponent<T>();
    }

    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    /// <summary>The mind controller of a level; the screen punch its frontal words play drives the shader's punch power.</summary>
    private static MindController MindControl()
    {
        new GameObject("DelayedInvokeMarshal").AddComponent<Assets.Scripts.Utilities.DelayedInvokeMarshal>();
        CameraEffect punch = CameraEffectsManager.Instance["PlatzSciemPunch"];
        punch.Target = GlobalVRShaderValueControl.Instance;
        var power = new AnimationCurveWrapper("GlobalVRSciemPunchEffectPower", Color.red);
        power.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        punch.Curves.Add(power);
        return new GameObject("MindController").AddComponent<MindController>();
    }

    /// <summary>The lines of the frontal words on show.</summary>
    private static string[] FrontalLines() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.name == "MindControlText").Select(t => t.text).ToArray();

    [Fact]
    public void J28_MindControlWordsQueueShowInTurnAndGoBackToThePool()
    {
        PlayerRig.Build();
        MindController mind = MindControl();
        Frames(1);

        // Words queued on the main sequence, as a level's "SUPER HOT" chant.
        mind.MainSequence().AddWord("S>SUPER", 0.5f).SetStyle(MindControlWordStyle.FullFrontal)
            .AddWord("H>HOT", 0.5f).SetStyle(MindControlWordStyle.FullFrontal);
        MindControlSequence queued = mind.MainSequence();
        Seconds(0.4f);
        Assert.Empty(FrontalLines());
        // Each word waits its delay, scrambles in, stays two seconds and goes; then the next one.
        Seconds(0.5f);
        Assert.Equal(new[] { "SUPER" }, FrontalLines());
        Assert.True(Shader.GetGlobalFloat("_GlobalVRSciemPunchEffectPower") > 0f);
        Seconds(1.9f);
        Assert.Empty(FrontalLines());
        Seconds(0.7f);
        Assert.Equal(new[] { "HOT" }, FrontalLines());
        Seconds(2f);
        Assert.True(queued.finished);
        Assert.NotSame(queued, mind.MainSequence());

        // A word placed in the world comes from the pool and goes back to it when it has faded.
        Vector3 point = PlayerRig.Head.position + new Vector3(0, 0, 3);
        mind.Sequence().AddWord("grab", 0f).SetStyle(MindControlWordStyle.World).SetPointAndNormal(point, Vector3.back);
        Frames(2);
        TextMesh word = Object.FindObjectsOfType<TextMesh>().Single(t => t.name == "MindControlWord");
        Assert.Equal("grab", word.text);
        Assert.Equal(point, word.transform.position);
        Assert.Null(word.transform.parent);
        Seconds(1.5f);
        Assert.False(word.gameObject.activeSelf);
        Assert.Equal(mind.transform, word.transform.parent);
        mind.Sequence().AddWord("again", 0f).SetStyle(MindControlWordStyle.World).SetPointAndNormal(point, Vector3.back);
        Frames(2);
        Assert.True(word.gameObject.activeSelf);
        Assert.Equal("again", word.text);
        NoErrors();
    }

    [Fact]
    public void J29_BothHandsClenchedAtAnEnemySlowTimeSweepItsBodyWithTheWaveAndExplodeIt()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 6f), EnemyFixture.Initer(WeaponSelector.Pistol));
        MindDeathWaveSystem.SetActive(true);
        MindDeathWaveSystem.Instance.renderDeathBand = true;
        // Both hands held together in front, pointing at the enemy.
        PlayerRig.Pose(PlayerRig.LeftTouch.transform, new Vector3(-0.1f, 1.3f, 0.4f));
        PlayerRig.Pose(PlayerRig.RightTouch.transform, new Vector3(0.1f, 1.3f, 0.4f));
        Frames(2);
        EvneTiaController enemy = manager.controllers.Single();
        Assert.Equal(1f, Time.timeScale);

        foreach (Controller hand in new[] { Controller.LeftController, Controller.RightController })
        {
            PlayerRig.Vive(hand).gripped = true;
            PlayerRig.Vive(hand).triggerPressed = true;
        }
        Frames(3);
        // While the wave is on, time runs at its activation pace and the band reaches from the hand to the enemy,
        // whose body ripples from its chest.
        Assert.Equal(MindDeathWaveSystem.Instance.activationTimeShift, Time.timeScale);
        LineRenderer band = PlayerRig.Left.GetComponent<MindDeathWaveComponent>().deathWaveRenderer;
        Assert.True(band.enabled);
        Assert.Equal(20, band.numPositions);
        Assert.True(Vector3.Distance(PlayerRig.LeftTouch.modelsAnchor.position, band.GetPosition(0)) < 0.01f);
        Assert.True(Vector3.Distance(enemy.transform.position + new Vector3(0f, 1.5f, 0f), band.GetPosition(19)) < 0.3f);
        Material skin = enemy.enemyBody.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Torso).GetComponent<Renderer>().material;
        Assert.Equal(2.7f, skin.GetFloat("_VertexRipplePower"));
        Assert.False(enemy.IsDead);

        // Held for its interval in real time, the wave explodes the enemy; time is given back and both hands are spent.
        Seconds(1.3f);
        Assert.True(enemy.IsDead);
        Assert.False(band.enabled);
        Assert.True(PlayerRig.Left.isOverused && PlayerRig.Right.isOverused);
        Frames(2);
        Assert.NotEqual(MindDeathWaveSystem.Instance.activationTimeShift, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void J29_OneHandGrippedAndTriggeredAtAnEnemyExplodesIt()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 6f), EnemyFixture.Initer(WeaponSelector.Pistol));
        MindDeathWaveSystem.SetActive(true);
        MindDeathWaveSystem.Instance.handlingMode = OperationHandling.OneHanded;
        PlayerRig.Pose(PlayerRig.RightTouch.transform, new Vector3(0.1f, 1.3f, 0.4f));
        Frames(2);
        EvneTiaController enemy = manager.controllers.Single();
        PlayerRig.Vive(Controller.RightController).gripped = true;
        PlayerRig.Vive(Controller.RightController).triggerPressed = true;
        Seconds(1.3f);
        Assert.True(enemy.IsDead);
        NoErrors();
    }

    [Fact]
    public void J30_AnOverlayTriggerQueuesItsTextAndTheQueueShowsItForItsTime()
    {
        new GameObject("TextCamera").AddComponent<Camera>();
        new GameObject("AudioManager").AddComponent<AudioManager>();
        var queueObject = new GameObject("OverlayQueue");
        queueObject.SetActive(false);
        queueObject.AddComponent<GUIText>();
        queueObject.AddComponent<MoviePlayer>();
        queueObject.AddComponent<AudioSource>();
        queueObject.AddComponent<OverlayQueue>();
        queueObject.SetActive(true);
        var trigger = TriggerVolume<OverlayTrigger>();
        trigger.objects = new[]
        {
            new OverlayObject().SetText("super;hot").SetDuration(1f).SetFade(new Vector2(0.2f, 0.8f)),
            new OverlayObject().SetText("skipped").SetDuration(1f),
            new OverlayObject().SetText("/again").SetDuration(0.5f).SetMute(true),
        };
        trigger.objects[1].active = false;
        trigger.gameObject.SetActive(true);
        GameObject player = PlayerBody(new Vector3(0, 0, 10));
        Frames(2);
        Assert.Empty(queueObject.GetComponentsInChildren<GUIText>().Where(t => t.gameObject != queueObject));

        player.transform.position = Vector3.zero;
        Frames(2);
        Assert.True(trigger == null);
        GUIText[] lines = queueObject.GetComponentsInChildren<GUIText>().Where(t => t.gameObject != queueObject).ToArray();
        Assert.Equal(new[] { "SUPER", "HOT" }, lines.Select(t => t.text));
        // Fading in over the first fifth of its second, full in the middle, fading out at the end.
        Assert.InRange(lines[0].color.a, 0.01f, 0.3f);
        Seconds(0.5f);
        Assert.Equal(1f, lines[0].color.a);
        Seconds(0.45f);
        Assert.InRange(lines[0].color.a, 0f, 0.3f);

        // Then the next active one, in its own font, for half a second; then nothing.
        Seconds(0.1f);
        Assert.True(lines[0] == null);
        GUIText again = queueObject.GetComponentsInChildren<GUIText>().Single(t => t.gameObject != queueObject);
        Assert.Equal("AGAIN", again.text);
        Assert.Equal(TextManager.fonts[(int)TextOverlayFonts.RobotoBold], again.font);
        Seconds(0.6f);
        Assert.True(again == null);

        // A trigger's general duration scale stretches what it queues: half a second doubled.
        player.transform.position = new Vector3(0, 0, 10);
        var slow = TriggerVolume<OverlayTrigger>();
        slow.objects = new[] { new OverlayObject().SetText("slow").SetDuration(0.5f) };
        slow.generalDurationScale = 2f;
        slow.gameObject.SetActive(true);
        Frames(2);
        player.transform.position = Vector3.zero;
        Frames(2);
        GUIText slowLine = queueObject.GetComponentsInChildren<GUIText>().Single(t => t.gameObject != queueObject);
        Seconds(0.7f);
        Assert.False(slowLine == null);
        Seconds(0.4f);
        Assert.True(slowLine == null);
        NoErrors();
    }

    /// <summary>The words the text manager shows: the pooled mind-control words that are active.</summary>
    private static string[] ShownWords() =>
        Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "MindControlWord").Select(t => t.text).ToArray();

    [Fact]
    public void J31_TextAndTutorialTriggersShowTheirMessagesOnce()
    {
        PlayerRig.Build();
        MindController words = new GameObject("MindController").AddComponent<MindController>();
        Frames(1);
        Vector3 away = PlayerRig.Head.position + new Vector3(0, 0, 20);
        var text = TriggerVolume<SimpleTextTrigger>();
        text.transform.position = away;
        text.Text = "first|second";
        text.silent = true;
        text.delay = 0.2f;
        text.gameObject.SetActive(true);
        var tutorial = TriggerVolume<TutorialTrigger>();
        tutorial.transform.position = away;
        tutorial.Message = "pick it up";
        tutorial.RequiredPlayerKnowledge = "gunpickup";
        tutorial.gameObject.SetActive(true);
        Frames(2);
        Assert.Empty(ShownWords());

        // The player walks into the text trigger: each message in turn, in front of the head, for a second.
        text.transform.position = PlayerRig.Head.position;
        Frames(2);
        Assert.True(text == null);
        Seconds(0.2f);
        Assert.Equal(new[] { "first" }, ShownWords());
        GameObject shown = Object.FindObjectsOfType<TextMesh>().First(t => t.name == "MindControlWord").gameObject;
        Assert.Equal(2f, Vector3.Distance(PlayerRig.Head.position, shown.transform.position), 3);
        Seconds(1f);
        Assert.Empty(ShownWords());
        Assert.Equal(words.transform, shown.transform.parent);
        Seconds(0.25f);
        Assert.Equal(new[] { "second" }, ShownWords());
        Seconds(1f);
        Assert.Empty(ShownWords());

        // The tutorial message is shown, and shown again until the player knows what it teaches.
        tutorial.transform.position = PlayerRig.Head.position;
        Frames(3);
        Assert.True(tutorial == null);
        Assert.Equal(new[] { "pick it up" }, ShownWords());
        Seconds(5f);
        Assert.Equal(new[] { "pick it up" }, ShownWords());
        TutorialManager.CURRENT.SetPlayerKnowledge("gunpickup", true);
        Seconds(6f);
        Assert.Empty(ShownWords());

        // A caption zone is left in place by anything but the player, and shows its captions once the player walks in.
        var captions = TriggerVolume<TextTrigger>();
        captions.transform.position = away;
        captions.words = new[] { new OverlayWord { word = "caption" } };
        captions.gameObject.SetActive(true);
        var box = new GameObject("Box");
        box.transform.position = away;
        box.AddComponent<SphereCollider>();
        box.AddComponent<Rigidbody>().isKinematic = true;
        Frames(2);
        Assert.True(captions != null);
        captions.transform.position = PlayerRig.Head.position;
        Frames(2);
        Assert.True(captions == null);

        // A text-mode screen places its glyphs by the font description the scene gives it.
        var screen = new GameObject("AsciiText").AddComponent<AsciiText>();
        screen.FontDescription = new TextAsset("<font><chars><char id=\"65\" x=\"32\" y=\"64\" width=\"8\" height=\"16\" /></chars></font>");
        screen.FontTexture = new Texture2D(128, 128);
        screen.Shader = Shader.Find("Custom/Ascii");
        Frames(1);
        screen.FrameBuffer[3, 2].Char = 'A';
        Frames(1);
        Assert.Equal((8f, 16f), (screen.CharWidth, screen.CharHeight));
        Assert.Equal(new Color(0.25f, 0.5f, 0f, 0f), screen.CharCoordsTexture.GetPixel(3, 2));
        NoErrors();
    }

    [Fact]
    public void J32_AudioTriggerPlaysAClipThatGoesWhenDoneTheMixerFollowsTimeAndAFadeLowersTheVolume()
    {
        new GameObject("TimeControl").AddComponent<TimeControl>();
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        var voice = TriggerVolume<AudioTrigger>();
        voice.Audio = Clip("Voice", 0.5f);
        voice.gameObject.SetActive(true);
        GameObject player = PlayerBody(new Vector3(0, 0, 10));
        Frames(2);

        // With nothing moving, time runs at the time control's minimum and the mixer is slowed with it.
        Seconds(1f);
        audio.mixer.GetFloat("Pitch", out float slowPitch);
        Assert.InRange(slowPitch, 0.29f, 0.35f);

        player.transform.position = Vector3.zero;
        Frames(3);
        AudioSource source = audio.FindAudioSourceOnScene("audio: Voice").Single();
        Assert.True(source.isPlaying);
        Assert.Equal(audio.mixerInterfaceVoice, source.outputAudioMixerGroup);
        Assert.True(source.bypassEffects);
        // Played once: the trigger is spent.
        player.transform.position = new Vector3(0, 0, 10);
        Frames(3);
        player.transform.position = Vector3.zero;
        Frames(3);
        Assert.Single(audio.FindAudioSourceOnScene("audio: Voice"));
        // A finished source is destroyed by the manager.
        Seconds(0.6f);
        Assert.Empty(audio.FindAudioSourceOnScene("audio: Voice"));

        // Time given back by a shift: the mixer eases back to full pitch.
        TimeControl.GetNewSimplifiedTimeShifter(5f, 1f);
        Seconds(1f);
        audio.mixer.GetFloat("Pitch", out float pitch);
        Assert.Equal(1f, pitch, 3);

        // A looped ambience faded out by name by a second trigger, over half a second, then removed.
        AudioSource loop = audio.PlayLoopedClip(Clip("Rain", 2f));
        var fade = TriggerVolume<AudioTrigger>();
        fade.transform.position = new Vector3(5, 0, 0);
        fade.Audio = loop.clip;
        fade.fadeOutAudio = true;
        fade.gameObject.SetActive(true);
        player.transform.position = new Vector3(5, 0, 0);
        Frames(3);
        Seconds(0.25f);
        Assert.InRange(loop.volume, 0.3f, 0.7f);
        Seconds(0.35f);
        Assert.True(loop == null);
        NoErrors();
    }

    [Fact]
    public void J33_AKeysTextComesInTheChosenLanguageAndFollowsALanguageChange()
    {
        try
        {
            Settings.Instance.CurrentLanguage = LocalizationLanguageSelector.AvailableLanguage.ENG;
            new GameObject("Menu").AddComponent<LocalizationLanguageSelector>();
            Frames(2);
            Assert.Equal("ERROR", "LevelTimeline.02.ERROR".T());
            Assert.Equal("NO_SUCH_KEY", "NO_SUCH_KEY".T());

            // Chosen in the settings menu: the selector switches the language, saves it and reloads the menu.
            Settings.Instance.CurrentLanguage = LocalizationLanguageSelector.AvailableLanguage.POL;
            Frames(2);
            Assert.Contains("\"CurrentLanguage\":1", (string)VRSaveManager.Instance.GetValue(string.Empty));
            Assert.Equal("SHMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("BŁĄD", "LevelTimeline.02.ERROR".T());
            Assert.Equal(new[] { "IDŹ DALEJ", "RUSZAJ SIĘ", "NIE STÓJ" }, "LevelTimeline.01.KEEP_WALKING__KEEP_MOVING__KEEP".ListT());
            NoErrors();

            // The next start reads the chosen language back from the save.
            VRSaveManager.Instance.SaveData.Clear();
            Settings.Instance.CurrentLanguage = LocalizationLanguageSelector.AvailableLanguage.ENG;
            Engine.Reset();
            Engine.RegisterScene(BootScene.Name, BootScene.Build);
            SceneManager.LoadScene(BootScene.Name);
            Frames(5);
            Assert.Equal(LocalizationLanguageSelector.AvailableLanguage.POL, Settings.Instance.CurrentLanguage);
        }
        finally
        {
            Settings.Instance.CurrentLanguage = LocalizationLanguageSelector.AvailableLanguage.ENG;
            LocalizationLanguageSelector.LanguageToUse = LocalizationLanguageSelector.AvailableLanguage.ENG;
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en-US");
        }
    }

    [Fact]
    public void J34_EffectScriptsSetTheirShaderAndMaterialValues()
    {
        new GameObject("TimeControl").AddComponent<TimeControl>().minTimescale = 0.25f;
        new GameObject("AudioManager").AddComponent<AudioManager>();
        var particles = new GameObject("StaticParticles").AddComponent<StaticParticles>();
        particles.AnimHDRPhaseDefault.HDRPhaseCurve.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        particles.AnimHDRPhaseDefault.ScaleCurve.Curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        var globals = new GameObject("Globals");
        globals.AddComponent<GlobalShaderTimeControl>();
        var vr = globals.AddComponent<GlobalVRShaderValueControl>();
        vr.GlobalVRLoadingProgress = 3f;
        vr.GlobalVRSciemPunchViewDir = new Vector4(0f, 0f, 2f, 0f);
        var effects = new GameObject("CameraEffectsManager").AddComponent<CameraEffectsManager>();
        var punch = new CameraEffect { Name = "PlatzSciemPunch", Target = vr };
        punch.Curves.Add(new AnimationCurveWrapper("GlobalVRSciemPunchEffectPower", Color.red) { Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) });
        effects.Effects.Add(punch);
        // A mind wave pyramid repeating an enemy's ripple on its own mesh.
        var enemy = new GameObject("Enemy").AddComponent<FogOverrider>();
        var pyramid = new GameObject("Pyramid");
        pyramid.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/Pyramid"));
        var pyramidFog = pyramid.AddComponent<FogOverrider>();
        var copy = pyramid.AddComponent<MindwavePyramid>();
        copy.Source = enemy;
        copy.Target = pyramidFog;
        var cameraRig = new GameObject("Cameras");
        cameraRig.AddComponent<CameraShaker>();
        var fader = cameraRig.AddComponent<ScreenOverlayController>();
        var overlay = cameraRig.AddComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();
        fader.blackTexture = new Texture2D(1, 1) { name = "black" };
        var debris = new GameObject("Debris");
        debris.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/Debris"));
        Frames(31);

        // Time, loading progress (clamped) and the skybox fill once 30 frames have passed.
        Assert.Equal(0.25f, Shader.GetGlobalFloat("_GlobalTimeScale"));
        Assert.Equal(Time.unscaledTime, Shader.GetGlobalFloat("_GlobalUnscaledTime"));
        Assert.Equal(1f, Shader.GetGlobalFloat("_GlobalVRLoadingProgress"));
        Assert.Equal(1f, Shader.GetGlobalFloat("_SkyboxFill"));
        Assert.Equal(new Vector4(0f, 0f, 1f, 0f), Shader.GetGlobalVector("_GlobalVRSciemPunchViewDir"));

        // A camera effect's curve drives the punch power the shader sees, in real time.
        CameraEffectsManager.Instance["PlatzSciemPunch"].Play(PlayMode.Normal);
        Seconds(0.5f);
        Assert.InRange(Shader.GetGlobalFloat("_GlobalVRSciemPunchEffectPower"), 0.45f, 0.55f);
        Seconds(0.6f);
        Assert.Equal(1f, Shader.GetGlobalFloat("_GlobalVRSciemPunchEffectPower"));

        // The enemy's ripple reaches the pyramid's material, a fifth as strong.
        enemy.SetVertexRippleEffect(true, new Vector3(1, 2, 3), 10f, 8f);
        Frames(2);
        Material pyramidMaterial = pyramid.GetComponent<Renderer>().material;
        Assert.Equal(2f, pyramidMaterial.GetFloat("_VertexRipplePower"));
        Assert.Equal(8f, pyramidMaterial.GetFloat("_VertexRippleRadius"));
        Assert.Equal(new Vector4(1, 2, 3, 0), pyramidMaterial.GetVector("_VertexRippleEpicentrum"));

        // The screen fades to black over half a second and back; the overlay is off when clear.
        fader.FadeIn(true);
        Seconds(0.25f);
        Assert.InRange(overlay.intensity, 0.4f, 0.6f);
        Assert.Equal("black", overlay.texture.name);
        Seconds(0.3f);
        Assert.Equal(1f, overlay.intensity);
        fader.FadeOut();
        Seconds(0.6f);
        Assert.False(overlay.enabled);

        // A shake turns the cameras and springs them back.
        CameraShaker.Shake(2f);
        Assert.NotEqual(Quaternion.identity, cameraRig.transform.localRotation);
        Seconds(0.6f);
        Assert.True(Quaternion.Angle(Quaternion.identity, cameraRig.transform.localRotation) < 0.01f);

        // Debris glows up its HDR phase while it shrinks, in game time (here a quarter of real time), then goes away.
        AnimHDRPhase.AddAnimHDRPhaseComponent(debris);
        Seconds(2f);
        Assert.InRange(debris.GetComponent<Renderer>().material.GetFloat("_HDRPhase"), 0.4f, 0.6f);
        Assert.InRange(debris.transform.localScale.x, 0.4f, 0.6f);
        Seconds(2.2f);
        Assert.False(debris.activeSelf);
        NoErrors();
    }

    /// <summary>A prefab the pooler can pool: its PoolableObject (with the given id) passes pool events to the parts.</summary>
    private static GameObject PooledPrefab(string name, int id, params System.Type[] parts)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        var poolable = prefab.AddComponent<PoolableObject>();
        poolable.ID = id;
        foreach (System.Type part in parts)
        {
            poolable.PoolableComponents.Add(prefab.AddComponent(part));
        }
        return prefab;
    }

    [Fact]
    public void J35_ABulletsTrailAndWallImpactParticlesComeFromThePoolAndGoBackAndADecalIsProjected()
    {
        new GameObject("AudioManager").AddComponent<AudioManager>();
        new GameObject("StaticParticles").AddComponent<StaticParticles>();
        PoolerScript pooler = new GameObject("Pooler").AddComponent<PoolerScript>();
        var folders = new GameObject("Folders").AddComponent<Folders>();
        folders.TrailsFolder = new GameObject("Trails").transform;
        var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Environment") };
        wall.transform.position = new Vector3(0, 1, 3);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        wall.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        GameObject decalsPrefab = Engine.CreatePrefab("Decals");
        decalsPrefab.AddComponent<Edelweiss.DecalSystem.DS_Decals>().uvRectangles = new[] { "Concrete1", "Concrete2", "Wood1" }
            .Select(n => new Edelweiss.DecalSystem.UVRectangle { name = n }).ToArray();
        var decals = new GameObject("StaticDecals");
        decals.SetActive(false);
        decals.AddComponent<StaticDecals>().decalsPrefab = decalsPrefab;
        decals.SetActive(true);

        GameObject impact = PooledPrefab("WallImpact", 1, typeof(ParticlesControler));
        var sparks = new GameObject("Sparks");
        sparks.transform.SetParent(impact.transform);
        sparks.AddComponent<ParticleSystem>();
        ParticlesControler impactControl = impact.GetComponent<ParticlesControler>();
        impactControl.Particles.Add(sparks.GetComponent<ParticleSystem>());
        impactControl.CustomLifeTime = true;
        impactControl.LifeTime = 0.5f;
        GameObject trailPrefab = PooledPrefab("BulletTrail", 2, typeof(TrailSimpleStretch));
        trailPrefab.GetComponent<TrailSimpleStretch>().renderers.Add(trailPrefab.AddComponent<MeshRenderer>());

        var bulletObject = new GameObject("PlayerBullet");
        bulletObject.transform.position = new Vector3(0, 1, 0);
        bulletObject.AddComponent<SphereCollider>().radius = 0.02f;
        bulletObject.AddComponent<Rigidbody>();
        var bullet = bulletObject.AddComponent<Bullet>();
        bullet.additionalContinousCheck = true;
        bullet.wallImpactParticlesPrefab = impact;
        var socket = new GameObject("TrailSocket").AddComponent<TrailSocket>();
        socket.transform.SetParent(bulletObject.transform, false);
        socket.TrailPrefab = trailPrefab;
        socket.MaxLength = 2.1f;
        bullet.LaunchInDirectionWithSpeed(Vector3.forward, 20f);

        // In flight the trail is taken from the pool, behind the bullet, and stretches with the distance flown.
        Frames(6);
        TrailSimpleStretch trail = socket.GetComponentInChildren<TrailSimpleStretch>();
        Assert.True(trail.currentLength > 0f);
        Assert.True(trail.renderers[0].enabled);

        // At the wall: the bullet goes, its trail stays behind and shrinks back into the pool; sparks come from the pool.
        Seconds(0.15f);
        Assert.True(bulletObject == null);
        Assert.Equal(folders.TrailsFolder, trail.transform.parent);
        Transform sparksShown = pooler.transform.Find("WallImpact").Cast<Transform>().Single(t => t.gameObject.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(0, 1, 2.9f), sparksShown.position) < 0.15f);
        Assert.True(sparksShown.GetComponentInChildren<ParticleSystem>().isPlaying);
        Seconds(0.3f);
        Assert.False(trail.gameObject.activeSelf);
        Assert.Equal(pooler.transform.Find("BulletTrail"), trail.transform.parent);
        Seconds(0.3f);
        Assert.False(sparksShown.gameObject.activeSelf);

        // An explosion's decal is projected onto the wall's mesh.
        StaticDecals.SpawnRemoteDecal("Concrete", new Vector3(0, 1, 2.9f), Vector3.back, Vector3.forward);
        var decalSystem = Object.FindObjectOfType<Edelweiss.DecalSystem.DS_Decals>();
        Assert.Equal(1, decalSystem.projectorCount);
        Assert.Single(decalSystem.DecalsMeshRenderers);
        NoErrors();
    }
}
