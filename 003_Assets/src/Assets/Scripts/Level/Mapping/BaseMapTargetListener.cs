/*
 * Connects a tracked marker to its Base. When the marker is seen, the base is activated and
 * attached to this transform; when the marker is lost, the base is detached. OnTransformUpdate
 * turns the native tracker's map pose into this transform's local position and yaw, filtering
 * small position jitter and smoothing rotation. The first detection sends analytics, tells
 * GameplayManager a marker was found and subscribes to the scan reset, which ResetScan undoes.
 * InvisibleBase places the base in front of the camera rig without a marker.
 */
using UnityEngine;
using HeroVisionCore.Engine.Manager;
using Achievement;
using System.Collections.Generic;

public class BaseMapTargetListener : MapTargetListener {
    [SerializeField]
    private Base gameBase;

    [SerializeField]
    private bool showBase;

    private static Canvas canvas;

    private bool isRotationSet = false;
    private bool markerFound;

    private Vector3 currentPosition;
    private Vector3 newPos;
    private bool updatePosition;
    private float distancePosition;
    [SerializeField]
    private float positionThreshold = 0.0015f;

    private Vector3 rotZ;
    private Vector3 rotY;
    private Quaternion newRot;

    #region Mapping

    private void BasePositionSimulation()
    {
        gameBase.transform.SetParent(null);

        // Places the base 3.5 units ahead of the ZapparManager transform: 1.5 units right for map
        // 0, centered for map 1, and 1.5 units left for map 2. Other identifiers keep the current
        // position after detaching.
        switch (mapIdentifier)
        {        
            case 0:
                gameBase.transform.position = ZapparManager.Instance.transform.position + ZapparManager.Instance.transform.rotation * (Vector3.forward * 3.5f + Vector3.right * 1.5f);
                break;
            case 1:
                gameBase.transform.position = ZapparManager.Instance.transform.position + ZapparManager.Instance.transform.rotation * (Vector3.forward * 3.5f);
                break;
            case 2:
                gameBase.transform.position = ZapparManager.Instance.transform.position + ZapparManager.Instance.transform.rotation * (Vector3.forward * 3.5f + Vector3.right * -1.5f);
                break;
        }
    }
    public void InvisibleBase()
    {
        // Counts a detection toward the MarkerDetected achievement, and flags it as new when
        // AddProgression returns true.
        if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[(int)AchivementsType.MarkerDetected].AddProgression(1))
        {
            Manager<AchievementManager>.Instance.NewAchievement = (int)AchivementsType.MarkerDetected;
        }
        if (!gameBase.gameObject.activeSelf)
        {
            gameBase.gameObject.SetActive(true);
        }
        gameBase.ActivateBase();
        // The health bar is hidden right after activation for this marker-less placement.
        gameBase.ShowHealhBarOnBase(false);
        BasePositionSimulation();
    }
    public override void OnSeen()
	{
        // Ignores sightings while scanning or base detection is off, or in simulation mode. A null
        // GameplayManager is checked first.
        if (GameplayManager.Instance == null || !GameplayManager.Instance.CanScanMarkers || !GameplayManager.Instance.canDetectBase || Manager<GameManager>.Instance.IsSimulationMode)
        {
            return;
        }

        base.OnSeen();

        if (!showBase)
        {
            return;
        }
        if (!gameBase.gameObject.activeSelf)
        {
            gameBase.gameObject.SetActive(true);
        }
        gameBase.ActivateBase();
        // Reattaches on every sighting, because OnNotSeen detaches the base.
        gameBase.MarkerFound(transform);

        // Runs once until ResetScan clears markerFound, so analytics and the OnResetScan
        // subscription are not repeated.
        if (!markerFound)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("marker-by-code", mapIdentifier.ToString());
            attributes.Add("status", "detected");
            Manager<AnalyticManager>.Instance.tagEventWithAttributes("marker-detected", attributes);
            GameplayManager.Instance.OnResetScan += ResetScan;
            GameplayManager.Instance.FoundMarker();
            markerFound = true;
        }
    }

    public override void OnNotSeen()
    {
        base.OnNotSeen();

        // Cleared so the next sighting snaps the rotation instead of slerping from a stale one.
        isRotationSet = false;

        if (showBase)
        {
            gameBase.MarkerLost();
        }
    }

    public override void OnTransformUpdate(int mapIndex, bool isWorldMap)
    {
        updatePosition = false;

        ZapparNative.ZS.zs_getFrameMapTransformation(mapIndex, zsTransformPosition, zsTransformRotation);
        ZapparNative.ZS.zs_getFrameTransformation(zsFrameTransformation);

        // Applies the frame's 2x2 transform to the x and y of the map position, then negates y; z
        // passes through unchanged.
        float x = zsTransformPosition[0] * zsFrameTransformation[0] + zsTransformPosition[1] * zsFrameTransformation[1];
        float y = zsTransformPosition[0] * zsFrameTransformation[2] + zsTransformPosition[1] * zsFrameTransformation[3];

        newPos = new Vector3(x, -y, zsTransformPosition[2]);

        // The first update always moves the transform; after that, only moves larger than
        // positionThreshold apply. Example: going from (0,0,1) to (0.001,0,1) is a distance of
        // 0.001, below the 0.0015 default, so the position stays.
        if(firstTime)
        {
            firstTime = false;
            updatePosition = true;
        }
        else
        {
            distancePosition = Vector3.Distance(currentPosition, newPos);
            updatePosition = distancePosition > positionThreshold;
        }

        if (updatePosition)
        {
            currentPosition = newPos;
            transform.localPosition = newPos;
        }

        // Forward and up vectors come from rotation elements 1,4,7 and 2,5,8. Their x and y parts
        // pass through the same frame transform, with y negated.
        float rx = zsTransformRotation[1] * zsFrameTransformation[0] + zsTransformRotation[4] * zsFrameTransformation[1];
        float ry = -(zsTransformRotation[1] * zsFrameTransformation[2] + zsTransformRotation[4] * zsFrameTransformation[3]);

        float rx2 = zsTransformRotation[2] * zsFrameTransformation[0] + zsTransformRotation[5] * zsFrameTransformation[1];
        float ry2 = -(zsTransformRotation[2] * zsFrameTransformation[2] + zsTransformRotation[5] * zsFrameTransformation[3]);

        rotZ = new Vector3(rx, ry, zsTransformRotation[7]);
        rotY = new Vector3(rx2, ry2, zsTransformRotation[8]);
        newRot = Quaternion.LookRotation(rotZ, rotY);
        // Only the yaw is kept, so the base stays level whatever the marker's tilt.
        newRot = Quaternion.Euler(0.0f, newRot.eulerAngles.y, 0.0f);

        // The first update after each loss snaps the rotation; later ones ease toward the target
        // by 5 times deltaTime per frame.
        if (isRotationSet)
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, newRot, 5.0f * Time.deltaTime);
        }
        else
        {
            isRotationSet = true;
            transform.localRotation = newRot;
        }
    }

    private bool firstTime = true;

    private void ResetScan()
    {
        // Unsubscribes first so a later detection can subscribe again without stacking handlers.
        // The base then stays hidden until a new sighting.
        GameplayManager.Instance.OnResetScan -= ResetScan;
        OnNotSeen();
        markerFound = false;
        gameBase.gameObject.SetActive(false);
    }
    #endregion Mapping Logic
}
