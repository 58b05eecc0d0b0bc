/*
 * Adds no members: an implementer is an IEnumerator that can also be disposed.
 */
using System;
using System.Collections;

namespace HeroVisionCore.Engine.PowerUp
{
	public interface IPowerUpSpawner : IEnumerator, IDisposable
	{
	}
}
