// The boot scene (VRLaunch) as the engine would load it: the objects that scene holds.
using Assets.Scripts.Utilities;
using UnityEngine;

public static class BootScene
{
    public const string Name = "VRLaunch";

    public static void Build()
    {
        var launch = new GameObject("VRLaunch");
        launch.AddComponent<Preloader>();
        launch.AddComponent<LevelSetupVR>();
        launch.AddComponent<DelayedInvokeMarshal>();
        launch.AddComponent<ChallengeManager>();
        launch.AddComponent<VRLaunch>();
    }
}
