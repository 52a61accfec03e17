/*
 * Boots the game's start-up scene and checks how it launches and resumes, how saved progress
 * round-trips, and how demo mode behaves. Boot registers and loads the boot scene, runs a few
 * frames, and returns the name of the scene that ends up active. SaveAndForget writes chosen keys
 * to disk and then wipes memory and the engine, so the next Boot sees only what is on disk, as a
 * fresh launch would. The demo test also starts the host assembly as a separate dotnet process,
 * reads its output, and then drives the restart countdown in-process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J1 boot and resume, J2 progress save and load, J3 demo mode: from the boot scene that the host opens.
/// </summary>
public class StartTests : GameTest
{
    private static string Boot()
    {
        // The real builder is registered on every call because Engine.Reset in SaveAndForget runs
        // between boots.
        Engine.RegisterScene(BootScene.Name, BootScene.Build);
        SceneManager.LoadScene(BootScene.Name);
        // These frames let the boot scene run and switch scenes before the active scene name is
        // read.
        Frames(5);
        return SceneManager.GetActiveScene().name;
    }

    private static void SaveAndForget(params (string key, object value)[] values)
    {
        foreach (var (key, value) in values)
        {
            VRSaveManager.Instance.SetValue(key, value);
        }
        VRSaveManager.Instance.Save();
        // Clearing the in-memory data and resetting the engine after Save leaves the file as the
        // only source for the next Boot.
        VRSaveManager.Instance.SaveData.Clear();
        Engine.Reset();
    }

    [Fact]
    public void BootReadsTheSaveTracksTheLaunchAndOpensTheLevelToResume()
    {
        BuffPanel.BuffPanel.Calls.Clear();
        Assert.Equal("BeltatixVR_ReverseFall", Boot());
        // No save exists yet, so BuffPanel's first recorded call carries the Steam ID with
        // isFirstLaunch true.
        Assert.Equal((Steamworks.SteamUser.GetSteamID().ToString(), true), (BuffPanel.BuffPanel.Calls[0].userId, BuffPanel.BuffPanel.Calls[0].isFirstLaunch));
        Assert.True(File.Exists(DataPath + VRSaveManager.saveFileName));

        // A second launch reads firstLaunch back as false and resumes at the highest level saved.
        SaveAndForget(("highestfinishedLevel", "BeltatixVR_Dojo"));
        Assert.Equal("BeltatixVR_Dojo", Boot());
        Assert.False(BuffPanel.BuffPanel.Calls[1].isFirstLaunch);

        // A finished game sends the player to HackerRoomVR with no previous level.
        SaveAndForget(("gameFinished", true));
        Assert.Equal("HackerRoomVR", Boot());
        Assert.Equal("none", LevelSetupVR.PreviousLevelName);

        SaveAndForget(("gameFinished", false), ("finishedInHacker", true));
        Assert.Equal("HackerRoomVR", Boot());
        // The Dojo key saved two launches earlier is still in the file, and finishedInHacker makes
        // it the level HackerRoomVR returns to.
        Assert.Equal("BeltatixVR_Dojo", LevelSetupVR.PreviousLevelName);
        // This static is restored because the check after the gameFinished boot expects "none".
        LevelSetupVR.PreviousLevelName = "none";
    }

    [Fact]
    public void EveryKindOfValueSurvivesASaveAndANewLoad()
    {
        var settings = Settings.Instance;
        settings.Gamma = 1.5f;
        settings.SaveSettigs();
        var levelInfo = new LevelSetupVR.LevelInfoVR("BeltatixVR_Dojo", 25, 25) { BestRT = 12.5f, BestGT = 4f, BestKillCount = 7 };
        levelInfo.Save();
        SaveAndForget(("aBool", true), ("anInt", 3), ("aFloat", 0.25f), ("aString", "text"), ("aLevel", new LevelInfo { SceneFileName = "Dojo" }), ("aDouble", 2.0));

        VRSaveManager.Instance.Load();
        Assert.Equal(true, VRSaveManager.Instance.GetValue("aBool"));
        Assert.Equal(3, VRSaveManager.Instance.GetValue("anInt"));
        Assert.Equal(0.25f, VRSaveManager.Instance.GetValue("aFloat"));
        Assert.Equal("text", VRSaveManager.Instance.GetValue("aString"));
        Assert.Equal("Dojo", ((LevelInfo)VRSaveManager.Instance.GetValue("aLevel")).SceneFileName);
        // Of the value kinds saved here, only the double is expected to come back as null after a
        // reload.
        Assert.Null(VRSaveManager.Instance.GetValue("aDouble"));
        settings.Gamma = 1f;
        settings.LoadSettings();
        Assert.Equal(1.5f, Settings.Instance.Gamma);
        var loaded = new LevelSetupVR.LevelInfoVR("BeltatixVR_Dojo", 25, 25);
        loaded.Load();
        Assert.Equal((12.5f, 4f, 7), (loaded.BestRT, loaded.BestGT, loaded.BestKillCount));
    }

    [Fact]
    public void QuittingALevelWithCanvasesWritesTheSave()
    {
        PlayerRig.Build();
        new GameObject("MindController").AddComponent<MindController>();
        Frames(1);
        VRSaveManager.Instance.SetValue("atQuit", 2);
        Application.Quit();
        Frames(1);

        VRSaveManager.Instance.SaveData.Clear();
        VRSaveManager.Instance.Load();
        Assert.Equal(2, VRSaveManager.Instance.GetValue("atQuit"));
    }

    [Fact]
    public void AMissingFileKeepsTheDataAndADamagedOneStopsTheLoad()
    {
        VRSaveManager.Instance.SetValue("kept", 1);
        // With no save file written in this test, Load is expected to leave the value already in
        // memory.
        VRSaveManager.Instance.Load();
        Assert.Equal(1, VRSaveManager.Instance.GetValue("kept"));

        // A file of 40 zero bytes stands in for a damaged save.
        File.WriteAllBytes(DataPath + VRSaveManager.saveFileName, new byte[40]);
        bool loaded = false;
        // The load is expected to throw before its completion callback runs.
        Assert.Throws<InvalidDataException>(() => VRSaveManager.Instance.LoadAsync(() => loaded = true));
        Assert.False(loaded);
    }

    [Fact]
    public void TheDemoArgumentStartsFromTheFirstLevelAndTheCountdownReloadsTheBootScene()
    {
        SaveAndForget(("highestfinishedLevel", "BeltatixVR_Dojo"));
        string host = typeof(BootScene).Assembly.Location;
        string Run(string args)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + host + "\" " + args) { RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["GAME_PERSISTENT_DATA_PATH"] = DataPath;
            using var process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Only the last output line beginning with "host:" is kept, and the assertions expect
            // it to name the scene that was opened.
            return output.Split('\n').Last(line => line.StartsWith("host:"));
        }
        // With no demo argument, the run resumes at the saved Dojo level; "-demo" ignores the save
        // and opens the first level.
        Assert.Contains("'BeltatixVR_Dojo'", Run("--frames 10"));
        Assert.Contains("'BeltatixVR_ReverseFall'", Run("-demo --frames 10"));

        VrGame.DemoMode = true;
        HackerRoomVRFlowControl.CurrentFlow = HackerFlows.Hacker1;
        // An empty builder lets the countdown reload the boot scene without running the whole boot
        // again.
        Engine.RegisterScene(BootScene.Name, () => { });
        new GameObject("Systems").AddComponent<DemoControlSystem>();
        DemoControlSystem.BeginRestartCountdown();
        Frames(3);
        Assert.Equal(BootScene.Name, SceneManager.GetActiveScene().name);
        // The static demo flag is reset so that later tests boot normally.
        VrGame.DemoMode = false;
    }
}
