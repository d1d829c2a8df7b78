/*
 * Tracks five "reach level N" Google Play Games achievements and reports their completion through
 * Unity's Social API. The constructor first copies each achievement's state from PlayGamesPlatform
 * into a dictionary keyed by its GPGSIds constant, then reports every level threshold the main
 * player has already passed. reachLevel turns a level into one finishAchievement call per
 * threshold at or below it, and finishAchievement reports only achievements it has cached that are
 * still locked and not yet at their step count. The cache is never updated after a report, and
 * reportProgressListener only logs the outcome.
 */
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine;

public class AchievementManager
{
	/// <summary>
	/// Snapshot of one achievement taken at init: achievementIndex is the GPGSIds key used in the
	/// dictionary, achievementID is the Id the platform returned.
	/// </summary>
	public class AchievementInfo
	{
		public string achievementIndex;
		public string achievementID;
		public int current;
		public int max;
		public bool isUnlock;
	}
	
	/// <summary>
	/// Null until initAchievement runs, so finishAchievement must not be called before it.
	/// </summary>
	Dictionary<string, AchievementInfo> _achievements;
	/// <summary>
	/// The order matters: checkAllAchievement reaches finishAchievement, which reads the dictionary
	/// that initAchievement builds.
	/// </summary>
	public AchievementManager()
	{
		initAchievement();
		checkAllAchievement();
    }
    
    public void initAchievement()
	{
		// A new dictionary is created on each call, so calling initAchievement again cannot make
		// Add throw on a key that is already there.
		this._achievements = new Dictionary<string, AchievementInfo>();
		Achievement achivement;
		AchievementInfo info;
		
		// When this yields null the achievement is left out of the dictionary, and
		// finishAchievement later reports nothing for it.
		achivement = PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_reach_level_2);
		if(achivement!=null)
		{
			info = new AchievementInfo();

			info.current = achivement.CurrentSteps;
			info.max = achivement.TotalSteps;
			info.isUnlock = achivement.IsUnlocked;
			info.achievementID = achivement.Id;
			info.achievementIndex = GPGSIds.achievement_reach_level_2;
	
			this._achievements.Add(info.achievementIndex, info);
		}
		
		achivement = PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_reach_level_3);
		if(achivement!=null)
		{
			info = new AchievementInfo();

			info.current = achivement.CurrentSteps;
			info.max = achivement.TotalSteps;
			info.isUnlock = achivement.IsUnlocked;
			info.achievementID = achivement.Id;
			info.achievementIndex = GPGSIds.achievement_reach_level_3;
	
			this._achievements.Add(info.achievementIndex, info);
		}

		achivement = PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_reach_level_4);
		if(achivement!=null)
		{
			info = new AchievementInfo();
	
			info.current = achivement.CurrentSteps;
			info.max = achivement.TotalSteps;
			info.isUnlock = achivement.IsUnlocked;
			info.achievementID = achivement.Id;
			info.achievementIndex = GPGSIds.achievement_reach_level_4;
	
			this._achievements.Add(info.achievementIndex, info);
		}

		achivement = PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_reach_level_5);
		if(achivement!=null)
		{
			info = new AchievementInfo();

			info.current = achivement.CurrentSteps;
			info.max = achivement.TotalSteps;
			info.isUnlock = achivement.IsUnlocked;
			info.achievementID = achivement.Id;
			info.achievementIndex = GPGSIds.achievement_reach_level_5;
	
			this._achievements.Add(info.achievementIndex, info);
		}

		achivement = PlayGamesPlatform.Instance.GetAchievement(GPGSIds.achievement_reach_level_6);
		if(achivement!=null)
		{
			info = new AchievementInfo();

			info.current = achivement.CurrentSteps;
			info.max = achivement.TotalSteps;
			info.isUnlock = achivement.IsUnlocked;
			info.achievementID = achivement.Id;
			info.achievementIndex = GPGSIds.achievement_reach_level_6;
	
			this._achievements.Add(info.achievementIndex, info);
		}
	}
	
    /// <summary>
    /// Does nothing unless both the DataPersistent singleton and its main player exist.
    /// </summary>
    public void checkAllAchievement()
    {
		if(Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			int playerLv = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel(); 
			this.reachLevel(playerLv); 
		}
    }

	public void achievementIncrement(string achievementID, int value)
	{
		
	}
	
	AchievementInfo getAchivement(string ID)
	{
		return null;
	}
	
	public void showAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Each threshold is checked on its own, so level 4 reports levels 2, 3 and 4, level 1 or lower
	/// reports nothing, and levels above 6 report all five.
	/// </summary>
	public void reachLevel(int level)
	{
		// foreach lv, complete
		if(level >= 2)
		{
			this.finishAchievement(GPGSIds.achievement_reach_level_2, 100);
		}
		
		if(level >= 3)
		{
			this.finishAchievement(GPGSIds.achievement_reach_level_3, 100);
		}
		
        if (level >= 4)
        {
	        this.finishAchievement(GPGSIds.achievement_reach_level_4, 100);
        }
		
		if (level >= 5)
		{
        	this.finishAchievement(GPGSIds.achievement_reach_level_5, 100);
		}
        
		if (level >= 6)
		{
        	this.finishAchievement(GPGSIds.achievement_reach_level_6, 100);
		}
    }
	
	/// <summary>
	/// amount goes to Social.ReportProgress as a percentage, and every caller here passes 100 to
	/// mark the achievement complete. A positive max is treated as a step count, so current 3 of
	/// max 5 is reported while current 5 of max 5 is skipped. A max of zero or less is reported
	/// whenever the achievement is locked. Because info is not refreshed after a report, repeated
	/// calls in one session report again.
	/// </summary>
	public void finishAchievement(string id, int amount)
	{
			AchievementInfo info;
			if(this._achievements.TryGetValue(id, out info))
			{
				if(!info.isUnlock)
				{
					if(info.max > 0)
					{
						if(info.current < info.max)
						{
							Social.ReportProgress(id, amount, reportProgressListener);	
						}
					}
					else
					{
						Social.ReportProgress(id , amount, reportProgressListener);						
					}	
				}
			}
			else
			{
				Debug.Log("asdfasd");
			}
	}

    /// <summary>
    /// Reports 100 when finish is true and 0 otherwise.
    /// </summary>
    public void achievement_reach_level_2(bool finish)
    {
		Social.ReportProgress(GPGSIds.achievement_reach_level_2, finish ? 100: 0, reportProgressListener);

    }
    public void achievement_reach_level_3()
    {
        Social.ReportProgress(GPGSIds.achievement_reach_level_3, 100f, reportProgressListener);
    }

    public void achievement_reach_level_4()
    {
        Social.ReportProgress(GPGSIds.achievement_reach_level_4, 100f, reportProgressListener);
    }

    public void achievement_reach_level_5()
    {
        Social.ReportProgress(GPGSIds.achievement_reach_level_5, 100f, reportProgressListener);
    }

    public void achievement_reach_level_6()
    {
        Social.ReportProgress(GPGSIds.achievement_reach_level_6, 100f, reportProgressListener);
    }
	
	

	/// <summary>
	/// Only logs the result and leaves the cached AchievementInfo unchanged.
	/// </summary>
	void reportProgressListener(bool success)
	{
		if (success)
		{
			Debug.Log("report progress successful");
		}
		else
		{
			Debug.Log("report progress failed");
		}
	}
}
