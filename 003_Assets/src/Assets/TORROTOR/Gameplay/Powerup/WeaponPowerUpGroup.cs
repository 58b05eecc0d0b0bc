/*
 * Groups weapon power-up templates so that at most maxSpawnedPowerUp tokens are out at once and
 * none spawns while one is active. Each template is wrapped in a WeaponPowerUpInstance whose
 * events update the group's counters for spawned, active and cycle activations. A member that has
 * been activated cannot spawn again until every member has been activated once. At that point
 * Deactivated clears all flags and the cycle starts over. When any member spawns, every member's
 * chance and cooldown are reset.
 */
using System;
using System.Linq;
using Gameplay.Powerup;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;
using System.Collections.Generic;
using HeroVisionCore.Engine.Manager;

namespace Gameplay.Powerup
{
    public class WeaponPowerUpGroup : PowerUpGroup
    {
        [SerializeField] private int maxSpawnedPowerUp;
        /// <summary>
        /// Tokens currently out. It goes up in TrySpawn and down on each Despawned event.
        /// </summary>
        private int spawnedMembers;
        /// <summary>
        /// Members currently in effect. While this is above zero, nothing spawns.
        /// </summary>
        private int activatedMembers;
        /// <summary>
        /// Activations since the last cycle reset, compared with members.Length in Deactivated.
        /// </summary>
        private int nbMembersActivated;

        private WeaponPowerUpInstance[] members;

        public override void SetMembers(IEnumerable<IPowerUp> powerUps)
        {
            // Replaces any earlier members and subscribes the group to each new instance's events.
            members = powerUps
                .Select(a => new WeaponPowerUpInstance(a))
                .ToArray();

            foreach (var member in members)
            {
                member.Activated += Activated;
                member.Deactivated += Deactivated;
                // OnActivated also raises Despawned, so a token that is picked up stops counting
                // as spawned.
                member.Despawned += () => spawnedMembers--;
            }
        }

        private bool CanSpawnMember()
        {
            // Example: with maxSpawnedPowerUp 1, a second token cannot spawn until the first is
            // despawned or activated.
            return activatedMembers <= 0 && spawnedMembers < maxSpawnedPowerUp;
        }

        public override bool InitComplete
        {
            get { return members.All(a => a.InitComplete); }
        }

        /// <summary>
        /// Members are asked in array order, and the first one that spawns ends the pass, so
        /// members after it skip their countdown on that tick. When the group cannot spawn, no
        /// member's cooldown advances.
        /// </summary>
        public override bool TrySpawn(float deltaTime, bool isEndless)
        {
            foreach (var member in this.members)
            {
                if (!CanSpawnMember())
                {
                    return false;
                }
                if (member.TrySpawn(deltaTime, isEndless))
                {
                    spawnedMembers++;
                    ResetSpawnPercent();
                    return true;
                }
            }
            return false;
        }

        public override PowerUpInstance[] Members
        {
            get { return members; }
            // The setter casts to WeaponPowerUpInstance[]. WeaponManager.UpdateWeaponList uses it
            // to trim the group.
            set { members = (WeaponPowerUpInstance[])value; }
        }

        public override void Update()
        {
            foreach (var member in this.members)
            {
                if (member != null)
                    member.Update();
            }
        }

        private void ResetSpawnPercent()
        {
            foreach (var member in this.members)
            {
                if (member != null)
                    member.ResetSpawnPercent();
            }
        }

        private void Activated()
        {
            activatedMembers++;
            nbMembersActivated++;
        }

        private void Deactivated()
        {
            activatedMembers--;
            // Example with 3 members: the third activation brings the count to 3, so when that
            // weapon ends, every member may spawn again and the count restarts at 0.
            if(nbMembersActivated >= members.Length)
            {
                for(int i = 0; i < members.Length; i++)
                {
                    members[i].SpawnAgain();
                }
                nbMembersActivated = 0;
            }
        }

        public class WeaponPowerUpInstance : PowerUpInstance
        {
            private WeaponPowerUp WeaponPowerUp;
            /// <summary>
            /// Set when the instance is activated, and it keeps CanSpawn false until SpawnAgain
            /// clears it.
            /// </summary>
            private bool hasBeenSpawn;

            public WeaponPowerUpInstance(IPowerUp template)
                : base(template, false)
            {
                this.WeaponPowerUp = (WeaponPowerUp)template;
            }

            public event Action Activated;
            public event Action Deactivated;
            public event Action Despawned;

            public void ResetSpawnPercent()
            {
                this.WeaponPowerUp.ResetSpawnPercent();
            }

            public void SpawnAgain()
            {
                hasBeenSpawn = false;
            }

            /// <summary>
            /// Despawns a spawned token once the real-time clock reaches despawnTime, then tells
            /// the group.
            /// </summary>
            public override void Update()
            {
                if (!IsSpawned || Time.realtimeSinceStartup < despawnTime)
                    return;

                IsSpawned = false;

                instance.Despawn();
                if (Despawned != null)
                    Despawned();
            }

            protected override bool CanSpawn
            {
                get { return base.CanSpawn && !hasBeenSpawn; }
            }

            protected override void OnActivated()
            {
                base.OnActivated();
                hasBeenSpawn = true;
                if (Activated != null)
                    Activated();
                if (Despawned != null)
                    Despawned();
            }

            protected override void OnDeactivated()
            {
                base.OnDeactivated();
                // Switches the template to its post-activation spawn spacing before the group is
                // told.
                WeaponPowerUp.Activated();
                if (Deactivated != null)
                    Deactivated();
            }

            /// <summary>
            /// Advances achievements 8 and 9, records the type in WeaponManager, and hands the
            /// template a callback that starts the effect once its activation sequence finishes.
            /// </summary>
            protected override void StartEffect()
            {
                if (AchievementManager.Instance.AchievementsList.PlayerAchivements[8].AddProgression(1))
                    AchievementManager.Instance.NewAchievement = 8;
                if (AchievementManager.Instance.AchievementsList.PlayerAchivements[9].AddProgression(1))
                    AchievementManager.Instance.NewAchievement = 9;
                Debug.Log("Activate");
                WeaponManager.Instance.ActivateWeapon(WeaponPowerUp.Type);
                template.EffectActivated(ActivatedWaitDone);
            }

            private void ActivatedWaitDone()
            {
                BeginEffect();
            }
        }

    }
}
