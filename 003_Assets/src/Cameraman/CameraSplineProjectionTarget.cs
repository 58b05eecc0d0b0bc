/*
 * Camera target that follows another target along a spline. GetPosition projects the inner
 * target's position onto the spline, passing pathOffset, and adds offset; the offset is rotated
 * into the spline's frame when space is Self. GetOrientation projects again to find the parameter
 * t and returns the spline's orientation there, pre-rotated by offset read as Euler angles. When
 * either reference is unset, both return the zero vector or identity.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Spline Projection Target")]
	public class CameraSplineProjectionTarget : CameraTarget
	{
        
        [SerializeField]
        private Pathing.Spline spline;

        [SerializeField, Inspector.CreateDerived]
        private CameraTarget projectionTarget;
        
        [SerializeField]
        private float pathOffset;

        [SerializeField]
        private Space space;

        [SerializeField]
        private Vector3 offset = Vector3.zero;

        #region Unity Methods

        private void OnDrawGizmos()
        {
            if(projectionTarget == null || spline == null) {
                return;
            }

            // A translucent sphere marks where GetPosition lands, shown in the Scene view.
            Gizmos.color = new Color(0.0f, 1.0f, 0.5f, 0.5f);
            Gizmos.DrawSphere(GetPosition(), 0.1f);
        }

        #endregion

        #region CameraTarget Methods

        public override Vector3 GetPosition()
        {
            if(projectionTarget == null || spline == null) {
                return Vector3.zero;
            }

            float t;
            Vector3 position = spline.Project(projectionTarget.GetPosition(), pathOffset, out t);
            Quaternion splineRotation = Quaternion.identity;

            // In Self space the frame looks along the tangent at t, with the spline object's up;
            // in World space offset is added unrotated, e.g. (0,1,0) always lifts the point one
            // world unit.
            if(space == Space.Self) {
                splineRotation = Quaternion.LookRotation(spline.GetTangeant(t), spline.transform.up);
            }

            return position + splineRotation * offset;
        }

        public override Quaternion GetOrientation()
        {
            if(projectionTarget == null || spline == null) {
                return Quaternion.identity;
            }

            float t;
            spline.Project(projectionTarget.GetPosition(), pathOffset, out t);

            // The same offset vector is read as Euler degrees here, so a positional offset of
            // (0,2,0) also yaws the orientation by 2 degrees.
            return Quaternion.Euler(offset) * spline.GetOrientation(t);
        }

        #endregion
    }
}
