/*
 * Records trust in an app manifest as a JSON file named by a hash of the manifest's UTF-8
 * serialized form, in either a shared folder or its Local subfolder. IsTrusted only checks whether
 * a file with that name exists in either folder, so any change in the serialized manifest gives a
 * new hash and the app is no longer trusted. The file's content, the manifest plus the original
 * Rid, is written but not read back here.
 */
using Newtonsoft.Json;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;
using System.IO;
using System.Text;

namespace RalneRa.Runtime.Client
{
	/// <summary>
	/// Keeps track of trusted apps.
	/// </summary>
	public class TrustedAppsCollection
	{
		private readonly string path;
		private readonly string localPath;

		public TrustedAppsCollection(string path = null)
		{
			this.path = path ?? Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2\\TrustedApps");
			localPath = Path.Combine(this.path, "Local");
		}

		public bool IsTrusted(ApplicationManifest manifest)
		{
			// The hash must be computed the same way as in TrustApp so that both map a manifest to
			// the same file name.
			var hash = Encoding.UTF8.GetBytes(manifest.Serialize()).ComputeHash();
			var fileName = GetFileName(hash);

			return File.Exists(Path.Combine(path, fileName)) || File.Exists(Path.Combine(localPath, fileName));
		}

		private string GetFileName(string hash) => hash + ".json";

		public void TrustApp(ApplicationManifest manifest, Rid originalPath)
		{
			TrustApp(manifest, originalPath, path);
		}

		public void TrustLocalApp(ApplicationManifest manifest, Rid originalPath)
		{
			TrustApp(manifest, originalPath, localPath);
		}

		private void TrustApp(ApplicationManifest manifest, Rid originalPath, string folder)
		{
			var hash = Encoding.UTF8.GetBytes(manifest.Serialize()).ComputeHash();
			var fileName = GetFileName(hash);
			// The recorded content does not affect IsTrusted; an existing file with the same name
			// is overwritten.
			var serialized = JsonConvert.SerializeObject(new TrustedAppInfo(manifest, originalPath));
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			File.WriteAllText(Path.Combine(folder, fileName), serialized);
		}

		private class TrustedAppInfo
		{
			public TrustedAppInfo(ApplicationManifest manifest, Rid originalPath)
			{
				ManifestFile = manifest;
				OriginalPath = originalPath;
			}

			public ApplicationManifest ManifestFile { get; }

			public Rid OriginalPath { get; }
		}
	}
}
