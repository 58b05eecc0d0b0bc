/*
 * Casts a gaze ray each frame from a camera position fixed at initialization, along the camera's
 * current facing, and tracks the BaseTargetableObject it hits, notifying objects and listeners as
 * the target changes. OnBeam fires the same ray at an Enemy or an enemy Base. A Base hit starts a
 * coroutine chain that hits the Base again each second while the gaze stays on it and
 * BeamActivated holds.
 */
using System;
using System.Collections;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.Targetable;
using UnityEngine;
using UnityEngine.EventSystems;

//Simulate a gaze approach for UI
public class VRUIManager : AbstractScopedManager<VRUIManager>
{
	[SerializeField] private Camera eventCamera;

	private bool hasTarget;
	private BaseTargetableObject LastTarget { get; set; }
	private Vector3 CameraOrigin { get; set; }

	public Transform HeadTransform => eventCamera.transform;

	public event Action<BaseTargetableObject, RaycastHit> CursorIn;
	public event Action<BaseTargetableObject> CursorOut;
	public event Action<Vector3, Vector3> Refresh;

	/// <summary>
	/// Point at 95% of the far clip distance along the gaze; with a far plane of 1000 it lies 950
	/// units from the origin.
	/// </summary>
	private Vector3 GetFarPoint => 
		CameraOrigin + eventCamera.transform.rotation * Vector3.forward * eventCamera.farClipPlane * 0.95f ;

	private Base baseBeamed;
	private Coroutine beamActive;

	private void LateUpdate()
	{
		// A destroyed Unity object compares false, so a target destroyed while aimed at is dropped
		// here before the new raycast.
		if (hasTarget && !LastTarget)
			ReleaseTarget();

		var screenRay = new Ray(CameraOrigin, eventCamera.transform.rotation * Vector3.forward);

		if (Physics.Raycast(screenRay, out var hit))
		{
 			var currentTarget = hit.transform.GetComponentInParent<BaseTargetableObject>();
			if (currentTarget != LastTarget)
			{
				if (hasTarget)
					ReleaseTarget();
 				if (currentTarget != null)
					RegisterNewTarget(currentTarget, hit);
			}
		}
		else if (hasTarget)
		{
			ReleaseTarget();
		}

		if (Refresh != null)
			Refresh(CameraOrigin, GetFarPoint);
	}

	public void ReleaseTarget()
	{
		if (LastTarget)
		{
			LastTarget.OnCursorOut();

			// TargetableButton targets still get OnCursorOut but are kept out of the CursorOut
			// event, as RegisterNewTarget does for CursorIn.
			if (CursorOut != null &&
			    !(LastTarget is TargetableButton))
				CursorOut(LastTarget);
		}

		LastTarget = null;
		hasTarget = false;
	}

	private void RegisterNewTarget(BaseTargetableObject newTarget, RaycastHit raycastHit)
	{
		LastTarget = newTarget;
		LastTarget.OnCursorIn();
		hasTarget = true;
		if (
			CursorIn != null &&
			!(newTarget is TargetableButton))
			CursorIn(newTarget, raycastHit);
	}


	protected override void Initialize()
	{
		// Captured once, so later camera movement turns the ray but does not move its origin.
		CameraOrigin = eventCamera.transform.position;
	}
 
	public void OnBeam()
	{
		var screenRay = new Ray(CameraOrigin, eventCamera.transform.rotation * Vector3.forward);
		
		var hasHit = Physics.Raycast(screenRay, out var hitEnemy);
		

		if (hasHit)
		{
			var enemy = hitEnemy.collider.GetComponent<Enemy>();
			if (enemy)
			{
				// Passes the enemy's whole HealthPoints as the hit amount.
				enemy.Hit(enemy.HealthPoints, hitEnemy.point);
			}
			else
			{
				var baseEnemy = hitEnemy.collider.GetComponentInParent<Base>();
				if (baseEnemy && baseEnemy.IsEnemyBase)
				{
					baseEnemy.Hit(hitEnemy.point);
					StartBeamActive(baseEnemy);
				}
			}
		}
	}

	public void StartBeamActive(Base baseEnemy)
	{
		baseBeamed = baseEnemy;
		// Stopping the running chain keeps at most one BeamActive loop going.
		if (beamActive != null)
			StopCoroutine(beamActive);
		beamActive = StartCoroutine(BeamActive());
	}
 
	IEnumerator BeamActive()
	{
		var origin = CameraOrigin;
		yield return Yielders.WaitForSeconds(1f);
		var screenRay = new Ray(origin, eventCamera.transform.rotation * Vector3.forward);

		var hasHit = Physics.Raycast(screenRay, out var hitEnemy);
		

		if (hasHit)
		{
			var baseEnemy = hitEnemy.collider.GetComponentInParent<Base>();
			if (baseEnemy)
			{
 				// The chain ends when the ray hits another Base, hits no Base, or BeamActivated is
 				// false; otherwise it hits and restarts itself, giving one hit per second.
 				if (baseBeamed == baseEnemy && GameplayManager.Instance.BeamActivated)
				{
					baseEnemy.Hit(hitEnemy.point);
					StartBeamActive(baseEnemy);
				}
				
			}
		}
	}
}
