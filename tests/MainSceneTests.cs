using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J5: the main scene loads a sub-level additively, pauses and resumes it, and freezes time while the headset is off.
/// </summary>
public class MainSceneTests : GameTest
{
    private class SceneListener : MonoBehaviour
    {
        public readonly List<string> Heard = new List<string>();
        private void OnScenePaused() { Heard.Add("paused"); }
        private void OnSceneResumed() { Heard.Add("resumed"); }
    }

    [Fact]
    public void TheSubLevelLoadsAdditivelyPausedAndIsResumedAndPausedAgain()
    {
        SceneListener listener = null;
        Engine.RegisterScene("SubLevel", () =>
        {
            var level = new GameObject("SubLevel").AddComponent<OmniVRSubScene>();
            listener = new GameObject("Listener").AddComponent<SceneListener>();
            listener.transform.SetParent(level.transform);
        });
        PlayerRig.Build();
        var main = new GameObject("MainScene");
        main.SetActive(false);
        var mainScene = main.AddComponent<OmniVRMainScene>();
        mainScene.LevelToLoad = "SubLevel";
        main.SetActive(true);
        Frames(5);

        Assert.True(mainScene.IsLevelLoaded);
        Assert.Equal(1, mainScene.LoadedLevelsCounter);
        Assert.True(SceneManager.GetSceneByName("SubLevel").isLoaded);
        Assert.NotNull(PlayerRig.Avatar);
        Assert.True(OmniVRSubScene.Pause);
        Assert.Equal(new[] { "paused" }, listener.Heard);

        mainScene.PlayerState = OmniVRMainScene.PlayerStateEnum.Cfiszenplac;
        MonoBehaviourSingleton<OmniVRSubScene>.Instance.StartScene();
        Frames(5);
        Assert.False(OmniVRSubScene.Pause);
        Assert.Equal(-1f, TimeControl.forcedTimeScale);
        MonoBehaviourSingleton<OmniVRSubScene>.Instance.PauseScene();
        Frames(5);
        Assert.Equal(new[] { "paused", "resumed", "paused" }, listener.Heard);
        Assert.Equal(1f, Time.timeScale);

        mainScene.HeadsetTakenOffHead();
        Frames(2);
        Assert.True(Time.timeScale < 0.001f);
        mainScene.HeadsetPutOnHead();
        Frames(2);
        Assert.Equal(1f, Time.timeScale);
    }
}
