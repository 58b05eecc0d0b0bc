/*
 * Drives the VR aiming reticle. At Start it subscribes to VRUIManager's cursor and refresh events.
 * It follows each raycast hit point and scales with distance, and fills three loader images from
 * the hovered target's LoadingAmount. AddTarget lights one missile indicator per locked target, up
 * to the player's MaxMissiles. Reaching that maximum sets fullCharge; if it stays set for five
 * seconds, an optional voice line plays. ResetTarget hides the indicators and releases the target
 * in VRUIManager.
 */
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.Targetable;
using UnityEngine;
using UnityEngine.UI;

public class Reticle : MonoBehaviour
{
	[SerializeField] private RectTransform reticleRectTransform;

	/// <summary>
	/// One indicator per missile slot, indexed by the current lock count, so it needs at least
	/// MaxMissiles entries.
	/// </summary>
	[SerializeField] private GameObject[] missileActive;

	/// <summary>
	/// Indexed 0 to 2 throughout, so three images are expected whenever this array is assigned.
	/// </summary>
	[SerializeField] private Image[] reticleLoader;

	[SerializeField] private AssetPath opMaxTargetPath;

	private VRUIManager vrManager;
	private Vector3 originalLocalScale;
	private int nbTargetLock = 0;
	private bool fullCharge = false;
	/// <summary>
	/// Seconds left before the full-charge voice. It is reset to 5 each time the maximum is
	/// reached.
	/// </summary>
	private float fullChargeTimer = 5;
	private bool isReverse = false;
	private BaseTargetableObject targetObject;
	private int nbMaxMissiles;

	#region Public Methods
	public bool FullCharge
	{
		get { return fullCharge; }
		set { fullCharge = value; }
	}

	public void AddTarget()
	{
		// Further locks beyond the missile maximum are ignored and no indicator changes.
		if (nbTargetLock >= nbMaxMissiles)
			return;
		missileActive[nbTargetLock].SetActive(true);
		nbTargetLock++;
		// Only the lock that reaches the maximum exactly starts the full-charge countdown.
		if (nbTargetLock == nbMaxMissiles)
		{
			fullCharge = true;
			fullChargeTimer = 5;
		}
	}

	public void ResetTarget()
	{
		nbTargetLock = 0;
		// Iterates up to nbMaxMissiles, not the array length, so indicators beyond the maximum are
		// left untouched.
		for (int i = 0; i < nbMaxMissiles; i++)
		{
			if (missileActive[i] != null)
			{
				missileActive[i].SetActive(false);
			}
		}

		if (AbstractScopedManager<VRUIManager>.Instance != null)
		{
			AbstractScopedManager<VRUIManager>.Instance.ReleaseTarget();
		}
	}
	#endregion

	#region UnityMethods
	private void Start()
	{
		originalLocalScale = transform.localScale;
		vrManager = AbstractScopedManager<VRUIManager>.Instance;
		vrManager.CursorIn += CursorIn;
		vrManager.CursorOut += CursorOut;
		vrManager.Refresh += VrManagerOnRefresh;

		if (reticleLoader != null)
		{
			reticleLoader[0].fillAmount = 0;
			reticleLoader[1].fillAmount = 0;
			reticleLoader[2].fillAmount = 0;
		}

		// Indicators for slots 4 and up are enabled through their parent objects. With MaxMissiles
		// 6, the parents of missileActive[3], [4] and [5] are switched on; the first three keep
		// their scene state.
		nbMaxMissiles = Manager<PlayerManager>.Instance.PlayerInformation.MaxMissiles;
		for (int i = 4; i <= nbMaxMissiles; ++i)
		{
			missileActive[i - 1].transform.parent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Called on each refresh with the ray origin and hit point.
	/// </summary>
	private void VrManagerOnRefresh(Vector3 origin, Vector3 hit)
	{
		MoveTo(origin, hit);
	}

	private void CursorIn(BaseTargetableObject target, RaycastHit raycastHit)
	{
		targetObject = target;
		if (reticleLoader != null)
		{
			// Shows the current progress immediately on entry; Update keeps it current while the
			// target stays hovered.
			UpdateReticle(targetObject.LoadingAmount);
		}

		return;
	}

	private void CursorOut(BaseTargetableObject baseTargetableObject)
	{
		// Clearing the target stops the per-frame loader updates in Update.
		targetObject = null;
		if (reticleLoader != null)
		{
			reticleLoader[0].fillAmount = 0;
			reticleLoader[1].fillAmount = 0;
			reticleLoader[2].fillAmount = 0;
		}

		return;
	}

	private void Update()
	{
		if (targetObject != null && reticleLoader != null)
		{
			UpdateReticle(targetObject.LoadingAmount);
		}

		if (fullCharge)
		{
			fullChargeTimer -= Time.deltaTime;
			if (fullChargeTimer <= 0)
			{
				fullCharge = false;
				// The voice is skipped when no asset path is configured, but fullCharge is still
				// cleared.
				if (opMaxTargetPath.IsNullOrEmpty() == false)
					StartCoroutine(AbstractScopedManager<GameplayManager>.Instance.PlayVoice(opMaxTargetPath, 9));
			}
		}
	}
	#endregion

	#region Inner Methods

	private void MoveTo(Vector3 origin, Vector3 targetPosition)
	{
		// The scale grows with the distance from origin to hit, so the reticle keeps a steady
		// apparent size. At distance 2 it is twice its original scale.
		float distance = (targetPosition - origin).magnitude;
		transform.position = targetPosition;
		transform.LookAt(origin);
		// LookAt points the forward axis at the origin; the 180-degree turn leaves it pointing
		// away instead.
		transform.Rotate(0, 180, 0);
		transform.localScale = originalLocalScale * distance;
	}

	/// <summary>
	/// Splits 0–1 progress across three loaders in steps of 0.33, each stage filling from 0.35. At
	/// 0.2, loader 0 is 0.726. At 0.5, loader 0 is full and loader 1 is 0.17*1.88+0.35 ≈ 0.67. At
	/// 0.8, loaders 0 and 1 are full and loader 2 is about 0.61.
	/// </summary>
	private void UpdateReticle(float amount)
	{
		if (amount < 0.33f)
		{
			reticleLoader[0].fillAmount = amount * 1.88f + 0.35f;
		}
		else
		{
			reticleLoader[0].fillAmount = 1;
			amount -= 0.33f;
			if (amount < 0.33f)
			{
				reticleLoader[1].fillAmount = amount * 1.88f + 0.35f;
			}
			else
			{
				amount -= 0.33f;
				reticleLoader[1].fillAmount = 1;
				reticleLoader[2].fillAmount = amount * 1.88f + 0.35f;
			}
		}
	}

	#endregion
}
