using UnityEngine;
using System;
using System.Collections;
using System.IO;
using AssetBundles;
using BestHTTP;

[Serializable]
public class BundleVersion
{
	public string bundleName;
	public float version;
}

public class DLCInitialization : Singleton<DLCInitialization>
{
	public string baseURLServer;
	public BundleVersion[] bundleVersions;

	public string cacheFolder { get { return Path.Combine(Application.persistentDataPath, "DLC"); } }

	/// <summary>
	/// Downloads the platform's manifest bundle and publishes its manifest.
	/// </summary>
	IEnumerator Start()
	{
		string platformName = Utility.GetPlatformName();
		HTTPRequest request = new HTTPRequest(new Uri(baseURLServer + platformName + "/" + platformName));
		AssetBundleDownloadFromHTTP download = new AssetBundleDownloadFromHTTP(platformName, request, true);
		download.StartLoading();
		while(download.Update())
			yield return null;
		AssetBundleManager.AddDownloaded(download);

		AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(platformName, "AssetBundleManifest", typeof(AssetBundleManifest));
		operation.Update();
		while(!operation.IsDone())
		{
			yield return null;
			operation.Update();
		}
	}

	/// <summary>
	/// The cache file is there and its saved hash is the manifest's.
	/// </summary>
	public bool IsBundleCached(string bundleName)
	{
		if(!AssetBundleManager.AssetBundleManifestObject || !File.Exists(Path.Combine(cacheFolder, bundleName)))
			return false;
		return SPlayerPrefs.GetString(bundleName + "hash") == AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(bundleName).ToString();
	}

	public float GetBundleVersion(string bundleName)
	{
		foreach(BundleVersion bundleVersion in bundleVersions)
		{
			if(bundleVersion.bundleName == bundleName)
				return bundleVersion.version;
		}
		return 0;
	}

	/// <summary>
	/// The cache file is there and its saved version is the current one.
	/// </summary>
	public bool IsVersionLoadedAndCorrected(string bundleName)
	{
		return File.Exists(Path.Combine(cacheFolder, bundleName)) && SPlayerPrefs.HasKey(bundleName + "version")
			&& SPlayerPrefs.GetFloat(bundleName + "version") == GetBundleVersion(bundleName);
	}
}
