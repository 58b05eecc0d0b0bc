// Test helper: a temp folder served on http://127.0.0.1:<free port> (404 for a missing file), and Publish, which writes
// a version there as a server holds it (bundles built with the stand-in's writer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Torrotor.Framework.AssetBundle;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class BundleServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	/// <summary>
	/// Unique per instance and created at construction; Dispose deletes it with everything in it.
	/// </summary>
	public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HeroVisionTests", "served-" + Guid.NewGuid().ToString("N"))).FullName;
	public readonly string Url = "http://127.0.0.1:" + FreePort();

	public BundleServer()
	{
		// HttpListener needs a prefix ending in "/", which Url lacks; Start must come before
		// Serve, whose loop stops once IsListening is false.
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			// Dispose closes the listener, so the pending GetContextAsync throws and this return
			// ends the loop.
			try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
			// The leading slash is trimmed so Path.Combine keeps Folder: "/dev/a%20b" becomes
			// Folder/dev/a b.
			var file = Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
			var body = File.Exists(file) ? File.ReadAllBytes(file) : null;
			context.Response.StatusCode = body == null ? 404 : 200;
			if (body != null) await context.Response.OutputStream.WriteAsync(body);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
		Directory.Delete(Folder, true);
	}

	public static int FreePort()
	{
		// Port 0 makes the system pick a free port; the probe is stopped so the HttpListener can
		// bind it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// Where GameUpdate looks for an environment's bundles: <Url>/<environment>/AssetBundles/<platform>.
	public string VersionFolder(string environment) =>
		Directory.CreateDirectory(Path.Combine(Folder, environment, "AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform))).FullName;

	public static string Md5(string file) => Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();

	// Version "v1" of game version "1.0" in dir: <bundle>_<md5>, the manifest bundle "v1", the versioning file.
	public static void Publish(string dir, params (string name, Object[] assets)[] bundles)
	{
		// Entries hold each bundle's name, size and MD5, taken before the rename below.
		var checksums = new List<string>();
		foreach (var (name, assets) in bundles)
		{
			var path = Path.Combine(dir, name);
			AssetBundleWriter.Write(path, assets);
			var md5 = Md5(path);
			checksums.Add($"{{\"assetBundleName\":\"{name}\",\"fileSize\":{new FileInfo(path).Length},\"checksum\":\"{md5}\"}}");
			// The file is renamed to name_md5 after hashing; overwrite lets a repeat Publish to
			// dir replace it.
			File.Move(path, path + "_" + md5, true);
		}
		// The manifest lists the plain names, without the checksum suffix.
		AssetBundleWriter.WriteManifest(Path.Combine(dir, "v1"), bundles.Select(b => b.name).ToArray());
		File.WriteAllText(Path.Combine(dir, VersionData.GetFileName("1.0")), $"{{\"gameVersion\":\"1.0\",\"assetbundleVersion\":\"v1\",\"checksums\":[{string.Join(",", checksums)}]}}");
	}
}
