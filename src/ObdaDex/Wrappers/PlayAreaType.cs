namespace ObdaDex.Wrappers
{
    /// <summary>
    /// Whether the player stands in place or walks a room-scale play area.
    /// </summary>
    internal enum PlayAreaType
    {
        Standing,
        RoomScale
    }
}
