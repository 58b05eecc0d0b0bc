/*
 * Lets the user spin the object around one chosen axis by dragging horizontally, then keeps it
 * turning on its own. A press or a new single touch clears the tracked drag state. A held mouse
 * button rotates by the change in Mouse X, in a direction set by that change's sign. After
 * release, each frame's rotation step drifts toward about 0.5 degrees in the last drag direction.
 */
using UnityEngine;

public class SpinFigure : MonoBehaviour
{

    [SerializeField] private Axis axis;
    float f_lastX;
    /// <summary>
    /// Degrees rotated per frame. The starting value 0.5 gives a slow idle spin before any input.
    /// </summary>
    float f_difX = 0.5f;
    /// <summary>
    /// Sign of the idle spin after release, remembered from the last drag direction.
    /// </summary>
    float f_direction = 1;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || ((Input.touchCount == 1) && (Input.touches[0].phase == TouchPhase.Began)))
        {
            // Zeroing both makes a new drag start from rest, and stops the spin until the button
            // is held.
            f_lastX = f_difX = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            // The step size is the absolute difference between the stored value and this frame's
            // Mouse X.
            f_difX = Mathf.Abs(f_lastX - Input.GetAxis("Mouse X"));

            if (f_lastX < Input.GetAxis("Mouse X"))
            {
                f_direction = -1;
                if (axis == Axis.Z)
                    transform.Rotate(Vector3.forward, -f_difX);
                else if (axis == Axis.X)
                    transform.Rotate(Vector3.right, -f_difX);
                else if (axis == Axis.Y)
                    transform.Rotate(Vector3.up, -f_difX);
            }
            else if (f_lastX > Input.GetAxis("Mouse X"))
            {
                f_direction = 1;
                if (axis == Axis.Z)
                    transform.Rotate(Vector3.forward, f_difX);
                else if (axis == Axis.X)
                    transform.Rotate(Vector3.right, f_difX);
                else if (axis == Axis.Y)
                    transform.Rotate(Vector3.up, f_difX);
            }

            // Stored negated, so next frame's comparison is against minus this frame's Mouse X.
            f_lastX = -Input.GetAxis("Mouse X");
        }
        else
        {
            // Steps 0.05 toward 0.5 each frame. If a step crosses 0.5, the second check steps it
            // back, so the spin settles near 0.5 degrees per frame rather than exactly on it.
            if (f_difX > 0.5f)
                f_difX -= 0.05f;

            if (f_difX < 0.5f)
                f_difX += 0.05f;

            if (axis == Axis.Z)
                transform.Rotate(Vector3.forward, f_difX * f_direction);
            else if (axis == Axis.X)
                transform.Rotate(Vector3.right, f_difX * f_direction);
            else if (axis == Axis.Y)
                transform.Rotate(Vector3.up, f_difX * f_direction);
        }
    }

}
