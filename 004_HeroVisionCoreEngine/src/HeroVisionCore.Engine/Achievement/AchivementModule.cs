/*
 * Holds the player's achievement progress array and can write a default progression record through
 * a save handle.
 */
using UnityEngine;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Save;
using UnityEngine.Serialization;

namespace HeroVisionCore.Engine.Achievement
{
    public class AchivementModule
    {
        [SerializeField] private AchievementProgression[] playerAchievements = new AchievementProgression[0];
        
        /// <summary>
        /// Writes a new default-valued record under the fixed file name AchievementProgression in
        /// the handle's text format.
        /// </summary>
        public void CreateAchivementProgression(ISaveHandle saveHandle)
        {
            saveHandle.SaveTextFile("AchievementProgression", new AchievementProgression());
        }
        
        public AchievementProgression[] PlayerAchievements => playerAchievements;

        /// <summary>
        /// Keeps the given array reference itself, so later changes to that array show through
        /// PlayerAchievements.
        /// </summary>
        public void InitAchievement(AchievementProgression[] achievements)
        {
            this.playerAchievements = achievements;
        }
    }
}
