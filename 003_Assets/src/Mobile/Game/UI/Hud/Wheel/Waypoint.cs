/*
 * Marks a point in space and can return a random point inside an axis-aligned cube around it that
 * extends radius in each direction. The editor gizmo draws that same cube, whose edge is 2 ×
 * radius.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    [SerializeField]
    private float radius;

    public Vector3 AbsolutePosition
    {
        get { return transform.position; }
    }

    public Vector3 RandomizedPosition
    {
        get
        {
            Vector3 randomized = new Vector3(Random.Range(-radius, radius), Random.Range(-radius, radius), Random.Range(-radius, radius));
            return this.transform.position + randomized;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(this.transform.position, new Vector3(radius, radius, radius) * 2);
    }
}
