using UnityEngine;

namespace UI
{
    // A view prefab preloaded into its pool, with the alpha its CanvasGroup is shown with.
    public class PreloadedViewInfo
    {
        public GameObject viewPrefab;
        public float initialAlpha;

        public PreloadedViewInfo(GameObject viewPrefab, float initialAlpha)
        {
            this.viewPrefab = viewPrefab;
            this.initialAlpha = initialAlpha;
        }
    }
}
