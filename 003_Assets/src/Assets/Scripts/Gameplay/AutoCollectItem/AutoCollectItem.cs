/*
 * Base class for pickups. After Init the item jumps to a given position, waits timeBeforeMoving,
 * then tweens to a target given by the subclass. On arrival it applies the subclass effect, plays
 * the optional sound, raises OnItemDestroy and destroys itself. Every frame it turns to face the
 * subclass's camera transform.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public abstract class AutoCollectItem : MonoBehaviour
{
    #region Serialized attributes

    [SerializeField]
    float timeBeforeMoving = 0.1f;

    [SerializeField]
    float timeToTarget = 0.5f;

    [SerializeField]
    Ease easingType = Ease.InQuad;
	[SerializeField]
	Audio.AudioItem collectedSound;
    #endregion  //Serialized attributes

    Transform viewCamera;
    Vector3 targetPosition;

    public event SenderEventHandler OnItemDestroy;

    protected abstract Transform GetCameraView();

    protected abstract Vector3 GetTargetPosition();

    protected abstract void SetEffect();





    protected virtual void Start()
    {
        this.viewCamera = this.GetCameraView();
    }

    protected virtual void OnDestroy()
    {
        this.StopAllCoroutines();
    }

    protected virtual void Update()
    {
        this.LookAtCamera();
    }



    #region Public Methods

    /// <summary>
    /// Jumps with height 0.3, one jump, over 0.3 seconds; the move to the target starts only when
    /// the jump completes, so the item is never collected without Init.
    /// </summary>
    public void Init(Vector3 position)
    {
        this.transform.DOJump(position, 0.3f, 1, 0.3f).OnComplete(this.ToPosition);
    }

    #endregion  //Public Methods

    void ToPosition()
    {
        StartCoroutine(this.StartMoving());
    }

    void LookAtCamera()
    {
        if (this.viewCamera == null) {
			return;
        }

		this.transform.LookAt(this.viewCamera.position);
    }

    IEnumerator StartMoving()
    {
        yield return Yielders.WaitForSeconds(timeBeforeMoving);

        // The target is read after the delay rather than at Init, so it uses where the target is
        // at that moment.
        targetPosition = this.GetTargetPosition();

        this.transform.DOMove(targetPosition, timeToTarget).SetEase(easingType).OnComplete(this.Completed);
    }

    void Completed()
    {		
        this.SetEffect();

		if(collectedSound)
			Audio.AudioManager.Play(collectedSound);

        if (this.OnItemDestroy != null)
        {
            this.OnItemDestroy(this);
        }

        Destroy(this.gameObject);
    }
}
