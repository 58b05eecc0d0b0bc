// Stand-in for Unity's Camera: Unity's projection conventions (OpenGL-style projection, view space looking down -Z) over
// Screen.width/height or the target texture; Render does nothing.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0);
		/// <summary>
		/// cullingMask, clearFlags and backgroundColor are only stored; nothing here reads them.
		/// </summary>
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		[SerializeField] float m_Aspect;
		[SerializeField] bool m_CustomProjection;
		[SerializeField] Matrix4x4 m_Projection;

		public static Camera main => Live().FirstOrDefault(c => c.CompareTag("MainCamera"));
		/// <summary>
		/// Always null here; Unity returns the camera being rendered during render callbacks.
		/// </summary>
		public static Camera current => null;
		public static Camera[] allCameras => Live().OrderBy(c => c.depth).ToArray();
		public static int allCamerasCount => Live().Count();
		static System.Collections.Generic.IEnumerable<Camera> Live() => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled);

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float aspect { get => m_Aspect > 0 ? m_Aspect : pixelRect.width / pixelRect.height; set => m_Aspect = value; }
		public void ResetAspect() => m_Aspect = 0;

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float a = aspect * orthographicSize;
				return Matrix4x4.Ortho(-a, a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; m_CustomProjection = true; }
		}
		public void ResetProjectionMatrix() => m_CustomProjection = false;
		public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1));
		public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var v = worldToCameraMatrix.MultiplyPoint(position);
			var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
			return new Vector3((c.x / c.w + 1) * 0.5f, (c.y / c.w + 1) * 0.5f, -v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var inv = projectionMatrix.inverse; float x = position.x * 2 - 1, y = position.y * 2 - 1;
			Vector3 a = inv.MultiplyPoint(new Vector3(x, y, -1)), b = inv.MultiplyPoint(new Vector3(x, y, 1));
			return cameraToWorldMatrix.MultiplyPoint(a + (b - a) * ((-position.z - a.z) / (b.z - a.z)));
		}
		public Vector3 ViewportToScreenPoint(Vector3 position) { var r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { var r = pixelRect; return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Ray ViewportPointToRay(Vector3 position)
		{
			var o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane)) - o);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
		/// <summary>
		/// Empty here; no image is drawn into targetTexture or the screen.
		/// </summary>
		public void Render() { }
	}
}
