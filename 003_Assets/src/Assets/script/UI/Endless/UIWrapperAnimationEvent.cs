/*
 * Relays the parameterless calls HideHelmet and AnimationDone to matching events; nothing happens
 * when no handler is attached.
 */
using UnityEngine;

public class UIWrapperAnimationEvent : MonoBehaviour {

	public event GenericEventHandler OnHideHelmetEvent;

	public void HideHelmet()
	{
		if (OnHideHelmetEvent != null)
		{
			OnHideHelmetEvent();
		}
	}

	public event GenericEventHandler OnAnimationDone;

	public void AnimationDone()
	{
		if (OnAnimationDone != null)
		{
			OnAnimationDone();
		}
	}
}
