// Stand-in for Unity's Canvas, CanvasGroup, RenderMode and RectTransform: settings kept as state; anchoredPosition is localPosition's x, y.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public float planeDistance = 100f;
		public Camera worldCamera;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f), sizeDelta = new Vector2(100f, 100f);

		/// <summary>
		/// Anchors and the parent are ignored here; in Unity, anchoredPosition is measured from the
		/// anchors' reference point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { var p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
