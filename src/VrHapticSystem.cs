/*
 * Plays named haptic presets on the left, right or both controllers. Play queues an event unless
 * the same preset is already running there. Each Update samples every event's amplitude and
 * frequency curves, keeps the largest value per hand after the event's multiplier, sends those to
 * both hands, and then zeroes them. The preset overload of SetVibration picks Play or Stop by the
 * multiplier. Output goes through OVRInput on Rift, or as a fixed-length SteamVR pulse on Vive.
 */
using UnityEngine;
using System.Collections.Generic;
using Valve.VR;

public class HapticEvent
{
    public HapticPreset Preset;
    public Controller Controller;

    public float Multiplier = 1f;
    /// <summary>
    /// Seconds elapsed for this event, advanced by EvalCurves through its ref parameter.
    /// </summary>
    public float CurrentTime;
}

[System.Serializable]
public class HapticPreset
{
    [SerializeField] private string _presetName=null;
    public string PresetName { get { return _presetName; } }

    [SerializeField] private AnimationCurve _amplitudeCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private AnimationCurve _frequencyCurve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// The lower bound keeps the t / Length division in EvalCurves from dividing by zero.
    /// </summary>
    [SerializeField] [Range(0.001f, 1f)] private float _duration = 0.2f;
    public float Length { get { return _duration; } }

    [SerializeField] private bool _timeScaled=false;
    [SerializeField] private bool _looped = false;

    /// <summary>
    /// Samples both curves at normalized time before advancing t. With duration 0.2 and 0.05 s
    /// frames, it samples at 0, 0.25, 0.5 and 0.75, and after the fourth call t reaches 0.2 and it
    /// returns true. Looped presets wrap t with Repeat and never finish.
    /// </summary>
    public bool EvalCurves(ref float t, out float amp, out float freq)
    {
        amp = _amplitudeCurve.Evaluate(t / Length);
        freq = _frequencyCurve.Evaluate(t / Length);
        t += !_timeScaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (_looped)
        {
            t = Mathf.Repeat(t, _duration);
        }
        else if (t >= _duration)
        {
            return true;
        }
        return false;
    }
}

public class VrHapticSystem : PlayerSystem<VrHapticSystem>
{
    [SerializeField] private List<HapticPreset> _presets = new List<HapticPreset>();

    private List<HapticEvent> _currentEvents = new List<HapticEvent>();

    public ushort viveSingleVibrationTime = 200;
    private Vector2[] maxValues =new Vector2[2];

    private int GetPresetFromName(string presetName)
    {
        // Returns the first preset with that name, so later presets with the same name are never
        // used. Returns −1 with a warning when none matches.
        int result = _presets.FindIndex(p=>p.PresetName == presetName);
        if(result <0)
        {
            Debug.LogWarning("No haptic preset found: " + presetName);
        }
        return result;
    }

    public void Play(string presetName, Controller controller, float multiplier = 1f)
    {
        int presetIndex = GetPresetFromName(presetName);
        if (presetIndex >= 0 && 
            (presetIndex < _presets.Count) && 
             controller != Controller.None)
        {
            HapticEvent hapticEvent = new HapticEvent()
            {
                Controller = controller,
                Preset = _presets[presetIndex],
                Multiplier = multiplier
            };

            bool eventAlreadyActive = false;
            for (int i = 0; i < _currentEvents.Count; i++)
            {
                var e = _currentEvents[i];
                // An AnyController request is blocked by the same preset on any controller. A left
                // or right request is blocked only by an event on that same hand, not by an
                // AnyController one.
                if ((e.Preset.PresetName == presetName) &&
                    ((e.Controller == controller) || (controller == Controller.AnyController)) //check if there`s a haptic already playing on the wanted controller
                   )
                {
                    eventAlreadyActive = true;
                    break;
                }
            }

            if (!eventAlreadyActive)
            {
                    _currentEvents.Add(hapticEvent);
            }
        }
    }

    public void Stop(string presetName, Controller controller)
    {
            // Stopping one hand also removes AnyController events of that preset, which silences
            // both hands.
            _currentEvents.RemoveAll(e=>e.Preset.PresetName == presetName 
                                                    && (e.Controller == controller || e.Controller == Controller.AnyController));
    }

    void Update()
    {
        if (_currentEvents.Count > 0)
        {
            // Walks backwards so removing finished events does not skip any.
            for (int i = _currentEvents.Count - 1; i >= 0; i--)
            {
                var hapticEvent = _currentEvents[i];
                float freq, amp;
                bool finished = hapticEvent.Preset.EvalCurves(ref hapticEvent.CurrentTime, out amp, out freq);
                switch(hapticEvent.Controller)
                {
                    // Events on None still advance their time but add nothing to the output.
                    case Controller.None:
                        break;
                    case Controller.LeftController:
                        maxValues[0].x = Mathf.Max(maxValues[0].x, amp * hapticEvent.Multiplier);
                        maxValues[0].y = Mathf.Max(maxValues[0].y, freq * hapticEvent.Multiplier);
                        break;
                    case Controller.RightController:
                        maxValues[1].x = Mathf.Max(maxValues[1].x, amp * hapticEvent.Multiplier);
                        maxValues[1].y = Mathf.Max(maxValues[1].y, freq * hapticEvent.Multiplier);
                        break;
                    case Controller.AnyController:
                        maxValues[0].x = Mathf.Max(maxValues[0].x, amp * hapticEvent.Multiplier);
                        maxValues[0].y = Mathf.Max(maxValues[0].y, freq * hapticEvent.Multiplier);

                        maxValues[1].x = Mathf.Max(maxValues[1].x, amp * hapticEvent.Multiplier);
                        maxValues[1].y = Mathf.Max(maxValues[1].y, freq * hapticEvent.Multiplier);
                        break;
                }

                // A finished event is removed after its last sample has been added to this frame's
                // output.
                if(finished)
                {
                        _currentEvents.Remove(hapticEvent);   
                }
            }
        }

            // Sent every frame, even when nothing plays, so a hand with no events gets amplitude 0
            // on Rift. On Vive, zero values send no pulse.
            SetVibration(Controller.LeftController, maxValues[0].x, maxValues[0].y);
            SetVibration(Controller.RightController, maxValues[1].x, maxValues[1].y);

        if (currentDeviceSettings.deviceType == VrDevice.OculusRift)
            OVRHaptics.Process();

        // Cleared so the next frame's maxima start from zero.
        maxValues[0].x =0;
        maxValues[0].y =0;
        maxValues[1].x =0;
        maxValues[1].y =0;
    }

    public static void SetVibration(Controller controller, float amplitude = 1f, float frequency = 1f)
    {
        // AnyController is split into two calls, since SetHapticEvent only resolves left and
        // right.
        if(controller == Controller.AnyController)
        {
            Instance.SetHapticEvent(Controller.LeftController, amplitude, frequency);
            Instance.SetHapticEvent(Controller.RightController, amplitude, frequency);
        }
        else
        Instance.SetHapticEvent(controller, amplitude, frequency);
    }

    public static void SetVibration(Controller controller, string preset, float multiplier = 1f)
    {
        // A multiplier of zero or less stops the preset instead of playing it.
        if (multiplier > 0f)
            Instance.Play(preset, controller, multiplier);
        else
            Instance.Stop(preset, controller);
    }

    void SetHapticEvent(Controller controller, float amplitude = 1f, float frequency = 1f)
    {
        // Clamped because multipliers can push curve values above 1.
        amplitude = Mathf.Clamp01(amplitude);
        frequency = Mathf.Clamp01(frequency);

        if (currentDeviceSettings.deviceType == VrDevice.OculusRift)
            OVRInput.SetControllerVibration(frequency, amplitude, GetControllerMask(controller));
        else if (currentDeviceSettings.deviceType == VrDevice.HtcVive)
        {
            ViveTouchController controllerInput = null;

            // The cast requires the hand's current controller to be a ViveTouchController.
            if (controller == Controller.LeftController)
                controllerInput = (ViveTouchController)playerAvatar.LeftController.CurrentController;
            else if (controller == Controller.RightController)
                controllerInput = (ViveTouchController)playerAvatar.RightController.CurrentController;

            // Amplitude and frequency only gate the pulse; each frame with nonzero values sends a
            // pulse of viveSingleVibrationTime microseconds. Indices of 16 or more, beyond
            // OpenVR's tracked-device count, are skipped.
            if(controllerInput.Index <16 && amplitude > 0 && frequency > 0)
            SteamVR_Controller.Input((int)controllerInput.Index).TriggerHapticPulse(viveSingleVibrationTime, EVRButtonId.k_EButton_Axis0);
        }
    }

    /// <summary>
    /// Maps the game's controller values to OVRInput masks; any value not listed gives None.
    /// </summary>
    private static OVRInput.Controller GetControllerMask(Controller controller) {
		switch (controller)
		{
		case Controller.LeftController:
			return OVRInput.Controller.LTouch;
		case Controller.RightController:
			return OVRInput.Controller.RTouch;
		case Controller.AnyController:
			return OVRInput.Controller.All;
		}
		return OVRInput.Controller.None;

	}

}
