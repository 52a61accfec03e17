namespace ObdaDex.Wrappers
{
    /// <summary>
    /// Slots of a controller's input array; slot 4 is not used.
    /// </summary>
    internal enum InputType
    {
        Trigger1 = 0,
        TouchPad = 1,
        Trigger2 = 2,
        Menu = 3,
        ButtonX = 5,
        ButtonY = 6
    }
}
