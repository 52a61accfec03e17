using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J7, J8, J12, J13, J14: the player rig, time following motion, hands, the in-world headset, hazards and debug keys.
/// </summary>
public class PlayerTests : GameTest
{
    private readonly List<string> errors = new List<string>();
    private readonly List<string> loads = new List<string>();

    public PlayerTests()
    {
        Application.logMessageReceived += OnLog;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loads.Add(scene.name);
    }

    private void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            errors.Add(message + "\n" + stack);
        }
    }

    public override void Dispose()
    {
        OVRInput.RTouchState.localPosition = Vector3.zero;
        OVRInput.RTouchState.axis1D.Clear();
        TimeControl.forcedTimeScale = -1f;
        MainDebug.allowDebugKeys = MainDebug.isDebugActive = false;
        Input.ReleaseKey(KeyCode.G);
        Application.logMessageReceived -= OnLog;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.Dispose();
    }

    [Theory]
    [InlineData(VrDevice.HtcVive, typeof(ViveTouchController))]
    [InlineData(VrDevice.OculusRift, typeof(OculusTouchController))]
    public void VrGameAwakeBuildsTheRigForTheLoadedDeviceAndInitializesEnabledSystems(VrDevice device, System.Type touchType)
    {
        VrGame game = PlayerRig.Prepare(device);
        game.startingPoint.position = new Vector3(2, 0, 3);
        game.systemPrefabs.First(s => s.name == nameof(DemoControlSystem)).includeInGame = false;
        game.gameObject.SetActive(true);
        Frames(2);

        Assert.Equal(device, VrGame.VrSetup);
        VrPlayerAvatar avatar = PlayerRig.Avatar;
        Assert.Equal("VrPlayerAvatar", avatar.name);
        Assert.Equal(new Vector3(2, 0, 3), avatar.transform.position);
        Assert.Null(GameObject.Find("StartingPoint"));
        Assert.Equal(new[] { "LeftController", "RightController", "Hmd" }, new[] { PlayerRig.Left, PlayerRig.Right, (Component)avatar.HmdController }.Select(c => c.name));
        Assert.All(new[] { PlayerRig.Left.transform, PlayerRig.Right.transform, PlayerRig.Head }, t => Assert.Equal(avatar.transform, t.parent));
        // Each hand keeps only its own controller of the detected device.
        Assert.IsType(touchType, PlayerRig.LeftTouch);
        Assert.Single(PlayerRig.Left.GetComponentsInChildren<TouchController>(true));
        Assert.Contains("Left", PlayerRig.LeftTouch.name);
        Assert.Contains("Right", PlayerRig.RightTouch.name);

        // Enabled systems are made under VrGame and handed the avatar; the disabled one is skipped.
        Assert.Equal(PlayerRig.DefaultSystems.Length - 1, game.transform.childCount);
        Assert.Null(Object.FindObjectOfType<DemoControlSystem>());
        Assert.Equal(game.transform, VrTrackingSystem.Instance.transform.parent);
        Assert.Equal(PlayerRig.Left.GetComponent<MindDeathWaveComponent>(), MindDeathWaveSystem.Instance.FirstController);
        Assert.Equal(2, Object.FindObjectOfType<AnimationControlSystem>().handAnimationComponentsList.Count);
        if (device == VrDevice.HtcVive)
        {
            var steamVr = avatar.GetComponent<SteamVR_ControllerManager>();
            Assert.Equal(new[] { PlayerRig.LeftTouch.gameObject, PlayerRig.RightTouch.gameObject }, new[] { steamVr.left, steamVr.right });
        }
        else
        {
            Assert.Equal(OVRPlugin.TrackingOrigin.FloorLevel, OVRPlugin.trackingOriginType);
        }
        Assert.True(errors.Count == 0, errors.FirstOrDefault());
    }

    [Fact]
    public void TimeScaleFollowsHeadAndHandMotionAndTheShiftsAskedFor()
    {
        PlayerRig.Build(VrDevice.OculusRift);
        PlayerRig.AddMainScene();
        Frames(5);
        float still = Object.FindObjectOfType<TimeControl>().minTimescale;
        Assert.Equal(still, Time.timeScale, 3);

        // The right Touch sweeps at 0.9 m/s: the tracking system moves the hand, time speeds up with it.
        for (int i = 0; i < 20; i++)
        {
            OVRInput.RTouchState.localPosition = new Vector3(0.01f * i, 1f, 0.3f);
            Frames(1);
        }
        Assert.InRange(Time.timeScale, 0.1f, 0.2f);
        Assert.Equal(0.9f, PlayerRig.RightTouch.physics.velocity.x, 2);
        Frames(10);
        Assert.Equal(still, Time.timeScale, 3);

        // So does the head.
        for (int i = 0; i < 20; i++)
        {
            PlayerRig.Pose(PlayerRig.Head, new Vector3(0, 1.7f, 0.01f * i));
            Frames(1);
        }
        Assert.InRange(Time.timeScale, 0.1f, 0.2f);
        Frames(10);

        // Picking something up asks for half a time unit for 0.2 s of real time.
        var item = new GameObject("Cup", typeof(SphereCollider), typeof(Rigidbody)).AddComponent<SimplePickup>();
        item.transform.position = PlayerRig.RightTouch.transform.position;
        Frames(1);
        OVRInput.RTouchState.axis1D[OVRInput.Axis1D.PrimaryHandTrigger] = 1f;
        Frames(2);
        Assert.NotNull(PlayerRig.Right.CurrentPickup);
        Assert.Equal(still + 0.5f, Time.timeScale, 2);
        Seconds(0.25f);
        Assert.Equal(still, Time.timeScale, 3);

        // With the player's time shift switched off, motion leaves time alone.
        PlayerTimeshiftSystem.Instance.SetPlayerTimeshift(false);
        for (int i = 0; i < 20; i++)
        {
            PlayerRig.Pose(PlayerRig.Head, new Vector3(0, 1.7f, -0.01f * i));
            Frames(1);
        }
        Assert.Equal(still, Time.timeScale, 3);
        Assert.True(errors.Count == 0, errors.FirstOrDefault());
    }

    [Fact]
    public void HitReactionsVibrateTheControllersAndAnOverusedHandRestsThenRecovers()
    {
        PlayerRig.Build();
        Frames(3);
        TimeControl.forcedTimeScale = 1f; // the overuse cooldown runs in game time
        int Pulses(Controller hand) => SteamVR_Controller.Input((int)PlayerRig.Vive(hand).controllerIndex).hapticPulseCount;
        int left = Pulses(Controller.LeftController), right = Pulses(Controller.RightController);

        // A hit reaction plays the "Punch" preset on both controllers for its 0.2 s.
        ((PlayerActionsVR)PlayerActionsBase.Instance).ShakeGlowReaction();
        Seconds(0.3f);
        Assert.InRange(Pulses(Controller.LeftController) - left, 15, 19);
        Assert.InRange(Pulses(Controller.RightController) - right, 15, 19);
        right = Pulses(Controller.RightController);
        Frames(10);
        Assert.Equal(right, Pulses(Controller.RightController));

        // The trigger closes the hand model (Vive, trigger pickup).
        Animator hand = PlayerRig.RightTouch.GetComponentInChildren<HandAnimationComponent>().animator;
        PlayerRig.Vive(Controller.RightController).triggerPressed = true;
        Frames(2);
        Assert.Equal(1f, hand.GetFloat("Flex"));

        // Three bullets stopped by the hand overuse it: it stops interacting and punching, its pose freezes.
        var deathWave = PlayerRig.Right.GetComponent<MindDeathWaveComponent>();
        deathWave.deathWaveUses = 1;
        for (int i = 0; i < 3; i++)
        {
            PlayerRig.RightTouch.MarkBulletHit();
        }
        PlayerRig.Vive(Controller.RightController).triggerPressed = false;
        Frames(2);
        Assert.True(PlayerRig.Right.isOverused);
        Assert.False(PlayerRig.Right.InteractionReady);
        Assert.False(PlayerRig.Right.punchEnabled);
        Assert.True(PlayerRig.Left.InteractionReady);
        Assert.Equal(1f, hand.GetFloat("Flex"));

        // After its cooldown the hand is back, its actions reset, and it opens.
        Seconds(3.1f);
        Assert.False(PlayerRig.Right.isOverused);
        Assert.True(PlayerRig.Right.InteractionReady);
        Assert.True(PlayerRig.Right.punchEnabled);
        Assert.Equal(0, PlayerRig.Right.recievedBulletHits);
        Assert.Equal(0, deathWave.deathWaveUses);
        Assert.Equal(AnimationControlSystem.minGripFlex, hand.GetFloat("Flex"));
        Assert.True(errors.Count == 0, errors.FirstOrDefault());
    }

    /// <summary>
    /// The hub's use of the headset, as its level script writes it.
    /// </summary>
    private class HeadsetLevel : LevelTimeline
    {
        public VRHeadset Headset;

        public override void Start()
        {
            ActivateHeadset(Headset);
            WaitUntilPlayerHeadsetsAndLoadLevel("HackerRoomVR", Headset);
        }
    }

    [Fact]
    public void TheHeadsetPutOnSnapsToTheHeadAndTheLevelChangeStarts()
    {
        PlayerRig.Build();
        PlayerRig.AddMainScene();
        new GameObject("LevelSetup", typeof(LevelSetupVR), typeof(DelayedInvokeMarshal), typeof(MindController), typeof(GlobalShaderValueControl));
        PlayerRig.Pose(PlayerRig.Head, new Vector3(0, 1.7f, 0));
        PlayerRig.Pose(PlayerRig.RightTouch.transform, new Vector3(0.3f, 1.1f, 0.4f));
        Frames(20);

        var go = new GameObject("VRHeadset", typeof(Rigidbody), typeof(BoxCollider));
        go.SetActive(false);
        go.transform.position = PlayerRig.RightTouch.transform.position;
        var headset = go.AddComponent<VRHeadset>();
        headset.HelmTransformItself = go.transform;
        headset.NormalCollider = go.GetComponent<BoxCollider>();
        headset.Geometry = new GameObject("Geometry");
        headset.Geometry.transform.SetParent(go.transform, false);
        headset.Light = go.AddComponent<Light>();
        headset.SpringJoint = go.AddComponent<SpringJoint>();
        var screenObject = new GameObject("Screen", typeof(MeshRenderer));
        screenObject.transform.SetParent(go.transform, false);
        var screen = screenObject.AddComponent<VRHeadsetScreen>();
        screen.ActiveScreenLight = screen.gameObject.AddComponent<Light>();
        screen.ActiveScreenMaterial = new Material((Shader)null) { name = "On" };
        screen.DisabledScreenMaterial = new Material((Shader)null) { name = "Off" };
        screen.GetComponent<MeshRenderer>().materials = new[] { screen.DisabledScreenMaterial };
        headset.VRHeadsetScreen = screen;
        var tether = go.AddComponent<VRHeadsetSpringRenderer>();
        tether.LineRenderer = go.AddComponent<LineRenderer>();
        tether.LineRenderer.sharedMaterial = new Material((Shader)null);
        tether.SpringJoint = headset.SpringJoint;
        headset.SpringJoint.connectedAnchor = new Vector3(0.3f, 2.1f, 0.4f);
        go.SetActive(true);
        new GameObject("Hub").AddComponent<HeadsetLevel>().Headset = headset;
        Frames(2);
        Assert.StartsWith("On", screen.GetComponent<MeshRenderer>().sharedMaterials[0].name);
        Assert.Equal(1f, headset.SpringJoint.minDistance, 3); // the tether drawn from the headset up to its anchor
        Assert.Equal(headset.SpringJoint.connectedAnchor, tether.LineRenderer.GetPosition(1));

        // Taken in the right hand (trigger) and brought to the face: both hands let go, it goes onto the head.
        PlayerRig.Vive(Controller.RightController).triggerPressed = true;
        Frames(2);
        Assert.Equal(headset, PlayerRig.Right.CurrentPickup.GetPickup());
        PlayerRig.Pose(PlayerRig.RightTouch.transform, PlayerRig.Head.position + new Vector3(0, 0, 0.1f));
        Frames(1);
        Assert.True(headset.HasBeenPutOn);
        Assert.Null(PlayerRig.Right.CurrentPickup);
        Assert.Equal(PlayerRig.Head, headset.transform.parent);
        Assert.True(headset.Rigidbody.isKinematic);
        Assert.False(headset.NormalCollider.enabled);
        Seconds(1.1f);
        Assert.True(headset.HasFinishedAttachingTween);
        Assert.True(headset.transform.localPosition == new Vector3(-0.015f, -0.2f, -0.01f));

        // The level script waiting for it loads the next level.
        Seconds(0.5f);
        Assert.Contains("HackerRoomVR", loads);
        Assert.True(errors.Count == 0, errors.FirstOrDefault());
    }

    [Fact]
    public void AKillerKillsAMortalPlayerAndTheDebugKeysToggleTheirSwitches()
    {
        SceneManager.LoadScene("PlayerTestLevel"); // a level no test builds
        Frames(1);
        loads.Clear();
        PlayerRig.Build();
        PlayerRig.Pose(PlayerRig.Head, new Vector3(0, 1.7f, 0));
        new GameObject("LevelSetup", typeof(LevelSetupVR), typeof(DelayedInvokeMarshal), typeof(MindController), typeof(GlobalShaderValueControl));
        new GameObject("Debug").AddComponent<PlayerDebugActions>();
        MainDebug.allowDebugKeys = MainDebug.isDebugActive = true;
        Frames(3);
        var player = (PlayerActionsVR)PlayerActionsBase.Instance;

        // Comma held runs time half a unit faster; Period flips the look-shifter lock.
        Input.PressKey(KeyCode.Comma);
        Input.PressKey(KeyCode.Period);
        Frames(1);
        Assert.Equal(0.51f, Time.timeScale, 3);
        Assert.True(PlayerDebugActions.lockLookShifter);
        Input.ReleaseKey(KeyCode.Comma);
        Input.ReleaseKey(KeyCode.Period);
        Frames(1);
        Assert.Equal(0.01f, Time.timeScale, 3);

        // A wall in the head fades the view out of bounds, until the head leaves it.
        var wall = new GameObject("Wall", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Environment") };
        wall.transform.position = PlayerRig.Head.position;
        Seconds(0.05f);
        Assert.True(PlayerRig.Head.GetComponentInChildren<VRHeadCollider>().IsColliding);
        wall.transform.position = new Vector3(0, 0, 5);
        Seconds(0.05f);
        Assert.False(PlayerRig.Head.GetComponentInChildren<VRHeadCollider>().IsColliding);

        // The play-area bounds get their shader values.
        var bounds = new GameObject("Bounds", typeof(MeshRenderer));
        bounds.SetActive(false);
        var trackingBounds = bounds.AddComponent<VRTrackingBounds>();
        PlayerRig.Set(trackingBounds, "_vrBoundsShader", Shader.Find("Custom/VRBounds"));
        PlayerRig.Set(trackingBounds, "_vrBoundsMesh", bounds.GetComponent<MeshRenderer>());
        bounds.SetActive(true);
        Frames(1);
        Assert.Equal(0.3f, bounds.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_InfluenceRadius"));
        Assert.Equal(3f, bounds.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_FadeIntensity"));

        // G: god mode, the killer's touch does nothing; G again: mortal, it kills, and the level restarts.
        Input.PressKey(KeyCode.G);
        Frames(1);
        Input.ReleaseKey(KeyCode.G);
        Assert.True(player.LaughsInTheFaceOfDeath);
        var killer = new GameObject("Killer", typeof(BoxCollider)).AddComponent<PlayerKiller>();
        killer.GetComponent<BoxCollider>().isTrigger = true;
        killer.transform.position = PlayerRig.Head.position;
        Seconds(0.05f);
        Assert.False(player.IsDead());
        killer.transform.position = new Vector3(5, 0, 0);
        Input.PressKey(KeyCode.G);
        Seconds(0.05f);
        Assert.False(player.LaughsInTheFaceOfDeath);
        killer.transform.position = PlayerRig.Head.position;
        Seconds(0.05f);
        Assert.Equal(PlayerState.Dying, player.state);
        Assert.False(PlayerRig.Right.isActive);
        Seconds(1.5f);
        Assert.True(player.IsReallyDead());
        Seconds(2.1f);
        Assert.Equal(new[] { "PlayerTestLevel" }, loads);
        Assert.True(errors.Count == 0, errors.FirstOrDefault());
    }

    [Fact]
    public void J12_APunchPoseFollowsGameTimeWhileOtherPosesPlayAtNormalSpeed()
    {
        var animator = new GameObject("HandModel").AddComponent<Animator>();
        animator.AddBehaviour<HandAnimatorBehaviour>(null);
        Time.timeScale = 0.25f;
        animator.Play("Punch");
        Frames(1);
        Assert.Equal(0.25f, animator.speed);
        animator.Play("Idle");
        Frames(1);
        Assert.Equal(1f, animator.speed);
    }
}
