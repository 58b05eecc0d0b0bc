/*
 * Hands out one shared WaitForEndOfFrame and one WaitForSeconds per distinct duration, each
 * created on first request and kept for the life of the process.
 */
using System.Collections.Generic;
using UnityEngine;

// Cached yield instructions, so coroutines do not allocate a new one each wait.
public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();
    private static readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

    public static WaitForEndOfFrame WaitForEndOfFrame
    {
        get { return endOfFrame; }
    }

    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        // Keys match exactly, so 0.5f and 0.5001f get separate cached waits.
        if (!waits.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waits.Add(seconds, wait);
        }
        return wait;
    }
}
