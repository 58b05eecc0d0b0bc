/*
 * Dwell timer for objects aimed at with a cursor. While the cursor is in, Update adds frame time;
 * while it is out, Update removes twice that, floored at zero. When the timer reaches
 * timeToAction, Done fires once and the object stays finished until Reset. A timeToAction of zero
 * or less fires Done on the first frame after a hit.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Targetable
{
	public abstract class BaseTargetableObject : MonoBehaviour
	{
		#region private

        [SerializeField]
	    private float timeToAction;
        private float timer;
		private float loadingAmount = 0f;

		private bool isHit = false;
		private bool isDone = false;

		#endregion

		#region public

		public float LoadingAmount
		{
			get { return loadingAmount; }
		}

		#endregion

        #region protected

        protected abstract void Done();

		protected virtual void UpdateLoading()
		{
		    if (isDone) return;
            if (timeToAction > 0)
                loadingAmount = timer / timeToAction;
		}

        #endregion

		public virtual void OnCursorIn()
		{
			if (isDone) return;
			isHit = true;
        }

		public virtual void OnCursorOut()
		{
			isHit = false;
		}

		public void Reset()
		{
			isDone = false;
			timer = 0f;
			loadingAmount = 0f;
		}

		protected virtual void Update()
		{
			if (isDone)
				return;

			if (timeToAction > 0f)
			{
				if (isHit)
					timer += Time.deltaTime;
			    else
			    {
			        timer -= Time.deltaTime * 2f;
			    }

			    if (timer < 0) timer = 0;

                if (timer >= timeToAction)
				{
					timer = 0f;
					isDone = true;
					isHit = false;
					Done();
				}
			}
			else if (isHit)
			{
			    isHit = false;
				isDone = true;
				Done();
			}

			UpdateLoading();
		}
	}
}
