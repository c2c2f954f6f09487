/*
 * Loads one named asset of a given type from a bundle. Update polls AssetBundleManager until the
 * bundle is registered, then starts a single async load. IsDone ends the operation when that load
 * finishes, or earlier when a download error is recorded for the bundle, which is logged.
 */
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T>()
		{
			if(m_Request != null && m_Request.isDone)
				return m_Request.asset as T;
			return null;
		}

		/// <summary>
		/// Starts loading the asset once its bundle is loaded. Returns false when there is nothing
		/// more to do.
		/// </summary>
		public override bool Update()
		{
			if(m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if(bundle != null)
			{
				m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
				return false;
			}
			return true;
		}

		public override bool IsDone()
		{
			// An error counts only while no request has started; in that case GetAsset returns
			// null.
			if(m_Request == null && m_DownloadingError != null)
			{
				Debug.LogError(m_DownloadingError);
				return true;
			}
			return m_Request != null && m_Request.isDone;
		}
	}
}
