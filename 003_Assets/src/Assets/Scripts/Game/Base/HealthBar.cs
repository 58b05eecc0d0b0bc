/*
 * Drives a health bar: Refresh maps a health fraction to a fill amount, a dead-to-healthy colour
 * blend and a whole-percent label, while the two Play methods pick Animator states on this object
 * or a parent by the threshold a change crosses. With keepAtPosition set, Awake detaches the bar
 * from its parent but remembers its world offset, and LateUpdate re-applies that offset each
 * frame, so the bar follows the parent's position without taking on its rotation or scale.
 * LateUpdate also turns the bar to face lookAtTarget; with no target and showWithNoLookAt off, the
 * component disables itself until SetLookAtTarget supplies one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private Transform lookAtTarget;

    [SerializeField]
    private Image healthBar;

    [SerializeField]
    private Image healthContour;

    [SerializeField]
    private TextMeshProUGUI healthtext;

    [SerializeField]
    private Color healthyColor;

    [SerializeField]
    private Color deadColor;

    [SerializeField]
    private bool showWithNoLookAt;

    [SerializeField]
    private bool keepAtPosition;

    private Transform healthTransform;
    private Transform parentTransform;

    private Vector3 distanceToParent;
    private Vector3 position;

    private static readonly int idle100pct = Animator.StringToHash("ANIM_HealtBar_Idle100pct");
    private static readonly int idle50pct = Animator.StringToHash("ANIM_HealtBar_Idle50pct");
    private static readonly int idle25pct = Animator.StringToHash("ANIM_HealtBar_Idle25pct");
    private static readonly int idleUnder25pct = Animator.StringToHash("ANIM_HealtBar_IdleUnder25pct");
    private static readonly int idle0pct = Animator.StringToHash("ANIM_HealtBar_Idle00pct");

    private static readonly int fillOver25pct = Animator.StringToHash("ANIM_HealtBar_FillingOver25pct");
    private static readonly int fillUnder25pct = Animator.StringToHash("ANIM_HealtBar_FillingUnder25pct");

    public void Refresh(float healthPercent)
    {
        // Clamping keeps fill, colour and label in range; for example 1.3 gives a full bar and
        // "100%", and -0.2 gives an empty bar and "0%".
        float clampedHealthPercent = Mathf.Clamp(healthPercent, 0, 1);

        healthBar.fillAmount = clampedHealthPercent;

        healthBar.color = Color.Lerp(deadColor, healthyColor, clampedHealthPercent);

        if (healthContour != null)
            healthContour.color = Color.Lerp(deadColor, healthyColor, clampedHealthPercent);

        if (healthtext != null)
            healthtext.text = Mathf.FloorToInt(clampedHealthPercent * 100) + "%";
    }

    public void SetLookAtTarget(Transform lookAtTarget)
    {
        this.lookAtTarget = lookAtTarget;

        if (lookAtTarget != null)
            enabled = true;
    }

    public void PlayHealthBarAnimAfterHit(float beforeHit, float afterHit)
    {
        // The Animator is looked up on every call; without one no animation plays.
        Animator animator = gameObject.GetComponentInParent<Animator>();

        if (animator == null)
            return;

        // A state plays only when afterHit lands in a band that beforeHit was above: 1→0.3 plays
        // idle25pct, 0.6→0.1 plays idleUnder25pct, and 0.8→0.6 stays in one band and plays
        // nothing. The top band needs beforeHit of at least 1, so 0.9→0.7 plays nothing either.
        if (beforeHit >= 1 && afterHit <= 1 && afterHit > 0.5f)
        {
            if (afterHit >= 1)
            {
                animator.Play(idle100pct);
            }
            else
            {
                animator.Play(idle50pct);
            }
        }
        else if (beforeHit > 0.5f && afterHit <= 0.5f && afterHit > 0.25f)
        {
            animator.Play(idle25pct);
        }
        else if (beforeHit > 0.25f && afterHit <= 0.25f && afterHit > 0)
        {
            animator.Play(idleUnder25pct);
        }
        else if (beforeHit > 0 && afterHit <= 0)
        {
            animator.Play(idle0pct);
        }
    }

    public void PlayHealthBarHealing(float healthPercent)
    {
        Animator animator = gameObject.GetComponentInParent<Animator>();

        if (animator != null)
        {
            // Healing below 0.25 uses the under-25 fill animation; 0.25 and up uses the other one.
            if (healthPercent < 0.25)
            {
                animator.Play(fillUnder25pct);
            }
            else
            {
                animator.Play(fillOver25pct);
            }
        }
    }

    private void Awake()
    {
        healthTransform = transform;

        if (keepAtPosition)
        {
            parentTransform = healthTransform.parent;

            // The offset is measured in world space before unparenting, so UpdatePosition can
            // rebuild the same spot from the parent's later position.
            distanceToParent.x = healthTransform.position.x - parentTransform.position.x;
            distanceToParent.y = healthTransform.position.y - parentTransform.position.y;
            distanceToParent.z = healthTransform.position.z - parentTransform.position.z;

            healthTransform.SetParent(null, true);
            UpdatePosition();
        }

        if (lookAtTarget == null && !showWithNoLookAt)
            enabled = false;
    }

    private void LateUpdate()
    {
        // Position is updated before the target check, so a kept-at-position bar still follows its
        // parent on the frame it disables itself.
        UpdatePosition();

        if (lookAtTarget == null)
        {
            if (!showWithNoLookAt)
                enabled = false;

            return;
        }

        healthTransform.LookAt(lookAtTarget);
    }

    private void UpdatePosition()
    {
        // Without keepAtPosition parentTransform is never assigned, so this early return keeps the
        // method from reading it.
        if (!keepAtPosition)
            return;

        position.x = parentTransform.position.x + distanceToParent.x;
        position.y = parentTransform.position.y + distanceToParent.y;
        position.z = parentTransform.position.z + distanceToParent.z;

        healthTransform.position = position;
    }
}
