using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		bool done;

		public string assetBundleName { get; private set; }
		public LoadedAssetBundle assetBundle { get; protected set; }
		public string error { get; protected set; }

		protected bool m_IsNeedLoadToMemory;
		protected bool badInternetConnection;

		protected abstract bool downloadIsDone { get; }
		protected abstract void FinishDownload();

		public abstract string GetSourceURL();
		public abstract float GetProgress();

		public AssetBundleDownloadOperation(string assetBundleName)
		{
			this.assetBundleName = assetBundleName;
		}

		/// <summary>
		/// FinishDownload may send the request again (a broken cache file), so the operation is
		/// done only if the download is still done after it.
		/// </summary>
		public override bool Update()
		{
			if(!done && downloadIsDone)
			{
				FinishDownload();
				done = downloadIsDone;
			}
			return !done;
		}

		public override bool IsDone()
		{
			return done;
		}
	}
}
