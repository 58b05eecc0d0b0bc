/*
 * Subclasses override Init to read their view info. Intro first raises the static OnShowView with
 * the concrete type name, even when no fade follows. It then fades a CanvasGroup from zero up to
 * the alpha it had when Intro began. Outro fades from the current alpha down to zero and leaves it
 * there. Example: with alpha 1 and an intro of 0.5 seconds, alpha is 0.5 at t = 0.25.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    // Base of the screens and popups UIManager shows; Intro and Outro fade its CanvasGroup when durations are set.
    public abstract class View : MonoBehaviour, IView
    {
        public delegate void ViewEventHandler(string tag);

        public static event ViewEventHandler OnShowView;

        [SerializeField]
        private bool permanent;
        [SerializeField]
        private float introDuration;
        [SerializeField]
        private float outroDuration;

        public object Visual { get; set; }

        public bool Permanent
        {
            get { return permanent; }
        }

        public virtual void Init(IViewInfo viewInfo)
        {
        }

        public virtual IEnumerator Intro()
        {
            if (OnShowView != null)
            {
                OnShowView(GetType().Name);
            }
            var group = GetComponent<CanvasGroup>();
            if (group == null || introDuration <= 0f)
            {
                yield break;
            }
            float target = group.alpha;
            for (float t = 0f; t < introDuration; t += Time.deltaTime)
            {
                group.alpha = target * t / introDuration;
                yield return null;
            }
            // The loop ends before t reaches the duration, so this sets the exact target.
            group.alpha = target;
        }

        public virtual IEnumerator Outro()
        {
            var group = GetComponent<CanvasGroup>();
            if (group == null || outroDuration <= 0f)
            {
                yield break;
            }
            float start = group.alpha;
            for (float t = 0f; t < outroDuration; t += Time.deltaTime)
            {
                group.alpha = start * (1f - t / outroDuration);
                yield return null;
            }
            group.alpha = 0f;
        }

        public virtual void OnDestroy()
        {
        }
    }
}
