/*
 * Tracks the palm target and turns seeing it into a timed shield. When canUseShield is set, OnSeen
 * moves the hand and gun under this transform, disables shooting and activates the shield. Update
 * counts the shield time down and switches the shield off at zero. Start sets the static instance,
 * which the player reads to check IsShieldActive.
 */
using DG.Tweening;
using ZapparNative;
using HeroVisionCore.Engine.Manager;
using UnityEngine;
using Audio;
using Managers;

public class PalmMapTargetListener : MapTargetListener
{
	[HideInInspector]
	public static PalmMapTargetListener instance;
	[System.NonSerialized]
	public bool canUseShield;
	[SerializeField]
	private AudioItem shieldActivated;
    public HandMapTargetListener handMap;
    [SerializeField]
    private Transform shieldTargetTransformRight;
    [SerializeField]
    private Transform shieldTargetTransformLeft;

    public bool IsShieldActive => isShieldActive;

	private bool isShieldActive;
	private float timeShield;
	private bool showShield;

	protected override void Start()
	{
		base.Start();
		instance = this;
	}

    private void Update()
    {
		if (timeShield > 0.0f)
		{
			timeShield -= Time.deltaTime;
		}
		else if (isShieldActive)
		{
			ActivateShield(false);
		}
		Cheats();
    }

	public void ActivateShield(bool enabled)
	{
		// A call that repeats the current state does nothing. So the timer resets only on an
		// off-to-on change, and seeing the palm again does not extend an active shield.
		if (enabled == isShieldActive)
		{
			return;
		}
		if (enabled)
		{
			timeShield = Manager<PlayerManager>.Instance.PlayerInformation.ShieldTime;
			if (shieldActivated != null)
			{
				AudioManager.Play(shieldActivated);
			}
		}
		isShieldActive = enabled;
		HudScreen.instance.ShowShield(enabled);
	}

	public override void OnNotSeen()
	{
		handMap.GetComponent<HandMapTargetListener>().OnNotSeen();
	}

	public override void OnSeen()
	{
        if (!canUseShield)
		{
			return;
		}
		if (handMap != null)
		{
			if (handMap.trackingLostTimer > 0)
            {
                handMap.trackingLostTimer = 0;
            }
			GameObject hand = handMap.hand;
			BumblebeeGun gun = hand.GetComponent<BumblebeeGun>();
			hand.transform.parent = transform;
			gun.DontShoot = true;
			handMap.handControl.currentlySeen = true;
			handMap.ShowHand(true);
            hand.transform.localPosition = Vector3.zero;
            Transform target = Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.RIGHT ? shieldTargetTransformRight : shieldTargetTransformLeft;
			gun.transform.localPosition = Vector3.zero;
			gun.transform.localRotation = Quaternion.identity;
			transform.localRotation = target.localRotation;
		}
		if (!IsShieldActive)
		{
			ActivateShield (true);
		}
		// base.OnSeen runs only during tutorial step 7, right after that step is completed.
		if (GameplayManager.Instance == null || GameplayManager.Instance.CurrentTutorialStep != 7)
		{
			return;
		}
		GameplayManager.Instance.CompleteTutorialLevel1Step7();
		base.OnSeen();
	}

    public override void OnTransformUpdate(int mapIndex, bool isWorldMap)
    {
		ZS.zs_getFrameMapTransformation(mapIndex, zsTransformPosition, zsTransformRotation);
		ZS.zs_getFrameTransformation(zsFrameTransformation);
		// The map position's x and y are multiplied by the 2x2 frame matrix, and y is negated.
		// Example: position (1, 0) with matrix (0, -1, 1, 0) gives x 0 and y 1, so the target is
		// placed at (0, -1, z).
		float x = ((zsTransformPosition[0] * zsFrameTransformation[0]) + (zsTransformPosition[1] * zsFrameTransformation[1]));
		float y = ((zsTransformPosition[0] * zsFrameTransformation[2]) + (zsTransformPosition[1] * zsFrameTransformation[3]));
		transform.localPosition = new Vector3(x, -y, zsTransformPosition[2]);
    }

	private void Cheats()
	{
	}
}
