/*
 * On Awake, requests targetFrameRate, 60 by default, as the application-wide frame rate.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour
{
    public int targetFrameRate = 60;

    private void Awake()
    {
        Application.targetFrameRate = targetFrameRate;
    }
}
