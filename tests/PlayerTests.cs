using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J7, J8, J12, J13, J14: the player rig, time following motion, hands, the in-world headset, hazards and debug keys.
/// </summary>
public class PlayerTests : GameTest
{
    private readonly List<string> errors = new List<string>();

    public PlayerTests()
    {
        Application.logMessageReceived += OnLog;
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
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    [Fact]
    public void VrGameAwakeBuildsTheRigForTheLoadedDeviceAndInitializesEnabledSystems()
    {
        VrGame game = PlayerRig.Prepare(VrDevice.HtcVive);
        game.systemPrefabs.First(s => s.name == nameof(DemoControlSystem)).includeInGame = false;
        game.gameObject.SetActive(true);
        Frames(2);

        Assert.Equal(VrDevice.HtcVive, VrGame.VrSetup);
        VrPlayerAvatar avatar = PlayerRig.Avatar;
        Assert.NotNull(avatar);
        Assert.Equal(avatar.transform, PlayerRig.Left.transform.parent);
        Assert.Equal(avatar.transform, PlayerRig.Right.transform.parent);
        Assert.Equal(avatar.transform, PlayerRig.Head.parent);
        Assert.Empty(errors);
    }
}
