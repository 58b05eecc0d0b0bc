// Stand-in for Unity's RenderTexture: a size and format; Create/Release only flip a flag.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8,
		DefaultHDR = 9, ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16
	}

	public class RenderTexture : Texture
	{
		bool created;
		public int depth, antiAliasing = 1;
		public RenderTextureFormat format;
		/// <summary>
		/// Only stored; Unity also makes it the render target.
		/// </summary>
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public bool Create() => created = true;
		public void Release() => created = false;
		public bool IsCreated() => created;
	}
}
