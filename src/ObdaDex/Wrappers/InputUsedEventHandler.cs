namespace ObdaDex.Wrappers
{
    /// <summary>
    /// Raised by a platform wrapper when a button of a device is pressed.
    /// </summary>
    internal delegate void InputUsedEventHandler(int buttonIndex, TypeOfDevice deviceType);
}
