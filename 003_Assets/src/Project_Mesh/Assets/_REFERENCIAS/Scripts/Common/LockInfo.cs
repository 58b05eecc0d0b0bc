/*
 * Marks an object as locked by targeting and shows a lock marker. The marker is either
 * instantiated once from a reference, parented here and reused, or a preplaced object; both are
 * initialized with the mono camera. SetLocked raises onLocked, sets IsLocked and shows the marker,
 * and HideTargetLocked hides it and clears the flag.
 */
using UnityEngine;
using HeroVisionCore.Engine.Manager;
using System;

public class LockInfo : MonoBehaviour 
{
	public event Action onLocked;

	public bool IsLocked
	{
        get
        {
			return isLocked;
		}
	}

	[SerializeField]
	private bool useGameRefTargetObject = true;

	[SerializeField][Inspector.Inspect("UseGameRefTargetObject")]
	private GameObjectRef targetLocked;

	[SerializeField][Inspector.Inspect("UseTargetObject")]
	private GameObject targetLock;

	[SerializeField] private Collider collider;

	private GameObject lockTargetQuad;

	private bool isLocked;

	[HideInInspector]
	public bool isTagged;

	/// <summary>
	/// The strings in the Inspect attributes name this method and UseTargetObject, so only the
	/// matching marker field is shown.
	/// </summary>
	public bool UseGameRefTargetObject()
	{
		return useGameRefTargetObject;
	}

	public bool UseTargetObject()
	{
		return !useGameRefTargetObject;
	}

	public void ShowTargetLocked()
	{
		if(useGameRefTargetObject)
		{
			if(lockTargetQuad == null)
			{
				// Created only on the first lock and reactivated afterwards.
				lockTargetQuad = Instantiate((GameObject)targetLocked);
				lockTargetQuad.transform.SetParent(gameObject.transform);
				lockTargetQuad.transform.localPosition = Vector3.zero;

				GameObject cameraGame = ZapparManager.Instance.GetMonoCamera;
				lockTargetQuad.GetComponent<TargetLock>().Init(cameraGame);
			}
			else
			{
				lockTargetQuad.SetActive(true);
			}
		}
		else
		{
			targetLock.SetActive(true);
		}

		
	}

	public void HideTargetLocked()
	{
		if(useGameRefTargetObject)
		{
			if(lockTargetQuad)
			{
                lockTargetQuad.SetActive(false);
			}
		}
		else
		{
			if(targetLock)
			{
				targetLock.SetActive(false);
			}
		}

		isLocked = false;
	}

	public void SetLocked()
	{
		if(!GameplayManager.Instance.BeamActivated &&
			!GameplayManager.Instance.AutoActivated)
		{
			// The collider stays enabled only while beam or auto mode is active.
			collider.enabled = false;
		}

        if (onLocked != null)
		    onLocked();
        isLocked = true;

        ShowTargetLocked();
	}

	void Start()
	{
		if (!useGameRefTargetObject)
		{
			GameObject cameraGame = ZapparManager.Instance.GetMonoCamera;
			targetLock.GetComponent<TargetLock>().Init(cameraGame);
		}
	}

	void OnDestroy()
	{
		if(lockTargetQuad != null)
		{
			Destroy(lockTargetQuad);
		}
	}
}
