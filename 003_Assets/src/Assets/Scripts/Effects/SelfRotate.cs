/*
 * Spins the object about its local up axis at rotationsSpeed degrees per second.
 */
using UnityEngine;

public class SelfRotate : MonoBehaviour
{
    public float rotationsSpeed = 60.0f;

    private void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * rotationsSpeed);
    }
}
