/*
 * Starts a coroutine; any method shaped like MonoBehaviour.StartCoroutine fits.
 */
using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;

    public delegate Coroutine CoroutineRunner(IEnumerator routine);
}
