// Stand-in for Unity's editor-side bundle build (BuildPipeline.BuildAssetBundles), host-side and not a Unity API: writes
// bundle files in the stand-in's format (UnityEngine/Bundles/BundleFile.cs) from objects made in code, so that tests and
// the example can make the content a server holds.
using System.IO;
using UnityEngine;

namespace UnityEditor
{
	public static class AssetBundleWriter
	{
		// A bundle named after its file, holding the assets by their names, with every object they reference.
		public static void Write(string path, params Object[] assets)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, BundleFile.Write(Path.GetFileName(path), assets));
		}

		// The manifest bundle of a build, named after its file: an AssetBundleManifest "AssetBundleManifest" listing the bundles.
		public static void WriteManifest(string path, params string[] assetBundleNames)
		{
			var manifest = new AssetBundleManifest { name = "AssetBundleManifest", m_AssetBundles = assetBundleNames };
			Write(path, manifest);
			Object.DestroyImmediate(manifest);
		}
	}
}
