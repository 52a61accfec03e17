namespace ObdaDex.Wrappers
{
    /// <summary>
    /// The tracked devices. HeadMountedDisplay is a second name of HMD, the same device.
    /// </summary>
    internal enum TypeOfDevice
    {
        HMD,
        HeadMountedDisplay = HMD,
        LeftHand,
        RightHand
    }
}
