/*
 * A ScriptableObject asset, created from the Achievements/List menu, that holds an authored array
 * of AchievementProgression entries and exposes it through a getter-only property.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Achievement
{
    [CreateAssetMenu(fileName = "AchievementsList", menuName = "Achievements/List")]
    public class AchievementsListTemplate : ScriptableObject
    {
        [SerializeField]
        private AchievementProgression[] playerAchievements;

        /// <summary>
        /// Gets playerAchievements.
        /// </summary>
        public AchievementProgression[] PlayerAchivements
        {
            get
            {
                return playerAchievements;
            }
        }
    }
}
