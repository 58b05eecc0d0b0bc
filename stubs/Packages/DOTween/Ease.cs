// Stand-in for DOTween's DG.Tweening.Ease: the easing curves.
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Lacks DOTween's Flash, InFlash, OutFlash and InOutFlash. EaseCurve also maps Unset to
	/// OutQuad, where DOTween uses its configurable default ease.
	/// </summary>
	public enum Ease
	{
		Unset, Linear,
		InSine, OutSine, InOutSine,
		InQuad, OutQuad, InOutQuad,
		InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint,
		InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic,
		InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	static class EaseCurve
	{
		internal static float Evaluate(Ease ease, float t)
		{
			if (ease == Ease.Unset) ease = Ease.OutQuad;
			if (ease == Ease.Linear) return t;
			int family = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1 - In(family, 1 - t);
			return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case 5: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
				case 6: return 1 - Mathf.Sqrt(Mathf.Max(0, 1 - t * t));
				case 7: return t <= 0 || t >= 1 ? t : -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1.075f) * 2 * Mathf.PI / 0.3f);
				case 8: return t * t * (2.70158f * t - 1.70158f);
				case 9: return 1 - Bounce(1 - t);
				default: return Mathf.Pow(t, family + 1);
			}
		}

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
	}
}
