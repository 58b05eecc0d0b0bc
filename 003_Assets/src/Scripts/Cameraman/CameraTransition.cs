/*
 * Switches the camera's context as a logic condition starts and stops holding, playing the
 * condition every frame. The first true result runs inContext's transition, and the first false
 * result after that runs outContext's. The inside flag makes each edge fire once; since inside
 * starts false, a condition that begins false fires nothing. Nothing runs unless both a condition
 * and a camera behaviour are set.
 */
using Inspector;
using Logic;
using UnityEngine;

namespace Cameraman
{
	[AdvancedInspector]
	public class CameraTransition : MonoBehaviour
	{
		[Inspect, CreateDerived]
		public LogicCondition condition;
		[Inspect]
		public CameraBehaviour cameraBehaviour;
		[Inspect]
		public CameraTransitionContext inContext;
		[Inspect]
		public CameraTransitionContext outContext;

		private bool inside;

		public CameraTransition()
		{
			inside = false;
		}

		private void OnEnable()
		{
			if(Valid())
			{
				condition.Enable();
			}
		}

		private void Start()
		{
			if(Valid())
			{
				condition.Init();
			}
		}

		private void Update()
		{
			if(!Valid()) return;

			if(condition.Play())
			{
				OnEntered();
			}
			else
			{
				OnExit();
			}
		}

		private void OnGUI()
		{
			if(!Valid()) return;
			condition.Draw();
		}

		private bool Valid()
		{
			return cameraBehaviour != null && condition != null;
		}

		private void OnEntered()
		{
			if(inside) return;
			inContext.Transition(cameraBehaviour);
			inside = true;
		}

		private void OnExit()
		{
			if(!inside) return;
			outContext.Transition(cameraBehaviour);
			inside = false;
		}
			
		private void OnDrawGizmos()
		{
			// Marks the object's position in the scene view with a translucent green unit cube.
			Gizmos.color = new Color(0F, 1F, 0F, 0.5F);
			Gizmos.DrawCube(transform.position, new Vector3(1.0F, 1.0F, 1.0F));
		}
	}
}
