/*
 * Serializable progress record for one achievement that counts progress toward a target and tracks
 * whether its reward has been claimed; AddProgression, Claimable and Claim form the path from
 * counting to completion to claiming.
 */
using System;
using Torrotor.Framework.Diagnostics;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Save;
using UnityEngine;

namespace HeroVisionCore.Engine.Achievement
{
    [Serializable]
    public class AchievementProgression
    {
        [SerializeField]
        private int order;
        
        [SerializeField]
        private string idName;
        
        [SerializeField]
        private string descriptif;
        
        [SerializeField]
        private int reward;
        
        [SerializeField]
        private int totalExpected;
        
        [SerializeField] 
        private int progression = 0;
        
        [SerializeField]
        private bool claimed = false;

        public int Order => order;
        
        public string AchievementId => idName;

        public string Descriptif => descriptif;
        
        public int Reward => reward;
        
        public int TotalExpected => totalExpected;
        
        public int Progression => progression;

        /// <summary>
        /// Adds only while the target is unmet and the reward unclaimed, and returns true when this
        /// call reaches the target. Example: target 3, progression 2, AddProgression() gives 3 and
        /// true; a further call sees Claimable and returns false without adding.
        /// </summary>
        public bool AddProgression(int progressed = 1)
        {
            if(!Claimable() && !claimed)
            {
                progression += progressed;
                return (progression >= totalExpected);
            }

            return false;
        }

        public bool Claimed => claimed;

        public void Claim()
        {
            claimed = true;
        }

        public bool Claimable()
        {
            return progression >= totalExpected && !claimed;
        }
    }
}
