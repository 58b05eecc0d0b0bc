/*
 * Moves the object around the position captured by ResetValue along a horizontal circle. The
 * circle's radius swings between -radiusCoeff and radiusCoeff, and a vertical bob of height yCoeff
 * is added on top.
 */
using UnityEngine;

public class HoveringBehavior : MonoBehaviour
{
    private float xzIncrement;
    private float ySin;

    private float radius;

    private Vector3 startPos;
    private Vector3 offset;

    public readonly float zxSpeed = 0.5f;

    public float radiusSpeed = 2.5f;
    public float radiusCoeff = 2f;

    public readonly float ySpeed = 3f;
    public readonly float yCoeff = 0.5f;

    void Start ()
    {
        ResetValue();
    }

    /// <summary>
    /// Call this after moving the object, so it hovers around its new position.
    /// </summary>
    public void ResetValue()
    {
        startPos = transform.position;
        offset = Vector3.zero;
        xzIncrement = 0f;
        ySin = 0f;
        radius = 0f;
    }

    void FixedUpdate ()
    {
        offset.y = 0f;
        offset.x = Mathf.Sin(xzIncrement);
        offset.z = Mathf.Cos(xzIncrement);
        // Sin(radius) goes negative half the time, which puts the object on the opposite side of
        // the circle.
        offset *= Mathf.Sin(radius) * radiusCoeff;

        offset.y = Mathf.Sin(ySin) * yCoeff;

        xzIncrement += zxSpeed * Time.deltaTime;
        radius += radiusSpeed * Time.deltaTime;
        ySin += ySpeed * Time.deltaTime;

        transform.position = startPos + offset;
    }
}
