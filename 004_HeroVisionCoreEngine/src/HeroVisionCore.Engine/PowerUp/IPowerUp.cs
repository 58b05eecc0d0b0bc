/*
 * Contract for a power-up: identity, timing and representation data, the activation and effect
 * begin/end calls, and a spawn check that takes elapsed time and whether the mode is endless.
 */
using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	public interface IPowerUp
	{
		PowerUpId PowerUpId { get; }

		string PowerUpName { get; }

		float EffectTime { get; }

		AssetPath InGameRepresentation { get; }

		float DespawnTime { get; }
		PowerUpGroupId GroupId { get; }
		
		bool IsActivatable { get; }
		
		void EffectActivated(Action callback);
		
		void EffectBegin(PowerUpRepresentation representation);

		void EffectEnd();
		
		bool TrySpawn(float deltaTime, bool isEndless);
		
		Vector3 SpawnPosition { get; }
	}
}
