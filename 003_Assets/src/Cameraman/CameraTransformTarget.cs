/*
 * Camera target at a transform. The position is the transform's position plus offset, taken in
 * world axes, or rotated by the transform when space is Self. The orientation is the transform's
 * rotation combined with offset read as Euler angles. With no target, both return neutral values.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Transform Target")]
	public class CameraTransformTarget : CameraTarget
	{
		[Inspector.Inspect, SerializeField]
		public Transform	target;

		[Inspector.Inspect]
		public Space		space;

		[Inspector.Inspect]
		public Vector3		offset = Vector3.zero;

        #region Unity Methods

        private void OnDrawGizmos()
        {
            if(target == null) {
                return;
            }

            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            Gizmos.DrawSphere(GetPosition(), 0.1f);
        }

        #endregion

		#region CameraTarget Methods
		
		public override Vector3 GetPosition()
		{
			Transform local = target;
			
			if(local == null)
				return Vector3.zero;
			
			if(space == Space.World)
				return local.position + offset;
			
			// Self-space example: a target yawed 90 degrees, with offset (0,0,1), yields a point
			// one unit along world +x from it.
			return (local.rotation * offset) + local.position;
		}
		
		public override Quaternion GetOrientation()
		{
			Transform local = target;
			
			if(local == null)
				return Quaternion.identity;
			
			// Euler(offset) is multiplied on the left, so it applies about world axes after the
			// target's rotation.
			return Quaternion.Euler(offset) * local.rotation;
		}

        #endregion
	}
}
