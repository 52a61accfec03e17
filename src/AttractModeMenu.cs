/*
 * Tracks the last button press or left-stick movement in real time. Once no input has arrived for
 * longer than IdleTimeToAttractMode seconds, it loads the "AttractPC" scene.
 */
using UnityEngine;
using InControl;

public class AttractModeMenu : MonoBehaviour {
    float lastInputTime;
    float IdleTimeToAttractMode = 99999.0f;

	// Use this for initialization
	void Start () {
        lastInputTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
        if (InputManager.ActiveDevice.AnyButton.WasPressed ||
           InputManager.ActiveDevice.LeftStick.X != 0 ||
           InputManager.ActiveDevice.LeftStick.Y != 0)
        {
            lastInputTime = Time.realtimeSinceStartup;
        }

        if ((Time.realtimeSinceStartup - lastInputTime) > IdleTimeToAttractMode)
            Application.LoadLevel("AttractPC");

	}
}
