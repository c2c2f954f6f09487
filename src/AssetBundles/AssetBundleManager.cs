/*
 * Static registry of loaded bundles and download errors, keyed by bundle name and shared by
 * download operations, asset loads and DLCContentManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager
	{
		public static AssetBundleManifest AssetBundleManifestObject;
		public static bool IsManifestDontLoaded;

		public static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		public static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();

		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			// Errors are checked first, so a name with a recorded error returns null and its
			// message even when a bundle is also stored under it.
			if(m_DownloadingErrors.TryGetValue(assetBundleName, out error))
				return null;

			LoadedAssetBundle bundle = null;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		/// <summary>
		/// Keeps a finished download's bundle, or its error when no bundle came.
		/// </summary>
		public static void AddDownloaded(AssetBundleDownloadOperation operation)
		{
			string name = operation.assetBundleName;
			if(operation.assetBundle != null && operation.assetBundle.m_AssetBundle != null)
			{
				// A successful download clears any earlier error, so that bundle becomes visible
				// to GetLoadedAssetBundle again.
				m_DownloadingErrors.Remove(name);
				m_LoadedAssetBundles[name] = operation.assetBundle;
			}
			else
				m_DownloadingErrors[name] = operation.error ?? "Bundle " + name + " was not loaded from " + operation.GetSourceURL();
		}
	}
}
