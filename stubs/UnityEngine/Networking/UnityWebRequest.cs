// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: GET of file:// and of http:// on loopback only. The
// transfer runs on a background Task; the request completes in a later frame, when the frame loop sees the task done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		private sealed class Response
		{
			public Result Result;
			public long Code;
			public byte[] Body = new byte[0];
			public string Error;
		}

		private static readonly HttpClient client = new HttpClient();
		private static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();
		private static bool hooked;

		private Task<Response> task;
		private CancellationTokenSource cancel;
		private UnityWebRequestAsyncOperation operation;
		private long received, expected = -1;

		public UnityWebRequest(string url)
		{
			this.url = url;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

		public string url { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public Result result { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public ulong downloadedBytes => (ulong) Interlocked.Read(ref received);
		public float downloadProgress => isDone ? 1f : Interlocked.Read(ref expected) > 0 ? (float) Interlocked.Read(ref received) / Interlocked.Read(ref expected) : 0f;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			operation = new UnityWebRequestAsyncOperation(this);
			cancel = new CancellationTokenSource();
			var token = cancel.Token;
			task = Task.Run(() => Fetch(token));
			pending.Add(this);
			if (!hooked)
			{
				hooked = true;
				Host.Updated += Pump;
				Host.OnReset += () => { foreach (var r in pending.ToArray()) r.Dispose(); };
			}
			return operation;
		}

		[Obsolete("Use SendWebRequest")]
		public UnityWebRequestAsyncOperation Send() => SendWebRequest();

		public void Abort() => cancel?.Cancel();

		/// <summary>
		/// Leaves downloadHandler undisposed; Unity disposes the download handler on Dispose by
		/// default.
		/// </summary>
		public void Dispose()
		{
			cancel?.Cancel();
			pending.Remove(this);
		}

		// Each frame: finish the requests whose transfer ended. While one is in flight a frame waits up to 2 ms
		// for it, as a real frame lasts some milliseconds; a frame never waits for the end of a transfer.
		private static void Pump()
		{
			if (pending.Count == 0) return;
			var running = pending.ConvertAll(r => (Task) r.task).ToArray();
			if (Array.TrueForAll(running, t => !t.IsCompleted)) Task.WaitAny(running, 2);
			foreach (var request in pending.ToArray())
				if (request.task.IsCompleted) request.Finish(request.task.Result);
		}

		private void Finish(Response response)
		{
			pending.Remove(this);
			result = response.Result;
			responseCode = response.Code;
			error = response.Error;
			try
			{
				if (result != Result.ConnectionError && downloadHandler != null) downloadHandler.Receive(response.Body);
			}
			catch (IOException e)
			{
				result = Result.DataProcessingError;
				error = e.Message;
			}
			isDone = true;
			operation.Complete();
		}

		private async Task<Response> Fetch(CancellationToken token)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					var path = Uri.UnescapeDataString(url.Substring(7)).TrimStart('/');
					if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
					if (!File.Exists(path)) return new Response { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
					Interlocked.Exchange(ref expected, new FileInfo(path).Length);
					var bytes = await File.ReadAllBytesAsync(path, token);
					Interlocked.Exchange(ref received, bytes.Length);
					return new Response { Result = Result.Success, Code = 200, Body = bytes };
				}
				Uri uri;
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttp || !uri.IsLoopback)
					return new Response { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
				using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token))
				using (var stream = await response.Content.ReadAsStreamAsync(token))
				{
					Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
					var body = new MemoryStream();
					var buffer = new byte[65536];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
					{
						body.Write(buffer, 0, n);
						Interlocked.Add(ref received, n);
					}
					var code = (long) response.StatusCode;
					return code >= 400
						? new Response { Result = Result.ProtocolError, Code = code, Body = body.ToArray(), Error = $"HTTP/1.1 {code} {response.ReasonPhrase}" }
						: new Response { Result = Result.Success, Code = code, Body = body.ToArray() };
				}
			}
			catch (OperationCanceledException)
			{
				return new Response { Result = Result.ConnectionError, Error = "Request aborted" };
			}
			catch (Exception e) when (e is HttpRequestException || e is IOException)
			{
				return new Response { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
			}
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
		{
			this.webRequest = webRequest;
		}

		public UnityWebRequest webRequest { get; }
	}

	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle(uri, 0) };
	}
}
