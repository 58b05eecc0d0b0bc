/*
 * Points an on-screen arrow toward the nearest enemy that lies outside a cone in front of the
 * player. Each frame, every enemy is projected onto a plane through the player that is spanned by
 * the player's local right and up axes. The projected point gives an angle around the player.
 * Enemies within the cone are ignored, and the arrow is turned to the angle of the closest
 * remaining enemy or hidden when there is none. The player is only fetched once GameplayManager
 * exists; until then the arrow stays hidden.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class EnemyIndicator : MonoBehaviour
{
    [SerializeField]
    private RectTransform arrowTransform;

    [SerializeField]
    private float outValue = 0.9f;

    private bool isEnemyOnScreen;

    private Enemy nearestEnemy;

    private Player player;

    /// <summary>
    /// Scratch values recomputed on every FollowEnemy call; they are kept as fields only to avoid
    /// locals, and hold no state between frames.
    /// </summary>
    Vector3 point0;
    Vector3 point1;
    Vector3 point2;
    Plane plane;
    Ray ray;
    float enter;
    float angle;
    float closestAngle;
    float closestDist;
    float dist;
    int indexClosest;

    public bool IsReverse
    {
        get;
        set;
    }

    void Awake()
    {
        arrowTransform.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(WaitInit());
    }

    /// <summary>
    /// Polls once per frame until the GameplayManager singleton exists. Before that, player stays
    /// null, so FollowEnemy hides the arrow and returns.
    /// </summary>
    IEnumerator WaitInit()
    {
        while (GameplayManager.Instance == null)
        {
            yield return null;
        }
        player = GameplayManager.Instance.Player;
    }

    // Update is called once per frame
    void Update()
    {
        FollowEnemy();
    }

    void FollowEnemy()
    {
        if (player == null || EnemyManager.Instance.Enemies == null || EnemyManager.Instance.Enemies.Count == 0)
        {
            if (arrowTransform.gameObject.activeSelf)
            {
                arrowTransform.gameObject.SetActive(false);
            }
            return;
        }

        nearestEnemy = null;
        // Cleared first so that, when no enemy is picked, the holder is left unrotated rather than
        // at the previous frame's angle.
        transform.localRotation = Quaternion.identity;
        point0 = player.transform.position;
        point1 = player.transform.position + player.transform.rotation * new Vector3(1, 0, 0);
        point2 = player.transform.position + player.transform.rotation * new Vector3(0, 1, 0);
        // Unity builds the normal as Cross(point1 - point0, point2 - point0), the cross of local
        // right and up, so the normal points along the player's forward axis.
        plane = new Plane(point0, point1, point2);

        closestDist = float.MaxValue;
        dist = 0;
        indexClosest = -1;

        for (int i = 0; i < EnemyManager.Instance.Enemies.Count; i++)
        {
            ray = new Ray(EnemyManager.Instance.Enemies[i].transform.position, plane.normal);

            // The return value is ignored on purpose. For an enemy in front, the ray points away
            // from the plane, Raycast returns false and sets enter negative, and GetPoint still
            // yields the projection onto the plane.
            plane.Raycast(ray, out enter);
            Vector3 intersection = ray.GetPoint(enter);
            Vector3 localIntersection = player.transform.InverseTransformPoint(intersection);
            // This is the angle in the player's local XY plane, in radians; 0 means straight to
            // the player's right.
            angle = Mathf.Atan2(localIntersection.y, localIntersection.x);

            Vector3 dir = (EnemyManager.Instance.Enemies[i].transform.position - player.transform.position).normalized;
            float forwardness = Vector3.Dot(dir, plane.normal);

            // With outValue 0.9, an enemy counts as on screen only within about 25.8° of forward
            // (acos 0.9). An enemy directly to the side has forwardness 0, so it is a candidate
            // for the arrow.
            isEnemyOnScreen = forwardness > outValue;

            if (!isEnemyOnScreen)
            {
                dist = Vector3.Distance(EnemyManager.Instance.Enemies[i].transform.position, player.transform.position);
                if (dist < closestDist)
                {
                    closestDist = dist;
                    indexClosest = i;
                    closestAngle = angle;
                }
            }
        }
        if (indexClosest >= 0)
        {
            if (!arrowTransform.gameObject.activeSelf)
            {
                arrowTransform.gameObject.SetActive(true);
            }

            // The ±90° offset turns the arrow toward the angle. For an enemy to the right (angle
            // 0), the arrow gets -90° normally or +90° when IsReverse.
            if (IsReverse) transform.localRotation = Quaternion.Euler(0, 0, (closestAngle + Mathf.PI / 2) * Mathf.Rad2Deg);
            else transform.localRotation = Quaternion.Euler(0, 0, (closestAngle - Mathf.PI / 2) * Mathf.Rad2Deg);
        }
        else
        {
            if (arrowTransform.gameObject.activeSelf)
            {
                arrowTransform.gameObject.SetActive(false);
            }
        }
    }
}
