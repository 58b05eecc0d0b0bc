/*
 * Holds one camera setup as a chain of optional modifier components and runs a CameraTransform
 * through that chain. Update runs these stages in order: positioning, collision, position damping,
 * orientation, banking, rotation damping, shake and field of view. Each stage takes the output of
 * the one before it, and a stage with no component is skipped. AdditiveUpdate and JumpCut run the
 * same chain without damping; AdditiveUpdate starts from a zero pose, and JumpCut also leaves out
 * shake. Init lets modifiers set their starting state before the first update.
 */
using System;
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[Serializable]
	[AdvancedInspector]
	public sealed class CameraContext
	{
		[Inspect, CreateDerived]
		public CameraFieldOfView fieldOfView;
		[Inspect, CreateDerived]
		public CameraPositioner positionerA;
		[Inspect, CreateDerived]
		public CameraPositioner positionerB;
		[Inspect, CreateDerived]
		public CameraDamper positionDamper;

		[Inspect, CreateDerived]
		public CameraOrienter orienterA;
		[Inspect, CreateDerived]
		public CameraOrienter orienterB;
		[Inspect, CreateDerived]
		public CameraDamper orientationDamper;

		[Inspect, CreateDerived]
		public CameraCollider collider;
		[Inspect, CreateDerived]
		public CameraBanker banker;
		[Inspect, CreateDerived]
		public CameraShaker shaker;

		/// <summary>
		/// Blend between positionerA and positionerB when both are set: 0 keeps A's result, 1 keeps
		/// B's, and 0.5 averages them.
		/// </summary>
		[Inspect, RangeValue(0.0f, 1.0f)]
		public float positionnersWeight = 0.5f;
		/// <summary>
		/// The same blend, applied to the two orienters.
		/// </summary>
		[Inspect, RangeValue(0.0f, 1.0f)]
		public float orientersWeight = 0.5f;

		public CameraContext()
		{
		}

		/// <summary>
		/// Builds a new context from the results of calling Instantiate on each set component.
		/// Components that are unset, or fail Unity's object test, stay null in the copy, and the
		/// two weights are copied as they are.
		/// </summary>
		public CameraContext Copy()
		{
			CameraContext context = new CameraContext();
			if(banker) context.banker = (CameraBanker)banker.Instantiate();
			if(shaker) context.shaker = (CameraShaker)shaker.Instantiate();
			if(collider) context.collider = (CameraCollider)collider.Instantiate();
			if(positionerA) context.positionerA = (CameraPositioner)positionerA.Instantiate();
			if(positionerB) context.positionerB = (CameraPositioner)positionerB.Instantiate();
			if(positionDamper) context.positionDamper = (CameraDamper)positionDamper.Instantiate();
			if(orienterA) context.orienterA = (CameraOrienter)orienterA.Instantiate();
			if(orienterB) context.orienterB = (CameraOrienter)orienterB.Instantiate();
			if(orientationDamper) context.orientationDamper = (CameraDamper)orientationDamper.Instantiate();
			if(fieldOfView) context.fieldOfView = (CameraFieldOfView)fieldOfView.Instantiate();
			context.positionnersWeight = positionnersWeight;
			context.orientersWeight = orientersWeight;
			return context;
		}

		/// <summary>
		/// Only the modifiers get Init here; the two dampers are not initialised.
		/// </summary>
		public void Init()
		{
			if(positionerA != null) positionerA.Init();
			if(positionerB != null) positionerB.Init();
			if(orienterA != null) orienterA.Init();
			if(orienterB != null) orienterB.Init();
			if(collider != null) collider.Init();
			if(banker != null) banker.Init();
			if(shaker != null) shaker.Init();
			if(fieldOfView != null) fieldOfView.Init();
		}

		/// <summary>
		/// Takes the camera's current transform and returns its pose for this frame. The input
		/// transform stays the 'from' value for both dampers, so damping eases from the current
		/// pose toward each stage's output rather than jumping to it.
		/// </summary>
		public CameraTransform Update(CameraTransform transform, float deltaTime)
		{
			CameraTransform output = new CameraTransform(transform.fieldOfView, transform.position, transform.rotation);

			// Positioning.
			if(positionerA != null && positionerB == null)
			{
				output = positionerA.Process(output);
			}
			else if(positionerA == null && positionerB != null)
			{
				output = positionerB.Process(output);
			}
			else if(positionerA != null && positionerB != null)
			{
				// Both positioners get the same input. With A at (0,0,0), B at (10,0,0) and weight
				// 0.5, the merged position is (5,0,0); field of view and rotation are blended the
				// same way.
				output = CameraTransform.Merge(positionerA.Process(output), positionerB.Process(output), positionnersWeight);
			}

			// Collision.
			if(collider != null)
			{
				output = collider.Process(output);
			}

			// Position damping.
			if(positionDamper != null && Application.isPlaying)
			{
				output.position = positionDamper.Process(transform.position, output.position, deltaTime);
			}

			// Orientation.
			if(orienterA != null && orienterB == null)
			{
				output = orienterA.Process(output);
			}
			else if(orienterA == null && orienterB != null)
			{
				output = orienterB.Process(output);
			}
			else if(orienterA != null && orienterB != null)
			{
				output = CameraTransform.Merge(orienterA.Process(output), orienterB.Process(output), orientersWeight);
			}

			// Banking.
			if(banker != null)
			{
				output = banker.Process(output);
			}
			// Rotation damping.
			if(orientationDamper != null && Application.isPlaying)
			{
				output.rotation = orientationDamper.Process(transform.rotation, output.rotation, deltaTime);
			}

			// Shake.
			if(shaker != null)
			{
				output = shaker.Process(output);
			}

			// Field of view.
			if(fieldOfView != null)
			{
				output = fieldOfView.Process(output);
			}

			return output;
		}

		/// <summary>
		/// Runs the chain from a zero field of view, the origin and the identity rotation, with no
		/// damping. The result therefore holds only what the modifiers set, and no input transform
		/// is read.
		/// </summary>
		public CameraTransform AdditiveUpdate()
		{
			CameraTransform output = new CameraTransform(0.0f, Vector3.zero, Quaternion.identity);

			// Positioning.
			if(positionerA != null && positionerB == null)
			{
				output = positionerA.Process(output);
			}
			else if(positionerA == null && positionerB != null)
			{
				output = positionerB.Process(output);
			}
			else if(positionerA != null && positionerB != null)
			{
				output = CameraTransform.Merge(positionerA.Process(output), positionerB.Process(output), positionnersWeight);
			}

			// Collision.
			if(collider != null)
			{
				output = collider.Process(output);
			}

			// Orientation.
			if(orienterA != null && orienterB == null)
			{
				output = orienterA.Process(output);
			}
			else if(orienterA == null && orienterB != null)
			{
				output = orienterB.Process(output);
			}
			else if(orienterA != null && orienterB != null)
			{
				output = CameraTransform.Merge(orienterA.Process(output), orienterB.Process(output), orientersWeight);
			}

			// Banking.
			if(banker != null)
			{
				output = banker.Process(output);
			}

			// Shake.
			if(shaker != null)
			{
				output = shaker.Process(output);
			}

			// Field of view.
			if(fieldOfView != null)
			{
				output = fieldOfView.Process(output);
			}

			return output;
		}

		/// <summary>
		/// Works like Update but skips both damping and shake, giving the pose the chain settles on
		/// so a cut can put the camera there at once.
		/// </summary>
		public CameraTransform JumpCut(CameraTransform transform)
		{
			CameraTransform output = new CameraTransform(transform.fieldOfView, transform.position, transform.rotation);

			// Positioning.
			if(positionerA != null && positionerB == null)
			{
				output = positionerA.Process(output);
			}
			else if(positionerA == null && positionerB != null)
			{
				output = positionerB.Process(output);
			}
			else if(positionerA != null && positionerB != null)
			{
				output = CameraTransform.Merge(positionerA.Process(output), positionerB.Process(output), positionnersWeight);
			}

			// Collision.
			if(collider != null)
			{
				output = collider.Process(output);
			}

			// Orientation.
			if(orienterA != null && orienterB == null)
			{
				output = orienterA.Process(output);
			}
			else if(orienterA == null && orienterB != null)
			{
				output = orienterB.Process(output);
			}
			else if(orienterA != null && orienterB != null)
			{
				output = CameraTransform.Merge(orienterA.Process(output), orienterB.Process(output), orientersWeight);
			}

			// Banking.
			if(banker != null)
			{
				output = banker.Process(output);
			}

			// Field of view.
			if(fieldOfView != null)
			{
				output = fieldOfView.Process(output);
			}

			return output;
		}
	}
}
