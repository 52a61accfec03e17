/*
 * Handles debug input each frame. With debug mode on, Period toggles the static lockLookShifter
 * flag. Holding Comma sets the fast-forward shifter's modifier to 0.5 and releasing it sets 0,
 * whatever the debug flags are. When debug keys are allowed, G or the left bumper toggles god
 * mode.
 */
using UnityEngine;
using InControl;

public class PlayerDebugActions : MonoBehaviour {
	public static bool lockLookShifter;
	public InstantTimeShifter fastForward;

	// Use this for initialization
	void Start () {
		fastForward = TimeControl.GetNewInstantTimeShifter();
		lockLookShifter = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (MainDebug.isDebugActive && Input.GetKeyDown(KeyCode.Period))
		{
			lockLookShifter = !lockLookShifter;
		}

		if( Input.GetKey( KeyCode.Comma ) ) {
			fastForward.CurrentTimeModifier = 0.5f;
		} else {
			fastForward.CurrentTimeModifier = 0.0f;
		}

        if (MainDebug.allowDebugKeys)
        {
            if (Input.GetKeyDown(KeyCode.G)||InputManager.ActiveDevice.LeftBumper.WasPressed)
            {
                MonoBehaviourSingleton<PlayerActionsBase>.Instance.GodMode(!MonoBehaviourSingleton<PlayerActionsBase>.Instance.LaughsInTheFaceOfDeath, false);
			}
		}
	}
}
