/*
 * Describes one camera change, chosen by type, and applies it to a camera behaviour. The types
 * move to the default, previous or stored context, apply or remove an additive context, or reset.
 * Time is the duration passed to the camera and is clamped to zero or more when set through the
 * inspector. None does nothing.
 */
using System;
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[Serializable]
	[AdvancedInspector]
	public class CameraTransitionContext
	{
		public enum CameraTransitionType
		{
			None,
			TransitionToDefault,
			TransitionToPrevious,
			TransitionToContext,
			ApplyAdditive,
			RemoveAdditive,
			Reset
		}

		[Inspect(Priority = -1), SerializeField]
		private CameraTransitionType type;
		[SerializeField]
		private float time;
		[Inspect("ShowContext"), SerializeField]
		private CameraContext context = new CameraContext();

		[Inspect("ShowTime")]
		private float Time
		{
			get
			{
				return time;
			}
			set
			{
				time = Mathf.Clamp(value, 0.0F, float.MaxValue);
			}
		}
			
		/// <summary>
		/// Time is hidden for None and Reset, the two types that do not pass it on.
		/// </summary>
		private bool ShowTime()
		{
			return type != CameraTransitionType.None && type != CameraTransitionType.Reset;
		}

		/// <summary>
		/// Only TransitionToContext and ApplyAdditive use the stored context, so only they show it.
		/// </summary>
		private bool ShowContext()
		{
			return type == CameraTransitionType.ApplyAdditive || type == CameraTransitionType.TransitionToContext;
		}

		public void Transition(CameraBehaviour camera)
		{
			if(camera == null || type == CameraTransitionType.None) return;

			if(type == CameraTransitionType.TransitionToDefault)
			{
				camera.Transition(camera.defaultContext, time);
			}
			else if(type == CameraTransitionType.TransitionToPrevious)
			{
				camera.Transition(camera.PreviousContext, time);
			}
			else if(type == CameraTransitionType.TransitionToContext)
			{
				camera.Transition(context, time);
			}
			else if(type == CameraTransitionType.ApplyAdditive)
			{
				camera.AdditiveTransition(context, time);
			}
			else if(type == CameraTransitionType.RemoveAdditive)
			{
				camera.RemoveAdditive(time);
			}
			else if(type == CameraTransitionType.Reset)
			{
				camera.ContextReset();
			}
		}

		public void Copy()
		{
			// Replaces the stored context with the result of its Copy, which builds new components
			// through Instantiate.
			context = context.Copy();
		}
	}
}
