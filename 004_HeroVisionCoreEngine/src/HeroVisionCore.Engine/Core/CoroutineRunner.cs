/*
 * MonoBehaviour that exposes Unity's coroutine start and stop through the internal
 * ICoroutineRunner interface by forwarding to its base methods.
 */
using System.Collections;
using UnityEngine;


namespace HeroVisionCore.Engine.Core
{
	class CoroutineRunner : MonoBehaviour, ICoroutineRunner
	{
		Coroutine ICoroutineRunner.StartCoroutine(IEnumerator routine) => base.StartCoroutine(routine);

		void ICoroutineRunner.StopCoroutine(IEnumerator routine) => base.StopCoroutine(routine);
	}
}
