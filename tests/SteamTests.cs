/*
 * Drives the game's achievement-and-stats component, which is added to the scene by a type lookup,
 * and checks what it reads from and writes to Steam. Each fact sets GameController flags or option
 * counts, adds the component, advances time with Host.Run, and observes Steam through callbacks
 * made with Callback<T>.Create that collect unlocked achievement names and count stat stores.
 * StoredOnSteam seeds the player's stored data, so it runs after SteamManager.StartForTest and
 * before any callbacks are registered or the component is added. When no Steam client is started,
 * the first fact expects no error output and option counts left as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

// Achievements and stats (SteamStatsAndAchievements, a scene object) without Steam and on a Steam client the test starts.
public class SteamTests : GameTest
{
    // What an earlier session left stored on Steam for this player.
    static void StoredOnSteam(string achievement, string stat = null, int value = 0)
    {
        // The request is followed by a callback pump so the player's current stats can arrive
        // before the writes below.
        SteamUserStats.RequestCurrentStats();
        SteamAPI.RunCallbacks();
        if (achievement != null) SteamUserStats.SetAchievement(achievement);
        if (stat != null) SteamUserStats.SetStat(stat, value);
        // The second pump delivers this store's callbacks here, before a fact registers its own,
        // so the seed never shows up in that fact's counts.
        SteamUserStats.StoreStats();
        SteamAPI.RunCallbacks();
    }

    // The class is internal to the game: the scene's engine adds it by its type.
    static void AddToScene()
    {
        new GameObject("SteamStatsAndAchievements").AddComponent(typeof(GameController).Assembly.GetType("SteamStatsAndAchievements"));
    }

    [Fact]
    public void WithoutSteamNothingIsRequestedOrUnlockedAndTheGameRunsOn()
    {
        GameController game = GameController._instance;
        game.IsChapter1_Success = true;
        game.GirlName1Num = 2;
        // Console.Error is swapped for a StringWriter to catch anything written there, and it is
        // restored in finally so a throwing Run cannot leave it redirected for later facts.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            AddToScene();
            Host.Run(0.5f);
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Equal("", log.ToString());
        // GirlName1Num keeps the 2 set above and the total stays 0, so nothing was read back from
        // Steam.
        Assert.Equal(2, game.GirlName1Num);
        Assert.Equal(0, game.GirlName1TotalNum);
    }

    [Fact]
    public void WithSteamEachAchievementUnlocksOnceFromItsFlagAndAllCollectedFollows()
    {
        SteamManager.StartForTest(480);
        List<string> unlocked = new List<string>();
        int stores = 0;
        Callback<UserAchievementStored_t>.Create(p => unlocked.Add(p.m_rgchAchievementName));
        Callback<UserStatsStored_t>.Create(p => stores++);
        GameController game = GameController._instance;
        game.IsChapter1_Success = game.IsChapter2_AllLike = game.IsChapter3_FindResturantPerfect = game.IsChapter2_Movie_Success = true;
        game.IsChapter5_HoldHand_Success = game.IsChapter6_Common_Success = game.IsChapter7_Argue_Success = true;
        game.IsChapter8_Listen_Success = game.IsChapter9_Contain_Success = game.IsBE = game.IsGE = true;
        game.Chapter2_Ending[1] = game.Chapter3_Ending[0] = game.IsGetPlanPaper = true;
        game.IsCatToiletFirstTime = false;
        game.IsWashMachineWorking = game.IsPlantWet = game.IsCleanClothInCloset = true;
        AddToScene();
        Host.Run(0.1f);
        // The list is compared in order, so the order of the UserAchievementStored_t callbacks is
        // part of what is checked.
        Assert.Equal(new[] { "ACH_CHAPTER1_LEVEL1_SUCCESS", "ACH_CHAPTER1_LEVEL2_ALLLIKE", "ACH_CHAPTER1_LEVEL3_PERFECT",
            "ACH_CHAPTER1_LEVEL5_SUCCESS", "ACH_CHAPTER1_LEVEL6_SUCCESS", "ACH_CHAPTER1_LEVEL7_SUCCESS", "ACH_CHAPTER1_LEVEL8_SUCCESS",
            "ACH_CHAPTER1_LEVEL9_SUCCESS", "ACH_CHAPTER1_BE", "ACH_CHAPTER1_GE", "ACH_CHAPTER2_ENDING_2", "ACH_CHAPTER3_HOUSEWORK",
            "ACH_CHAPTER3_SECRET_PLAN", "ACH_CHAPTER3_ENDING_1" }, unlocked);

        // Clearing the list isolates the second batch: two more flags yield their own
        // achievements, and ACH_CHAPTER1_ALLCOLLECTED comes after them.
        unlocked.Clear();
        game.IsChapter4_Food_Success = game.IsPE = true;
        Host.Run(0.1f);
        Assert.Equal(new[] { "ACH_CHAPTER1_LEVEL2_LEVEL3_SUCCESS", "ACH_CHAPTER1_PE", "ACH_CHAPTER1_ALLCOLLECTED" }, unlocked);
        // Once unlocks have settled, another half second must add no StoreStats, so an unchanged
        // state is not stored again.
        int settled = stores;
        Host.Run(0.5f);
        Assert.Equal(settled, stores);
        // The global totals were asked for once the player's stats had arrived.
        long total;
        Assert.True(SteamUserStats.GetGlobalStat("Option1", out total));
    }

    [Fact]
    public void AnAchievementAlreadyUnlockedOnSteamIsNotSetOrStoredAgain()
    {
        SteamManager.StartForTest(480);
        StoredOnSteam("ACH_CHAPTER3_SECRET_PLAN");
        int stores = 0;
        List<string> unlocked = new List<string>();
        Callback<UserStatsStored_t>.Create(p => stores++);
        Callback<UserAchievementStored_t>.Create(p => unlocked.Add(p.m_rgchAchievementName));
        GameController._instance.IsGetPlanPaper = true;
        AddToScene();
        Host.Run(0.5f);
        // Zero stores shows the component saw ACH_CHAPTER3_SECRET_PLAN already unlocked and wrote
        // nothing for its flag.
        Assert.Equal(0, stores);
        // The stats did arrive: a new flag still unlocks its own achievement alone.
        GameController._instance.IsBE = true;
        Host.Run(0.5f);
        // Only ACH_CHAPTER1_BE appears; the already stored achievement is not reported a second
        // time.
        Assert.Equal(new[] { "ACH_CHAPTER1_BE" }, unlocked);
    }

    [Fact]
    public void OptionStatsFollowTheNameCountsAndGlobalTotalsAreFetchedUntilOneFetchSucceeds()
    {
        SteamManager steam = SteamManager.StartForTest(480);
        StoredOnSteam(null, "Option1", 5);
        // Option1 is seeded at 5 and the global-stat fetch is made to fail, so the player's value
        // and the global totals can be told apart.
        steam.FailGlobalStats = true;
        GameController game = GameController._instance;
        AddToScene();
        Host.Run(0.1f);
        Assert.Equal(5, game.GirlName1Num);

        game.GirlName2Num = 1;
        Host.Run(0.1f);
        // While the fetch fails the totals stay 0 even though GirlName2Num has changed.
        Assert.Equal(0, game.GirlName1TotalNum);
        steam.FailGlobalStats = false;
        Host.Run(0.1f);
        // After one successful fetch, Option1's total is the seeded 5 and option 2's total is the
        // 1 set above.
        Assert.Equal(5, game.GirlName1TotalNum);
        Assert.Equal(1, game.GirlName2TotalNum);

        game.GirlName3Num = 4;
        Host.Run(0.1f);
        // A later change to GirlName3Num brings no new total, so fetching stops after the first
        // success.
        Assert.Equal(0, game.GirlName3TotalNum);
    }
}
