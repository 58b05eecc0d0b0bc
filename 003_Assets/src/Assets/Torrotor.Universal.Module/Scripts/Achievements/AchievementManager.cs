/*
 * Keeps the player's achievement progress in an instantiated copy of a serialized template list,
 * loads it from and saves it to a file through GameManager, and maps achievement ids to localized
 * titles and descriptions. LoadAchievement must run before anything reads AchievementsList.
 * SaveAchievement copies progress back into the static AchievementDataSave and then writes it.
 * Setting NewAchievement to any id other than -1 sends an analytics event carrying that
 * achievement's title.
 */
using Localization;
using HeroVisionCore.Engine.Achievement;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager : Manager<AchievementManager>
{
    [Serializable]
    public class Achievement : Inspector.UDictionary<int, TextID> { public const int TECH_100_SHARDS = 11, TECH_FIRST_UPGRADE = 12, TECH_MAXED_UPGRADE = 13; }

    [SerializeField] private Achievement achievement;
    [SerializeField] private Achievement achievementTitle;

    [SerializeField] private AchievementsListTemplate achievementsListtemplate;

    public static AchievementData AchievementDataSave;
    private AchievementsListTemplate achievementsList;

    private const string achievementDataFileName = "AchievementData";

    // Set to -1 if no new Achievement
    private int newAchievement = -1;
    public int NewAchievement
    {
        get
        {
            return newAchievement;
        }

        set
        {
			newAchievement = value;

			// The event fires on every set to a non -1 value, including a repeat of the same id.
			if (newAchievement != -1) Manager<AnalyticManager>.Instance.AnalyticEvent("achievements", "achievements-completed", getTitle(newAchievement));
        }
    }

    public AchievementsListTemplate AchievementsList
    {
        get { return achievementsList; }
        set { achievementsList = value; }
    }

    public AchievementsListTemplate AchievementsListtemplate
    {
        get { return achievementsListtemplate; }
    }

    public void UnlockEndless()
    {
        // The null check skips progress before LoadAchievement has run, and entry 16 doubles as
        // the reported id.
        if (AchievementsList != null && AchievementsList.PlayerAchivements[16].AddProgression(1))
        {
            NewAchievement = 16;     
        }
    }

    public void LoadAchievement()
    {
        AchievementDataSave = Manager<GameManager>.Instance.Load<AchievementData>(achievementDataFileName);

        if (AchievementDataSave != null)
        {
            AchievementsList = Instantiate(AchievementsListtemplate);
            // The loop is bounded by the saved length, so template entries past it keep their
            // default values.
            for (int i = 0; i < AchievementDataSave.achievementsList.Length; i++)
            {
                achievementsList.PlayerAchivements[i] = AchievementDataSave.achievementsList[i];
            }
        }
        else
        {
            achievementsList = Instantiate(achievementsListtemplate);
        }
    }

    public void SaveAchievement()
    {
        // The first save builds the data from the list, and later saves copy each entry into the
        // existing array.
        if (AchievementDataSave == null)
        {
            AchievementDataSave = new AchievementData(achievementsList);
        }
        else
        {
            for (int i = 0; i < AchievementDataSave.achievementsList.Length; i++)
            {
                AchievementDataSave.achievementsList[i] = achievementsList.PlayerAchivements[i];
            }
        }

        Manager<GameManager>.Instance.Save(achievementDataFileName, AchievementDataSave);
    }

    public string getDescription(int id)
    {
		// The -1 "no achievement" sentinel returns a placeholder instead of looking up the
		// dictionary.
		if (id == -1)
			return "id = -1";

		return achievement[id].ToString();
    }

    public string getTitle(int id)
    {
		if (id == -1)
			return "id = -1";

		return  achievementTitle[id].ToString();

    }

	/// <summary>
	/// Returns a reordered copy with claimable entries first and keeps each group's order; for
	/// example [A no, B yes, C no] becomes [B, A, C].
	/// </summary>
	public AchievementProgression[] AchievementSort()
	{
		var achievements = achievementsList.PlayerAchivements;
		List<AchievementProgression> list = achievements.ToList<AchievementProgression>();

		int j = 0;

		for (int i = 0; i < list.Count; i++)
		{
			if (!list[j].Claimable())
			{
				var item = list[j];
				list.Remove(list[j]);
				list.Add(item);
			}
			else
			{
				j++;
			}
		}

		achievements = list.ToArray();

		return achievements;
	}
} 
