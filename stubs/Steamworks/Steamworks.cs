// Stand-in for Steamworks.NET: the stats service of the stand-in client (SteamManager), with results delivered by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }

    public enum ETextFilteringContext { k_ETextFilteringContextName = 3 }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
        public static explicit operator ulong(CGameID gameID) { return gameID.m_GameID; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GlobalStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            if (SteamManager.Client != null) SteamManager.Client.listeners.Add(callback);
            return callback;
        }

        internal static void Post(SteamManager client, T param)
        {
            client.pending.Add(() =>
            {
                foreach (object o in client.listeners.ToArray()) if (o is Callback<T>) ((Callback<T>)o).func(param);
            });
        }
    }

    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate func;
        ulong call;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            CallResult<T> result = new CallResult<T> { func = func };
            if (SteamManager.Client != null) SteamManager.Client.listeners.Add(result);
            return result;
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            call = hAPICall.m_SteamAPICall;
            if (func != null) this.func = func;
        }

        internal static SteamAPICall_t Post(SteamManager client, Func<T> answer)
        {
            ulong id = ++client.lastCall;
            client.pending.Add(() =>
            {
                T param = answer();
                foreach (object o in client.listeners.ToArray())
                {
                    CallResult<T> r = o as CallResult<T>;
                    if (r == null || r.call != id) continue;
                    r.call = 0;
                    // bIOFailure is always false here; Steamworks.NET passes true when the call
                    // failed in transport.
                    if (r.func != null) r.func(param, false);
                }
            });
            return new SteamAPICall_t { m_SteamAPICall = id };
        }
    }

    public static class SteamAPI
    {
        public static void RunCallbacks()
        {
            SteamManager client = SteamManager.Client;
            if (client == null) return;
            Action[] due = client.pending.ToArray();
            client.pending.Clear();
            foreach (Action a in due) a();
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(SteamManager.Client != null ? SteamManager.Client.appId : 0); }

        /// <summary>
        /// Fixed at false here; Steam reports true when the game was started through the Steam
        /// China launcher.
        /// </summary>
        public static bool IsSteamChinaLauncher() { return false; }

        public static bool InitFilterText(uint unFilterOptions = 0) { return SteamManager.Initialized; }

        public static int FilterText(ETextFilteringContext eContext, CSteamID sourceSteamID, string pchInputMessage, out string pchOutFilteredText, uint nByteSizeOutFilteredText)
        {
            // The input comes back unchanged with 0 and the byte size is ignored. Steam writes a
            // filtered copy and returns how many characters it filtered.
            pchOutFilteredText = pchInputMessage;
            return 0;
        }
    }

    public static class SteamApps
    {
        /// <summary>
        /// Gives a zero ID here; Steam returns the ID of the account that owns the app.
        /// </summary>
        public static CSteamID GetAppOwner() { return new CSteamID(); }
    }

    public static class SteamUserStats
    {
        static SteamManager Loaded { get { SteamManager c = SteamManager.Client; return c != null && c.statsReceived ? c : null; } }

        public static bool RequestCurrentStats()
        {
            SteamManager c = SteamManager.Client;
            if (c == null) return false;
            c.pending.Add(() =>
            {
                c.stats = new Dictionary<string, int>(c.storedStats);
                c.achievements = new Dictionary<string, bool>(c.storedAchievements);
                c.statsReceived = true;
            });
            Callback<UserStatsReceived_t>.Post(c, new UserStatsReceived_t { m_nGameID = c.appId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // Any name succeeds here once stats are loaded, with 0 for an unknown stat. Steam
            // returns false for a stat the app does not define.
            SteamManager c = Loaded;
            pData = 0;
            if (c == null) return false;
            c.stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamManager c = Loaded;
            if (c == null) return false;
            c.stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Here any achievement name is accepted by the get, set and clear calls. Steam returns
            // false for a name the app does not define.
            SteamManager c = Loaded;
            pbAchieved = false;
            if (c == null) return false;
            c.achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamManager c = Loaded;
            if (c == null) return false;
            c.achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            SteamManager c = Loaded;
            if (c == null) return false;
            c.achievements[pchName] = false;
            return true;
        }

        // Display names and descriptions live in the app's Steam configuration, which the stand-in does not have.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) { return ""; }

        public static bool StoreStats()
        {
            SteamManager c = Loaded;
            if (c == null) return false;
            foreach (KeyValuePair<string, bool> a in c.achievements)
            {
                bool was;
                c.storedAchievements.TryGetValue(a.Key, out was);
                if (a.Value && !was) Callback<UserAchievementStored_t>.Post(c, new UserAchievementStored_t { m_nGameID = c.appId, m_rgchAchievementName = a.Key });
            }
            c.storedStats = new Dictionary<string, int>(c.stats);
            c.storedAchievements = new Dictionary<string, bool>(c.achievements);
            Callback<UserStatsStored_t>.Post(c, new UserStatsStored_t { m_nGameID = c.appId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        // The stand-in service knows one player, so a global total is that player's stored value. Before the
        // player's current stats have arrived the call is invalid and never answers.
        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
        {
            // nHistoryDays is ignored here; Steam also fetches that many days of per-day history.
            SteamManager c = Loaded;
            if (c == null) return new SteamAPICall_t();
            return CallResult<GlobalStatsReceived_t>.Post(c, () =>
            {
                if (c.FailGlobalStats) return new GlobalStatsReceived_t { m_nGameID = c.appId, m_eResult = EResult.k_EResultFail };
                c.globalStats.Clear();
                foreach (KeyValuePair<string, int> s in c.storedStats) c.globalStats[s.Key] = s.Value;
                c.globalStatsReceived = true;
                return new GlobalStatsReceived_t { m_nGameID = c.appId, m_eResult = EResult.k_EResultOK };
            });
        }

        public static bool GetGlobalStat(string pchStatName, out long pData)
        {
            // After a successful request any name succeeds here, with 0 if unknown. Steam returns
            // false for a stat it does not have.
            SteamManager c = SteamManager.Client;
            pData = 0;
            if (c == null || !c.globalStatsReceived) return false;
            c.globalStats.TryGetValue(pchStatName, out pData);
            return true;
        }
    }
}
