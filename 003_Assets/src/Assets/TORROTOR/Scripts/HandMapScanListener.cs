/*
 * A map target listener that reports a seen hand to ScanGauntletManager once per scan. It waits
 * for the manager to exist and then subscribes, so the base Start runs only when scanning is
 * allowed. The found flag clears whenever the scan restarts. OnSeen does nothing before
 * initialization, while CanScan is false, or after the hand has been reported.
 */
using System.Collections;
using UnityEngine;
using UI;
using HeroVisionCore.Engine.Manager;

public class HandMapScanListener : MapTargetListener
{
    [SerializeField]
    private GameObject detectedGameObjectFx;

    private bool isInitialize;
    private bool isHandFound;

    public override void OnSeen()
    {
        if (!isInitialize)
            return;

        if (!ScanGauntletManager.Instance.CanScan || isHandFound)
            return;

        base.OnSeen();
        isHandFound = true;
        if (detectedGameObjectFx != null)
        {
            detectedGameObjectFx.SetActive(true);
        }

        ScanGauntletManager.Instance.HandFound();
    }

    /// <summary>
    /// The base Start is deferred until OnCanScan fires through StartScan.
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
        if (ScanGauntletManager.Instance == null)
            return;

        ScanGauntletManager.Instance.OnCanScan -= StartScan;
        ScanGauntletManager.Instance.OnRestartScan -= RestartScan;
    }

    IEnumerator WaitInit()
    {
        while (ScanGauntletManager.Instance == null)
        {
            yield return null;
        }
        isInitialize = true;
        ScanGauntletManager.Instance.OnCanScan += StartScan;
        ScanGauntletManager.Instance.OnRestartScan += RestartScan;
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
