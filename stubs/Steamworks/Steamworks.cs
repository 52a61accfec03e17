// Stand-in for Steamworks.NET (the Steam client): Init succeeds, one user, stats and achievements
// kept in memory (SteamUserStats.Stats / Achievements; ProgressStats holds the app's stat-based
// achievements, unlocked by StoreStats once their stat reaches its max); results are posted to the
// registered Callback<T>s on the next SteamAPI.RunCallbacks, as Steam does.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
    /// <summary>
    /// Steam is kept in memory here: Init returns true even where the real call fails because no
    /// Steam client is running, and the stat and achievement calls always return true.
    /// </summary>
    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
    }

    public struct UserStatsReceived_t { public ulong m_nGameID; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress, m_nMaxProgress;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate func;

        static Callback() { SteamAPI.ShutDown += registered.Clear; }
        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T>(func);
            registered.Add(c);
            return c;
        }

        internal static void Dispatch(T data) { foreach (var c in registered.ToArray()) c.func(data); }
    }

    public static class SteamAPI
    {
        static readonly Queue<Action> pending = new Queue<Action>();
        internal static event Action ShutDown;

        public static bool Init() => true;

        // Drops undelivered results and every registered callback.
        public static void Shutdown() { pending.Clear(); ShutDown?.Invoke(); }

        public static void RunCallbacks()
        {
            for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
        }

        internal static void Post<T>(T data) => pending.Enqueue(() => Callback<T>.Dispatch(data));
    }

    public static class SteamClient
    {
        /// <summary>
        /// The hook is ignored, so no warning text ever reaches it.
        /// </summary>
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t function) { }
    }

    public static class SteamUtils
    {
        public static AppId_t AppId = new AppId_t(480);
        public static AppId_t GetAppID() => AppId;
    }

    public static class SteamUser
    {
        public static CSteamID SteamId = new CSteamID(76561197960265729UL);
        public static CSteamID GetSteamID() => SteamId;
    }

    public static class SteamUserStats
    {
        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        public static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
        public static readonly Dictionary<string, (string stat, int max)> ProgressStats = new Dictionary<string, (string, int)>();
        static readonly List<string> newlyAchieved = new List<string>();

        static ulong GameId => SteamUtils.AppId.m_AppId;

        public static bool RequestCurrentStats()
        {
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameId });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // An unknown stat name gives 0 and true here, while Steamworks returns false for a
            // stat the app does not define.
            Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData) { Stats[pchName] = nData; return true; }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Likewise, an unknown achievement reads as not achieved and still returns true.
            Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!Achievements.TryGetValue(pchName, out var had) || !had) newlyAchieved.Add(pchName);
            Achievements[pchName] = true;
            return true;
        }

        public static bool StoreStats()
        {
            foreach (var p in ProgressStats)
                if (Stats.TryGetValue(p.Value.stat, out var value) && value >= p.Value.max) SetAchievement(p.Key);
            foreach (var name in newlyAchieved)
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
            newlyAchieved.Clear();
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            Stats.Clear();
            if (bAchievementsToo) { Achievements.Clear(); newlyAchieved.Clear(); }
            return true;
        }
    }
}
