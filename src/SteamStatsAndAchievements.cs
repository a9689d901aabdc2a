using UnityEngine;
using Steamworks;

/// <summary>
/// Requests the user's Steam stats and, once they arrive, unlocks achievements from GameController
/// progress flags. It also keeps the three Option stats in sync and fetches their global totals
/// until one fetch succeeds.
/// </summary>
class SteamStatsAndAchievements : MonoBehaviour
{


	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	protected CallResult<GlobalStatsReceived_t> m_GalbolstatsStored;

	private CGameID m_GameID;
	private bool m_bRequestedStats;
	private bool m_bStatsValid;
	private bool m_bStoreStats;

	/// <summary>
	/// Last Option values received from or sent to Steam. When any of them differs from
	/// GameController, Update schedules a store.
	/// </summary>
	int GirlNameNum1 = 0;
	int GirlNameNum2 = 0;
	int GirlNameNum3 = 0;

	/// <summary>
	/// IsWaitingCallBack keeps a second global-stats request from starting while one is pending.
	/// IsGetStatsSucceed stops further requests after the first successful result.
	/// </summary>
	bool IsWaitingCallBack = false;
	bool IsGetStatsSucceed = false;
	/// <summary>
	/// ToString() of these names is passed to Steam as the achievement API name, so renaming a
	/// member changes which achievement is set or read.
	/// </summary>
	private enum Achievement : int
	{
		ACH_CHAPTER1_ALLCOLLECTED,
		ACH_CHAPTER1_LEVEL1_SUCCESS,
		ACH_CHAPTER1_LEVEL2_ALLLIKE,
		ACH_CHAPTER1_LEVEL3_PERFECT,
		ACH_CHAPTER1_LEVEL2_LEVEL3_SUCCESS,
		ACH_CHAPTER1_LEVEL5_SUCCESS,
		ACH_CHAPTER1_LEVEL6_SUCCESS,
		ACH_CHAPTER1_LEVEL7_SUCCESS,
		ACH_CHAPTER1_LEVEL8_SUCCESS,
		ACH_CHAPTER1_LEVEL9_SUCCESS,
		ACH_CHAPTER1_BE,
		ACH_CHAPTER1_GE,
		ACH_CHAPTER1_PE,
		ACH_CHAPTER2_ENDING_1,
		ACH_CHAPTER2_ENDING_2,
		ACH_CHAPTER2_ENDING_3,
		ACH_CHAPTER3_HOUSEWORK,
		ACH_CHAPTER3_SECRET_PLAN,
		ACH_CHAPTER3_ENDING_1,
		ACH_CHAPTER3_ENDING_2,
	};

	/// <summary>
	/// Order matters here. The all-collected check reads indices 0 to 12, which must be
	/// ALLCOLLECTED followed by the twelve other chapter 1 entries, ending at PE.
	/// </summary>
	private Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t(Achievement.ACH_CHAPTER1_ALLCOLLECTED),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL1_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL2_ALLLIKE),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL3_PERFECT),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL2_LEVEL3_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL5_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL6_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL7_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL8_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_LEVEL9_SUCCESS),
		new Achievement_t(Achievement.ACH_CHAPTER1_BE),
		new Achievement_t(Achievement.ACH_CHAPTER1_GE),
		new Achievement_t(Achievement.ACH_CHAPTER1_PE),
		new Achievement_t(Achievement.ACH_CHAPTER2_ENDING_1),
		new Achievement_t(Achievement.ACH_CHAPTER2_ENDING_2),
		new Achievement_t(Achievement.ACH_CHAPTER2_ENDING_3),
		new Achievement_t(Achievement.ACH_CHAPTER3_HOUSEWORK),
		new Achievement_t(Achievement.ACH_CHAPTER3_SECRET_PLAN),
		new Achievement_t(Achievement.ACH_CHAPTER3_ENDING_1),
		new Achievement_t(Achievement.ACH_CHAPTER3_ENDING_2),
	};

	private class Achievement_t
	{
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievement">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc)
		{
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
		public Achievement_t(Achievement achievementID)
		{
			m_eAchievementID = achievementID;
			m_strName = "";
			m_strDescription = "";
			m_bAchieved = false;
		}
	}


	private void OnEnable()
	{
		// Without Steam no callbacks are created. Update returns early on the same condition, so
		// the unset CallResult is never used.
		if (!SteamManager.Initialized)
			return;

		// Cache the GameID for use in the Callbacks
		m_GameID = new CGameID(SteamUtils.GetAppID());

		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		m_GalbolstatsStored = CallResult<GlobalStatsReceived_t>.Create(OnGalbolstatesStored);
		// These need to be reset to get the stats upon an Assembly reload in the Editor.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}

	private void Update()
	{
		if (!SteamManager.Initialized)
			return;

		// If RequestCurrentStats returns false, m_bRequestedStats stays false and the request is
		// repeated next frame.
		if (!m_bRequestedStats)
		{
			// Is Steam Loaded? if no, can't get stats, done
			if (!SteamManager.Initialized)
			{
				m_bRequestedStats = true;
				return;
			}

			// If yes, request our stats
			bool bSuccess = SteamUserStats.RequestCurrentStats();

			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}

		//check global stats, once our own stats have arrived, as Steam asks
		if(!IsWaitingCallBack && m_bStatsValid)
        {
			if (!IsGetStatsSucceed)
			{
				// The argument asks for 3 days of history. Only the totals are read in the result
				// handler.
				var handle = SteamUserStats.RequestGlobalStats(3);
				m_GalbolstatsStored.Set(handle);
				IsWaitingCallBack = true;
			}
        }

		// Unlocks and stat writes wait until OnUserStatsReceived succeeds. Before that the local
		// achieved flags are only defaults and could unlock achievements again.
		if (!m_bStatsValid)
			return;

		// unlock achievement
		foreach (Achievement_t ach in m_Achievements)
		{
			bool AllCollected = true;
			if (ach.m_bAchieved)
				continue;
			switch (ach.m_eAchievementID)
			{
				// Any enum member without a case of its own is never unlocked.
				default :

					{ continue; }
				case Achievement.ACH_CHAPTER1_ALLCOLLECTED:
				
					// Index 0 is ALLCOLLECTED itself and is skipped by the ID test. It is checked
					// before the others in each pass, so it unlocks one frame after the last
					// chapter 1 achievement.
					for(int i=0;i<13;i++)
                    {
						var ach1 = m_Achievements[i];
						if(ach1.m_eAchievementID!=Achievement.ACH_CHAPTER1_ALLCOLLECTED&&ach1.m_bAchieved==false)
                        {
							AllCollected = false;
							break;
						}
					}
					if(AllCollected==false)
                    {
						continue;
                    }
					break;
				case Achievement.ACH_CHAPTER1_LEVEL1_SUCCESS:
					if (GameController._instance.IsChapter1_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL2_ALLLIKE:
					if (GameController._instance.IsChapter2_AllLike == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL3_PERFECT:
					if (GameController._instance.IsChapter3_FindResturantPerfect == false)
						continue;
					break;
				// Both flags must be set for this achievement to unlock.
				case Achievement.ACH_CHAPTER1_LEVEL2_LEVEL3_SUCCESS:
					if (GameController._instance.IsChapter2_Movie_Success == false)
						continue;

					if (GameController._instance.IsChapter4_Food_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL5_SUCCESS:
					if (GameController._instance.IsChapter5_HoldHand_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL6_SUCCESS:
					if (GameController._instance.IsChapter6_Common_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL7_SUCCESS:
					if (GameController._instance.IsChapter7_Argue_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL8_SUCCESS:
					if (GameController._instance.IsChapter8_Listen_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_LEVEL9_SUCCESS:
					if (GameController._instance.IsChapter9_Contain_Success == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_BE:
					if (GameController._instance.IsBE == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_GE:
					if (GameController._instance.IsGE == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER1_PE:
					if (GameController._instance.IsPE == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER2_ENDING_1:
					if (GameController._instance.Chapter2_Ending[0] == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER2_ENDING_2:
					if (GameController._instance.Chapter2_Ending[1] == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER2_ENDING_3:
					if (GameController._instance.Chapter2_Ending[2] == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER3_HOUSEWORK:
					if (GameController._instance.CheckAllHouseWorkDone() == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER3_SECRET_PLAN:
					if (GameController._instance.IsGetPlanPaper == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER3_ENDING_1:
					if (GameController._instance.Chapter3_Ending[0] == false)
						continue;
					break;
				case Achievement.ACH_CHAPTER3_ENDING_2:
					if (GameController._instance.Chapter3_Ending[1] == false)
						continue;
					break;
			}
			
				// Reached only through a case's break. Every unmet condition uses continue to skip
				// past this call.
				UnlockAchievement(ach);

		}

		//update girl num
		if(GirlNameNum1!=GameController._instance.GirlName1Num||GirlNameNum2!=GameController._instance.GirlName2Num||GirlNameNum3!=GameController._instance.GirlName3Num)
        {
			GirlNameNum1 = GameController._instance.GirlName1Num;
			GirlNameNum2 = GameController._instance.GirlName2Num;
			GirlNameNum3 = GameController._instance.GirlName3Num;
			StoreStatsNow();
		}

		// If StoreStats returns false the flag stays set, and all three stats are written again
		// and stored next frame.
		if (m_bStoreStats)
		{
			SteamUserStats.SetStat("Option1", GameController._instance.GirlName1Num);
			SteamUserStats.SetStat("Option2", GameController._instance.GirlName2Num);
			SteamUserStats.SetStat("Option3", GameController._instance.GirlName3Num);

			// Update stats to steam
			bool bSuccess = SteamUserStats.StoreStats();
			if (bSuccess)
				Debug.Log("store is worked");
			m_bStoreStats = !bSuccess;

		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Unlock this achievement
	//-----------------------------------------------------------------------------
	private void UnlockAchievement(Achievement_t achievement)
	{
		Debug.Log(achievement.m_eAchievementID.ToString());
		// Marked locally before Steam confirms, so Update never calls SetAchievement for it again
		// during this session.
		achievement.m_bAchieved = true;

		// mark it down
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

		// Store stats end of frame
		m_bStoreStats = true;
	}

	//-----------------------------------------------------------------------------
	// Purpose: Reset stats and achievements
	//-----------------------------------------------------------------------------
	private void ClearAllAchievement()
	{
		foreach (Achievement_t ach in m_Achievements)
		{
			ach.m_bAchieved = false;

			SteamUserStats.ClearAchievement(ach.m_eAchievementID.ToString());
		}
	
		m_bStoreStats = true;
	}

	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");

				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements)
				{
					// The out parameter overwrites the local achieved flag with Steam's value, so
					// achievements that are already unlocked are skipped in Update.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret)
					{
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
					else
					{
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}

				//get girls num
				SteamUserStats.GetStat("Option1", out GameController._instance.GirlName1Num);
				SteamUserStats.GetStat("Option2", out GameController._instance.GirlName2Num);
				SteamUserStats.GetStat("Option3", out GameController._instance.GirlName3Num);
				GirlNameNum1 = GameController._instance.GirlName1Num;
				GirlNameNum2 = GameController._instance.GirlName2Num;
				GirlNameNum3 = GameController._instance.GirlName3Num;
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	public void StoreStatsNow()
    {
		m_bStoreStats = true;
    }

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnGalbolstatesStored(GlobalStatsReceived_t pCallback, bool bIOFailure)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				SteamUserStats.GetGlobalStat("Option1", out GameController._instance.GirlName1TotalNum);
				SteamUserStats.GetGlobalStat("Option2", out GameController._instance.GirlName2TotalNum);
				SteamUserStats.GetGlobalStat("Option3", out GameController._instance.GirlName3TotalNum);
				IsGetStatsSucceed = true;
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint.
				Debug.Log("StoreStats - some failed to validate");
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
		// Cleared for every outcome, including other game IDs and failed results, so Update sends
		// another request until one succeeds.
		IsWaitingCallBack = false;
	}
	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
}
