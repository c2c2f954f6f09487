/*
 * Loads objects from asset bundles in three ways: from a bundle already registered in
 * AssetBundleManager, synchronously from the file in DLCInitialization's cache folder, or through
 * a coroutine. The coroutine waits for the manifest, downloads a missing bundle from the server,
 * registers it, and then loads the asset asynchronously. downloadProgress follows the running
 * download so it can be read from outside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using AssetBundles;
using BestHTTP;

public class DLCContentManager : Singleton<DLCContentManager>
{
	public string currentPrefabsBundle;
	public string currentSpeechBundle;
	public string currentLanguagePostfix;
	public bool isStreamingLoading;
	public float downloadProgress;

	public bool IsBundleLoadedInMemory(string bundleName)
	{
		string error;
		return AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) != null;
	}

	public T LoadGameObjectFromMemory<T>(string bundleName, string objectName) where T : UnityEngine.Object
	{
		string error;
		return AssetBundleManager.GetLoadedAssetBundle(bundleName, out error).m_AssetBundle.LoadAsset<T>(objectName);
	}

	/// <summary>
	/// Loads the bundle from its cache file into memory, then the object from it.
	/// </summary>
	public T LoadGameObject<T>(string bundleName, string objectName) where T : UnityEngine.Object
	{
		// The whole cache file is read into memory, and the bundle replaces any entry already
		// registered under that name.
		AssetBundle bundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, bundleName)));
		if(bundle == null)
			return null;
		AssetBundleManager.m_LoadedAssetBundles[bundleName] = new LoadedAssetBundle(bundle);
		return bundle.LoadAsset<T>(objectName);
	}

	public IEnumerator LoadGameObjectAsync(string bundleName, string objectName, Action<GameObject> callback)
	{
		return LoadObjectFromBundle<GameObject>(bundleName, objectName, callback);
	}

	/// <summary>
	/// A bundle not yet in memory is fetched, from the cache when the manifest lists it as cached,
	/// else from the server, and cached. The callback gets the object, or null.
	/// </summary>
	public IEnumerator LoadObjectFromBundle<T>(string bundleName, string objectName, Action<T> callback) where T : UnityEngine.Object
	{
		// The coroutine waits until the manifest is loaded or marked as failed.
		while(!AssetBundleManager.AssetBundleManifestObject && !AssetBundleManager.IsManifestDontLoaded)
			yield return null;

		if(!IsBundleLoadedInMemory(bundleName))
		{
			string url = Singleton<DLCInitialization>.Instance.baseURLServer + Utility.GetPlatformName() + "/" + bundleName;
			AssetBundleDownloadFromHTTP download = new AssetBundleDownloadFromHTTP(bundleName, new HTTPRequest(new Uri(url)), true, true, isStreamingLoading, true);
			download.StartLoading();
			// Progress is updated every frame and once more after the loop, so it ends at the
			// download's final value.
			while(download.Update())
			{
				downloadProgress = download.GetProgress();
				yield return null;
			}
			downloadProgress = download.GetProgress();
			// Registering the result, bundle or error, lets the asset operation below find it or
			// stop on the error.
			AssetBundleManager.AddDownloaded(download);
		}

		AssetBundleLoadAssetOperationFull operation = new AssetBundleLoadAssetOperationFull(bundleName, objectName, typeof(T));
		// The first Update runs before the loop so a registered bundle starts its request without
		// waiting a frame; the callback gets null when the bundle failed or the asset is missing.
		operation.Update();
		while(!operation.IsDone())
		{
			yield return null;
			operation.Update();
		}
		callback(operation.GetAsset<T>());
	}
}
