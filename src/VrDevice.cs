/// <summary>
/// The headset family the game runs on.
/// </summary>
public enum VrDevice
{
    Unrecognized,
    OculusRift,
    HtcVive,
}
