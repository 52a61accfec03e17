/*
 * Boots the game by warming shaders, resetting the play count and loading the save asynchronously.
 * Only after the load completes are settings read, command lines parsed, and Steam and tracking
 * started. It then picks the scene to open from saved progress, demo mode and the hacker-room
 * flags, records it and loads it.
 */
using BuffPanel;
using Steamworks;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VRLaunch : MonoBehaviour
{
    static public bool loadedFromHackerRoom = false;

    private void Start()
    {
        Shader.WarmupAllShaders();

        LevelSetupVR.CurrentLevelPlaycount = 0;
        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0);

        // All remaining startup waits in OnLoadCompleted, because it reads values from the loaded
        // save.
        VRSaveManager.Instance.LoadAsync(OnLoadCompleted);
    }

		private void LaunchThirdPartyPlugins()
		{
			// Any exception is logged and swallowed, so a plugin failure does not stop the scene
			// from loading.
			try {
				SteamAPI.Init();
				string userId = SteamUser.GetSteamID().ToString();

				bool isFirstLaunch = (bool)VRSaveManager.Instance.GetValue("firstLaunch", defaultValue: true);
				BuffPanel.BuffPanel.Track(gameId: "YOUR_BUFFPANEL_GAME_ID", userId: userId, isFirstLaunch: isFirstLaunch);
				// The flag is saved as false right away, so only the first run reports true.
				if (isFirstLaunch)
				{
					VRSaveManager.Instance.SetValue("firstLaunch", false);
					VRSaveManager.Instance.Save();
				}
				Debug.Log("The Buffpanel tracking invoke complete");
				ObdaDex.Eltalin.StartSession();
			} catch(System.Exception e)
			{
				Debug.LogError("Something went wrong with third party plugins initialization:\n" + e.Message + "\n" + e.StackTrace);
			}
		}

    private void OnLoadCompleted()
    {
		Settings.Instance.LoadSettings();
		ComandLineParseSystem.ParseCommandLines();
		LaunchThirdPartyPlugins();

			string levelName = (string)VRSaveManager.Instance.GetValue("highestfinishedLevel", string.Empty);
		
        // An empty level, the launch scene itself or demo mode falls back to the first level given
        // by LevelSetupVR.
        if (string.IsNullOrEmpty(levelName) || levelName.Equals("VRLaunch", StringComparison.OrdinalIgnoreCase) || VrGame.DemoMode)
        {
					levelName = MonoBehaviourSingleton<LevelSetupVR>.Instance.GetNextLevelName(string.Empty);
        }
        if (!VrGame.DemoMode)
        {
          // A finished game with no previous level opens HackerRoomVR instead.
          if ((bool)VRSaveManager.Instance.GetValue("gameFinished", defaultValue: false) && LevelSetupVR.PreviousLevelName == "none") { levelName = "HackerRoomVR"; }
          
          loadedFromHackerRoom = (bool)VRSaveManager.Instance.GetValue("finishedInHacker", defaultValue: false);
          // The chosen level is kept as PreviousLevelName before HackerRoomVR replaces it.
          if (loadedFromHackerRoom)
          {
            LevelSetupVR.PreviousLevelName = levelName;
            levelName = "HackerRoomVR";
          }
            MonoBehaviourSingleton<LevelSetupVR>.Instance.SaveIfHighest(levelName);
        }

        SceneManager.LoadScene(levelName);
    }
}
