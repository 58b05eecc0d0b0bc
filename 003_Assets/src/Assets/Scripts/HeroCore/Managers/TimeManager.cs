/*
 * Keeps a game-wide time scale separate from Unity's Time.timeScale and offers a delta time scaled
 * by it. The scale can be set at once or eased toward a target along an AnimationCurve. An eased
 * change is stored and advanced one step in each Update until it reports completion. Setting a
 * value at once cancels any easing in progress.
 */
using System;
using UnityEngine;

namespace Managers
{
    public class TimeManager : Manager<TimeManager>
    {
        public float TimeScale { get; private set; }

        public float DeltaTime { get { return Time.deltaTime * TimeScale; } }

        public const float DefaultTimeScale = 1f;

        private SetTimeScaleOverTime overtimeScaling = null;

        public void SetTimeScale(float newTimeScale, float time, AnimationCurve curve)
        {
            // Easing starts from the current scale, so a new call made mid-transition continues
            // from wherever the previous one had reached.
            overtimeScaling = new SetTimeScaleOverTime(newTimeScale, time, curve, this.TimeScale);
        }

        public void SetTimeScale(float newTimeScale)
        {
            overtimeScaling = null;
            this.TimeScale = newTimeScale;
        }

        private void Awake()
        {
            this.TimeScale = DefaultTimeScale;
        }

        private void Update()
        {
            if(overtimeScaling == null)
            {
                return;
            }
            var newTimeScale = this.TimeScale;
            if (overtimeScaling.Evaluate(ref newTimeScale))
            {
                overtimeScaling = null;
            }
            this.TimeScale = newTimeScale;
        }

        private class SetTimeScaleOverTime
        {
            private readonly float scaleTarget;
            private AnimationCurve curve;
            private float remainingTime;
            private readonly float startingScale;
            private readonly float time;
            private readonly float totalScalingDelta;

            public SetTimeScaleOverTime(float scaleTarget, float time, AnimationCurve curve, float startingScale)
            {
                this.scaleTarget = scaleTarget;
                this.time = time;
                this.curve = curve;
                this.startingScale = startingScale;
                this.remainingTime = this.time;
                this.totalScalingDelta = scaleTarget - startingScale;
            }

            /// <summary>
            /// Progress runs from 0 to 1 over the duration and the curve maps it to a fraction of
            /// the total change: easing from 1 to 0.2 over 0.5 s with a linear curve, at 0.25 s the
            /// scale is 1 - 0.8 × 0.5 = 0.6.
            /// </summary>
            public bool Evaluate(ref float current)
            {
                // Unity's Time.deltaTime is used rather than the manager's DeltaTime, so the
                // transition length does not stretch as the scale drops.
                remainingTime -= Time.deltaTime;
                var progress = 1 - (remainingTime / time);
                var relativeDelta = curve.Evaluate(progress);
                current = startingScale + totalScalingDelta * relativeDelta;
                // Ends on timeout or when within 0.0001 of the target; the final value is whatever
                // the curve gives, which equals the target only if the curve reaches 1.
                return remainingTime <= 0f || Math.Abs(current - scaleTarget) < 0.0001f;
            }
        }
    }
}
