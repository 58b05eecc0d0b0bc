/*
 * Internal abstraction over starting and stopping Unity coroutines, letting code run them through
 * any implementer.
 */
using System.Collections;
using UnityEngine;


namespace HeroVisionCore.Engine.Core
{
	interface ICoroutineRunner
	{
		
		Coroutine StartCoroutine(IEnumerator routine);

		
		void StopCoroutine(IEnumerator routine);
	}
}
