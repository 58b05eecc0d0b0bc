/*
 * A map target listener that reports a seen item to ScanRolePlay once per scan. It waits for the
 * manager, then runs the base Start only when OnCanScan fires. It resets its found flag on
 * OnRestartScan. OnSeen does nothing before initialization, while CanScan is false, or after a
 * report.
 */
using System.Collections;
using UnityEngine;
using UI;
using HeroVisionCore.Engine.Manager;

public class RolePlayScanListener : MapTargetListener
{
    [SerializeField]
    private GameObject detectedGameObjectFx;

    private bool isInitialize;
    private bool isHandFound;

    public override void OnSeen()
    {
        if (!isInitialize)
            return;

        if (!ScanRolePlay.Instance.CanScan || isHandFound)
            return;

        base.OnSeen();
        isHandFound = true;
        if (detectedGameObjectFx != null)
        {
            detectedGameObjectFx.SetActive(true);
        }

        ScanRolePlay.Instance.HandFound();
    }

    /// <summary>
    /// The base Start is deferred until ScanRolePlay raises OnCanScan.
    /// </summary>
    protected override void Start()
    {
        StartCoroutine(WaitInit());
    }

    /// <summary>
    /// Removes the handlers added in WaitInit, but only if the manager still exists.
    /// </summary>
    private void OnDestroy()
    {
        if (ScanRolePlay.Instance == null)
            return;

        ScanRolePlay.Instance.OnCanScan -= StartScan;
        ScanRolePlay.Instance.OnRestartScan -= RestartScan;
    }

    IEnumerator WaitInit()
    {
        while (ScanRolePlay.Instance == null)
        {
            yield return null;
        }
        isInitialize = true;
        ScanRolePlay.Instance.OnCanScan += StartScan;
        ScanRolePlay.Instance.OnRestartScan += RestartScan;
    }

    private void StartScan()
    {
        base.Start();
    }

    private void RestartScan()
    {
        isHandFound = false;
    }
}
