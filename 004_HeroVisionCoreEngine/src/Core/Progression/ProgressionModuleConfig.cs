/*
 * Serializable settings whose single inspector value tells ProgressionModule how many progression
 * slots and save directories to create.
 */
using System;
using Torrotor.Framework.Diagnostics;
using UnityEngine;

namespace HeroVisionCore.Engine.Progression
{
    [Serializable]
    public struct ProgressionModuleConfig
    {
        [SerializeField]
        private int maxProgressionCount;

        public int MaxProgressionCount
        {
            get
            {
                return maxProgressionCount;
            }
        }
    }
}
