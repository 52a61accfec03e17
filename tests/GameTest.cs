using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of the tests: a fresh engine and an empty save folder for each test; frames are run by hand.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        Engine.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.PersistentDataPath = DataPath;
        // A new run of the game starts with nothing loaded from a save.
        VRSaveManager.Instance.SaveData.Clear();
        ObdaDex.Core.Eltalin_Core._Instance = null;
        UnityEngine.VR.VRSettings.loadedDeviceName = "";
        LevelSetupVR.PreviousLevelName = "none";
        VrGame.DemoMode = false;
        VRLaunch.loadedFromHackerRoom = false;
        ChallengeManager.InChallenge = false;
        TimeControl.forcedTimeScale = -1f;
        HackerRoomVRFlowControl.CurrentFlow = default(HackerFlows);
    }

    protected static void Frames(int count, float step = 1f / 90f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(step);
        }
    }

    protected static void Seconds(float seconds, float step = 1f / 90f)
    {
        Frames(Mathf.CeilToInt(seconds / step), step);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
