// Stand-in for Unity's UnityEngine.Networking download handlers: a buffer, a file on disk, an asset bundle.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : System.IDisposable
	{
		protected byte[] bytes;

		public byte[] data => bytes;
		public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

		// The whole body, once the response has arrived.
		internal virtual void Receive(byte[] body) => bytes = body;

		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerFile : DownloadHandler
	{
		private readonly string path;

		public DownloadHandlerFile(string path)
		{
			this.path = path;
		}

		internal override void Receive(byte[] body)
		{
			File.WriteAllBytes(path, body);
			base.Receive(null);
		}
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		private AssetBundle bundle;

		public DownloadHandlerAssetBundle(string url, uint crc) { }

		// Null when the body is not a bundle.
		public AssetBundle assetBundle => bundle ??= bytes == null ? null : AssetBundle.LoadFromMemory(bytes);

		public static AssetBundle GetContent(UnityWebRequest www)
		{
			var handler = (DownloadHandlerAssetBundle) www.downloadHandler;
			return www.result == UnityWebRequest.Result.Success ? handler.assetBundle : null;
		}
	}
}
