/*
 * Serializable achievement holder: one constructor fills a new array of equal length, element by
 * element, from a template's list, and the parameterless one leaves achievementsList null.
 */
using System;
using HeroVisionCore.Engine.Achievement;

[Serializable]
public sealed class AchievementData
{
    public AchievementProgression[] achievementsList;

    public AchievementData(AchievementsListTemplate achievements)
    {
        achievementsList = new AchievementProgression[achievements.PlayerAchivements.Length];
        for (int i = 0; i < achievements.PlayerAchivements.Length; i++)
        {
            achievementsList[i] = achievements.PlayerAchivements[i];
        }
    }

    public AchievementData()
    {
    }
}
