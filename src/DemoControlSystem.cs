/*
 * In demo mode during the Hacker1 flow, reloads the "VRLaunch" scene when a restart condition is
 * met. In manual mode the condition is holding button 1 on both controllers for manualRestartTime
 * seconds. In auto mode it is a static flag set by BeginRestartCountdown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoControlSystem : GameSystem
{
	public bool reseting;

	public float resetTimer;

	public JobMode restartMode = JobMode.Auto;

	public float manualRestartTime = 1f;

	public float autoRestartTime = 3f;

	private static bool autoRestartOn = false;

	void Update()
	{
		if (VrGame.DemoMode && HackerRoomVRFlowControl.CurrentFlow == HackerFlows.Hacker1)
		{
			if(restartMode == JobMode.Manual)
			{
				if (VrInputSystem.GetButton (Controller.LeftController, 1) && VrInputSystem.GetButton (Controller.RightController, 1)) 
				{
					// Hold time is counted in unscaled time, so pausing or slowing the game does
					// not stretch it; letting go of either button resets it.
					resetTimer += Time.unscaledDeltaTime;
				}
				else
				{
					resetTimer = 0f;
				}
			}
			else
			{
				reseting = false;
				resetTimer = 0f;
			}

			if (CanRestart() && !reseting) 
			{
				RestartTheGame();
			}
		}
	}

	bool CanRestart()
	{
		if (restartMode == JobMode.Manual)
		{
			return resetTimer >= manualRestartTime;
		}
		// Auto mode restarts on the first frame after the flag is set. The flag is static, so it
		// is shared by every instance and can be set from anywhere without a reference.
		return autoRestartOn;
	}

	void RestartTheGame()
	{
		SceneManager.LoadSceneAsync("VRLaunch");
		reseting = false;
		// The static flag survives the scene load, so it must be cleared here or the next scene
		// would restart again at once.
		autoRestartOn = false;
		resetTimer = 0f;
	}

	public static void BeginRestartCountdown()
	{
		autoRestartOn = true;
	}
}
