/*
 * Asset type supplying the world position where a spawned enemy is placed.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Enemy
{
	public abstract class Positionner : ScriptableObject
	{
		public abstract Vector3 Position { get; }
	}
}
