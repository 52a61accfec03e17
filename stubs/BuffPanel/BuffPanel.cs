// Stand-in for the BuffPanel SDK: Track calls are kept in BuffPanel.Calls; nothing is sent.
using System.Collections.Generic;

namespace BuffPanel
{
    public static class BuffPanel
    {
        public static readonly List<(string gameId, string userId, bool isFirstLaunch)> Calls = new List<(string, string, bool)>();

        public static void Track(string gameId, string userId, bool isFirstLaunch) => Calls.Add((gameId, userId, isFirstLaunch));
    }
}
