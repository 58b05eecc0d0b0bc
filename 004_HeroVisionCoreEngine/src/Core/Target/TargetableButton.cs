/*
 * Targetable that shows dwell progress in an optional UI Image fill and raises OnDone when the
 * dwell completes; both are driven by the base class's Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HeroVisionCore.Engine.Targetable
{
	public abstract class TargetableButton : BaseTargetableObject
	{
		public delegate void GenericEventHandler();

		public event GenericEventHandler OnDone;

		[SerializeField]
		private Image fillImage;

		protected override void UpdateLoading()
		{
			base.UpdateLoading();
			if (fillImage != null)
				fillImage.fillAmount = LoadingAmount;
		}

		protected override void Done()
		{
			if (OnDone != null)
				OnDone();
		}
	}
}
