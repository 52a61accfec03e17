/*
 * Passes one chosen light state to every ModemLightsController in lightsControllers by calling the
 * matching setter on each, and stores nothing itself.
 */
using UnityEngine;

/// <summary>
/// Sets the indicator lights of a group of computers (modem, floppy and power lights) to a state.
/// </summary>
public class LightsSwitcher : MonoBehaviour
{
    /// <summary>
    /// Each value maps to one ModemLightsController setter in setModemState's switch; a value with
    /// no case there changes no lights.
    /// </summary>
    public enum SwiatelkoState
    {
        ModemIdle,
        ModemConnectingSlowly,
        ModemConnectingFast,
        ModemConnected,
        ModemError,
        FloppyLoading,
        FloppyOff,
        PowerOn,
        PowerOff
    }

    /// <summary>
    /// Starts empty, so setModemState reaches no controllers until some are assigned.
    /// </summary>
    public ModemLightsController[] lightsControllers = new ModemLightsController[0];

    public void setModemState(SwiatelkoState state)
    {
        foreach (ModemLightsController controller in lightsControllers)
        {
            // Every controller gets the same setter, so the whole group shows one state.
            switch (state)
            {
                case SwiatelkoState.ModemIdle: controller.setModemIdle(); break;
                case SwiatelkoState.ModemConnectingSlowly: controller.setModemConnectingSlowly(); break;
                case SwiatelkoState.ModemConnectingFast: controller.setModemConnectingFast(); break;
                case SwiatelkoState.ModemConnected: controller.setModemConnected(); break;
                case SwiatelkoState.ModemError: controller.setModemError(); break;
                case SwiatelkoState.FloppyLoading: controller.setFloppyLoading(); break;
                case SwiatelkoState.FloppyOff: controller.setFloppyOff(); break;
                case SwiatelkoState.PowerOn: controller.setPowerOn(); break;
                case SwiatelkoState.PowerOff: controller.setPowerOff(); break;
            }
        }
    }
}
