/*
 * While mouse button 0 is held, each frame's pointer movement turns this transform. Horizontal
 * pixels add to yaw and vertical pixels subtract from pitch, both at degreesPerPixel, with pitch
 * held between -80 and 80 degrees and no roll. The sign of the horizontal movement sets the side,
 * and SetSide raises the static OnCameraRotation only when the side changes, so a still pointer or
 * a release sends one ROTATION_NONE.
 */
using UnityEngine;

namespace Utils.Control
{
    public enum RotationSide
    {
        ROTATION_NONE,
        ROTATION_LEFT,
        ROTATION_RIGHT
    }

    // Turns the AR camera root by dragging (mouse or touch) when no marker places the world, and tells which way it turns.
    public class CameraControl : MonoBehaviour
    {
        public delegate void RotationEventHandler(RotationSide side);

        public static event RotationEventHandler OnCameraRotation;

        /// <summary>
        /// Example: a 50-pixel drag to the right at 0.2 adds 10 degrees of yaw.
        /// </summary>
        [SerializeField]
        private float degreesPerPixel = 0.2f;

        private float yaw;
        private float pitch;
        private Vector3 lastPosition;
        private RotationSide side = RotationSide.ROTATION_NONE;

        public void ResetValue()
        {
            yaw = 0f;
            pitch = 0f;
            SetSide(RotationSide.ROTATION_NONE);
        }

        private void Update()
        {
            // Taking the position on press makes the first held frame's delta zero instead of the
            // jump from the last release.
            if (Input.GetMouseButtonDown(0))
                lastPosition = Input.mousePosition;

            RotationSide newSide = RotationSide.ROTATION_NONE;
            if (Input.GetMouseButton(0))
            {
                Vector3 delta = Input.mousePosition - lastPosition;
                lastPosition = Input.mousePosition;
                if (delta.x != 0f || delta.y != 0f)
                {
                    yaw += delta.x * degreesPerPixel;
                    pitch = Mathf.Clamp(pitch - delta.y * degreesPerPixel, -80f, 80f);
                    transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
                }
                if (delta.x < 0f)
                    newSide = RotationSide.ROTATION_LEFT;
                else if (delta.x > 0f)
                    newSide = RotationSide.ROTATION_RIGHT;
            }
            SetSide(newSide);
        }

        private void SetSide(RotationSide newSide)
        {
            if (newSide == side)
                return;

            side = newSide;
            if (OnCameraRotation != null)
                OnCameraRotation(side);
        }
    }
}
