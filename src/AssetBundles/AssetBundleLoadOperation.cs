/*
 * Downloads asset bundles over HTTP and loads them into memory, and wraps this in operation types
 * that a coroutine can wait on. AssetBundleDownloadFromHTTP picks one of three paths in its
 * constructor. It can read a cached file, or do a plain download whose bytes stay in the response,
 * or do a streamed download that is appended to a file in the DLC cache folder and can resume
 * through SPlayerPrefs keys built from the URL. StartLoading must be called after construction to
 * send the request. Update then watches reachability, aborting and resending on loss, and
 * FinishDownload turns the file or bytes into a LoadedAssetBundle and releases the request.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using BestHTTP;

namespace AssetBundles
{
    /// <summary>
    /// Implements IEnumerator so an operation can be yielded from a Unity coroutine, which keeps
    /// waiting while MoveNext returns true, that is, until IsDone is true.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get
            {
                return null;
            }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        /// <summary>
        /// Does nothing, so an operation cannot be rewound.
        /// </summary>
        public void Reset()
        {
        }

        abstract public bool Update();

        abstract public bool IsDone();
    }

    public class AssetBundleDownloadFromHTTP : AssetBundleDownloadOperation
    {
        /// <summary>
        /// Cleared in the constructor when DLCInitialization reports the bundle as not cached;
        /// while set, a cached copy is read instead of sending the request.
        /// </summary>
        private bool m_IsLoadFromCache = false;
        public string bundleName = string.Empty;

        private HTTPRequest m_HTTPRequest;
        private string m_Url;
        float operationProgress = 0;
        private int fragmentSize = 4096;
        private string filePath = string.Empty;

        private bool m_IsStreamingLoading = false;

        /// <summary>
        /// Throws ArgumentNullException for a null request, but only after the cache file path has
        /// been built from the bundle name.
        /// </summary>
        public AssetBundleDownloadFromHTTP(string assetBundleName, HTTPRequest httpRequest, bool isNeedLoadToMemory, bool isLoadFromCache = false,
            bool isStreamingLoading = false, bool isNeedCaching = false)
            : base(assetBundleName)
        {
            bundleName = assetBundleName;
            m_IsLoadFromCache = isLoadFromCache;
            m_IsStreamingLoading = isStreamingLoading;
            m_IsNeedLoadToMemory = isNeedLoadToMemory;

            filePath = Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, bundleName);

            if(httpRequest == null)
                throw new ArgumentNullException("httpRequest");

            m_Url = httpRequest.Uri.ToString();
            m_HTTPRequest = httpRequest;
            m_isNeedCaching = isNeedCaching;

            if(m_IsLoadFromCache == true)
            {
                if(!Singleton<DLCInitialization>.Instance.IsBundleCached(bundleName))
                    m_IsLoadFromCache = false;
            }

            // A cache read turns streaming off, since the file is complete and is read whole in
            // LoadDownloadedBundleToMemory.
            if(File.Exists(@filePath) && m_IsLoadFromCache)
            {
                m_IsStreamingLoading = false;
                UnityEngine.Debug.Log("Bundle " + assetBundleName + "loading from cache");
            }

            // Only non-streamed requests report progress through OnProgress; streamed ones compute
            // it from the saved byte counts in ProcessFragments.
            if(!m_IsStreamingLoading)
            {
                m_HTTPRequest.OnProgress = OnDownloadProgress;
            }

            if(!m_IsLoadFromCache && m_IsStreamingLoading)
            {
                operationProgress = 0.0f;

                // Without a saved offset, an existing file is a leftover of unknown length, so it
                // is deleted and the download restarts from byte zero.
                if(!SPlayerPrefs.HasKey(m_Url + "DownloadProgress") && File.Exists(@filePath))
                    File.Delete(@filePath);

                // Saved counters without a file would resume at an offset with nothing to append
                // to, so both keys are dropped.
                if(!File.Exists(@filePath))
                {
                    SPlayerPrefs.DeleteKey(m_Url + "DownloadLength");
                    SPlayerPrefs.DeleteKey(m_Url + "DownloadProgress");
                }

                // Restores progress from the saved counters, e.g. 32768 of 131072 bytes gives
                // 0.25.
                if(SPlayerPrefs.HasKey(m_Url + "DownloadLength"))
                    operationProgress = (float)SPlayerPrefs.GetInt(m_Url + "DownloadProgress") / SPlayerPrefs.GetInt(m_Url + "DownloadLength");

                m_Response = m_HTTPRequest.Response;
                m_HTTPRequest.UseStreaming = true;
                m_HTTPRequest.StreamFragmentSize = 1 * 1024 * 64; // 64 kilobytes

                // When resuming, the Range header asks the server for bytes from the saved offset
                // onward; a fresh download starts the counter at 0 so ProcessFragments can add to
                // it.
                if(SPlayerPrefs.HasKey(m_Url + "DownloadProgress"))
                    m_HTTPRequest.SetRangeHeader(SPlayerPrefs.GetInt(m_Url + "DownloadProgress"));
                else
                    SPlayerPrefs.SetInt(m_Url + "DownloadProgress", 0);

                m_HTTPRequest.Callback = OnDownloadPartProgress;
            }
        }

        public void StartLoading()
        {
            // A cache read sends nothing and is complete at once, leaving FinishDownload to read
            // the file.
            if(m_IsLoadFromCache == false)
                m_HTTPRequest.Send();
            else
                m_LoadingComplete = true;
        }

        HTTPResponse m_Response;
        bool m_LoadingComplete = false;
        bool m_isNeedCaching = false;

        /// <summary>
        /// Completion callback for streamed downloads; it handles both the Processing state, while
        /// fragments arrive, and the Finished state.
        /// </summary>
        void OnDownloadPartProgress(HTTPRequest request, HTTPResponse response)
        {
            switch(request.State)
            {
                // File downloading is processing, write bytes to stream
                case HTTPRequestStates.Processing:

                    // The content length is stored only once per URL, so a resumed request keeps
                    // the value recorded by an earlier one.
                    if(!SPlayerPrefs.HasKey(m_Url + "DownloadLength"))
                    {
                        string lenthStr = response.GetFirstHeaderValue("content-length");
                        if(!string.IsNullOrEmpty(lenthStr))
                            SPlayerPrefs.SetInt(m_Url + "DownloadLength", Int32.Parse(lenthStr));
                    }

                    ProcessFragments(response.GetStreamedFragments());


                    break;

                // File downloaded successfully, write to the file
                case HTTPRequestStates.Finished:
                    if(response.IsSuccess)
                    {
                        ProcessFragments(response.GetStreamedFragments());
                        if(response.IsStreamingFinished)
                        {
                            // Only the offset key is removed; a later streamed construction for
                            // this URL then treats the existing file as a leftover and starts over
                            // rather than appending.
                            SPlayerPrefs.DeleteKey(m_Url + "DownloadProgress");
                            SPlayerPrefs.Save();
                            m_LoadingComplete = true;
                            request = null;
                        }
                    }
                    else
                        m_LoadingComplete = true;
                    break;
            }
        }

        /// <summary>
        /// Done once FinishDownload has released the request to null or the load has been marked
        /// complete.
        /// </summary>
        protected override bool downloadIsDone { get { return (m_HTTPRequest == null) || m_LoadingComplete; } }

        protected override void FinishDownload()
        {
            AssetBundle bundle = null;
            UnityEngine.Debug.Log("[AssetBundleDownloadFromWebOperation]: Download complete. Bundle name: " + bundleName);

            // If the cached file cannot be loaded while a bundle is needed, the saved hash and the
            // file are removed and the same request is sent again as a network download;
            // m_LoadingComplete is reset and the early return keeps the request alive.
            if(m_IsLoadFromCache)
            {
                bundle = LoadDownloadedBundleToMemory();

                if(bundle == null && m_IsNeedLoadToMemory)
                {
                    SPlayerPrefs.DeleteKey(bundleName + "hash");
                    File.Delete(filePath);
                    m_IsLoadFromCache = false;
                    m_LoadingComplete = false;
                    m_HTTPRequest.Send();
                    return;
                }
            }
            else
            {
                string errMsg;
                // A response with an error status is logged and the request released, leaving
                // assetBundle unset.
                if(m_HTTPRequest.Response.IsSuccess)
                    errMsg = string.Format("AssetBundle downloaded! Loaded from local cache: {0}", false);
                else
                {
                    errMsg = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                    m_HTTPRequest.Response.StatusCode,
                    m_HTTPRequest.Response.Message,
                    m_HTTPRequest.Response.DataAsText);

                    UnityEngine.Debug.LogWarning(errMsg + "URL: " + m_Url);

                    m_HTTPRequest.Dispose();
                    m_HTTPRequest = null;
                    return;
                }

                // Save bundle hash to PlayerPrefs
                if(AssetBundleManager.AssetBundleManifestObject && bundleName.Length > 0)
                {
                    if(!m_IsLoadFromCache)
                        SPlayerPrefs.SetString(bundleName + "hash", AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(bundleName).ToString());

                    if(Singleton<DLCInitialization>.Instance && !m_IsLoadFromCache)
                    {
                        float version = Singleton<DLCInitialization>.Instance.GetBundleVersion(bundleName);
                        SPlayerPrefs.SetFloat(bundleName + "version", version);
                    }
                }

                // A plain download with no data is only logged; bundle stays null, and if memory
                // loading is wanted a LoadedAssetBundle wrapping null is still created below.
                if(m_HTTPRequest.Response.Data == null && !m_IsStreamingLoading)
                {
                    UnityEngine.Debug.Log(string.Format("{0} is not a valid asset bundle.", assetBundleName));
                }
                else
                {
                    if(m_IsStreamingLoading)
                    {
                        bundle = LoadDownloadedBundleToMemory();
                    }
                    else
                    {
                        // The bytes are written to the cache file only when caching was requested;
                        // the bundle is still loaded from the in-memory response data.
                        if(m_isNeedCaching)
                        {
                            if(!Directory.Exists(Singleton<DLCInitialization>.Instance.cacheFolder))
                                Directory.CreateDirectory(Singleton<DLCInitialization>.Instance.cacheFolder);

                            UnityEngine.Debug.Log("Write all bytes");
                            File.WriteAllBytes(filePath, m_HTTPRequest.Response.Data);
                        }
                        bundle = LoadDownloadedBundleToMemory();
                    }
                }
            }

            if(m_IsNeedLoadToMemory)
                assetBundle = new LoadedAssetBundle(bundle);

            // Every path that reaches here disposes and nulls the request, which also makes
            // downloadIsDone true.
            m_HTTPRequest.Dispose();
            m_HTTPRequest = null;
        }

        /// <summary>
        /// Reapplies the resume offset before the request is resent after a connection loss, so the
        /// server continues after the bytes already appended.
        /// </summary>
        private void UpdateRequestParametres()
        {
            if(SPlayerPrefs.HasKey(m_Url + "DownloadProgress"))
                m_HTTPRequest.SetRangeHeader(SPlayerPrefs.GetInt(m_Url + "DownloadProgress"));
            else
                SPlayerPrefs.SetInt(m_Url + "DownloadProgress", 0);
        }

        /// <summary>
        /// Returns null when the caller does not need the bundle in memory; streamed and cached
        /// bundles are read whole from the file, plain downloads from the response bytes.
        /// </summary>
        private AssetBundle LoadDownloadedBundleToMemory()
        {
            if(m_IsNeedLoadToMemory)
            {
                if(m_IsStreamingLoading || m_IsLoadFromCache)
                {
                    byte[] fileBytes = File.ReadAllBytes(@filePath);
                    return AssetBundle.LoadFromMemory(fileBytes);
                }
                else
                    return AssetBundle.LoadFromMemory(m_HTTPRequest.Response.Data);
            }
            return null;
        }

        public override bool Update()
        {
            // While the connection is considered good, losing the verified network state, or an
            // errored or aborted request, aborts the request (unless it already errored) and flags
            // the connection as bad; returning true keeps the operation running.
            if(!badInternetConnection)
            {
                if(InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified || (m_HTTPRequest.State == HTTPRequestStates.Error) || (m_HTTPRequest.State == HTTPRequestStates.Aborted))
                {
                    if(m_HTTPRequest.State != HTTPRequestStates.Error)
                        m_HTTPRequest.Abort();

                    badInternetConnection = true;
                    return true;
                }
            }

            // Once the network is verified again, the request is resent with the Range header, so
            // a streamed download resumes from its saved offset.
            if(badInternetConnection && InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
            {
                badInternetConnection = false;
                UpdateRequestParametres();
                m_HTTPRequest.Send();
            }


            // No completion callback is set for non-streamed requests here, so completion is
            // detected by polling the request state.
            if(!m_IsStreamingLoading && m_HTTPRequest.State == HTTPRequestStates.Finished)
                m_LoadingComplete = true;

            return base.Update();
        }

        /// <summary>
        /// Appends the fragments to the cache file, then advances the saved offset by each
        /// fragment's length, e.g. one 65536-byte fragment moves an offset of 0 to 65536;
        /// SPlayerPrefs.Save persists it for a later resume.
        /// </summary>
        private void ProcessFragments(System.Collections.Generic.List<byte[]> fragments)
        {
            if(fragments != null && fragments.Count > 0)
            {
                if(!Directory.Exists(Singleton<DLCInitialization>.Instance.cacheFolder))
                    Directory.CreateDirectory(Singleton<DLCInitialization>.Instance.cacheFolder);

                using(FileStream writeStream = new FileStream(filePath, FileMode.Append))
                {
                    for(int i = 0; i < fragments.Count; ++i)
                        writeStream.Write(fragments[i], 0, fragments[i].Length);
                }

                for(int i = 0; i < fragments.Count; ++i)
                {
                    int downloadLenth = SPlayerPrefs.GetInt(m_Url + "DownloadProgress") + fragments[i].Length;
                    SPlayerPrefs.SetInt(m_Url + "DownloadProgress", downloadLenth);
                }

                SPlayerPrefs.Save();

                if(SPlayerPrefs.HasKey(m_Url + "DownloadLength"))
                    operationProgress = (float)SPlayerPrefs.GetInt(m_Url + "DownloadProgress") / SPlayerPrefs.GetInt(m_Url + "DownloadLength");
            }
        }

        public override string GetSourceURL()
        {
            return m_Url;
        }

        public override float GetProgress()
        {
            return operationProgress;
        }

        void OnDownloadProgress(HTTPRequest request, int downloaded, int length)
        {
            // This is float division, so a length of 0 yields infinity or NaN rather than an
            // exception.
            operationProgress = (float)downloaded / length;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    /// <summary>
    /// Completes immediately with the given object; GetAsset returns null when that object is not a
    /// T.
    /// </summary>
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }

        /// <summary>
        /// Returns true while loading continues; once the request is done, the manifest is stored
        /// on AssetBundleManager and false ends the updates.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if(m_Request != null && m_Request.isDone)
            {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }

        public override bool IsDone()
        {
            // A download error with no asset request marks the manifest as not loaded; both
            // branches return the base result.
            if(m_Request == null && m_DownloadingError != null)
            {
                AssetBundleManager.IsManifestDontLoaded = true;
                return base.IsDone();
            }
            else
                return base.IsDone();
        }
    }

    /// <summary>
    /// Wraps a loaded bundle with a reference count that starts at 1 for its first user.
    /// </summary>
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }

        internal event Action unload;
        /// <summary>
        /// Unload(false) unloads the bundle but keeps objects already loaded from it, then raises
        /// unload for any listeners.
        /// </summary>
        internal void OnUnload()
        {
            m_AssetBundle.Unload(false);
            if(unload != null) unload();
        }
    }
}
