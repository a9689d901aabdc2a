// Stand-in for Steamworks.NET's SteamManager: the Steam client of this run (none unless a test starts one); its Update runs SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    internal uint appId;
    internal bool statsReceived, globalStatsReceived;
    internal Dictionary<string, int> stats = new Dictionary<string, int>(), storedStats = new Dictionary<string, int>();
    internal Dictionary<string, bool> achievements = new Dictionary<string, bool>(), storedAchievements = new Dictionary<string, bool>();
    internal Dictionary<string, long> globalStats = new Dictionary<string, long>();
    internal readonly List<object> listeners = new List<object>();
    internal readonly List<Action> pending = new List<Action>();
    internal ulong lastCall;

    // Test switch: global stats requests answer with k_EResultFail while set.
    public bool FailGlobalStats;

    public static bool Initialized { get { return instance != null; } }

    internal static SteamManager Client { get { return instance != null ? instance : null; } }

    // Test-only: starts a logged-in Steam client for appId with no stats stored yet; nothing in the game or host calls it.
    public static SteamManager StartForTest(uint appId)
    {
        GameObject go = new GameObject("SteamManager");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<SteamManager>();
        instance.appId = appId;
        return instance;
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
    }
}
