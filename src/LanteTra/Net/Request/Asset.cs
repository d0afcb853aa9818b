/*
 * Downloads asset bundles from a static server through Unity's versioned cache, with at most four
 * downloads running at once. Get first joins an in-flight request for the same url, then serves a
 * bundle kept in cashedAsset. Only otherwise does it construct an Asset, which starts at once or
 * waits in requestQueue. Update, driven by RequestManager each frame, notifies status listeners,
 * reports failures according to the errorReporting flags, stores the bundle when caching is on and
 * hands it, or null, to every loaded listener. Close then passes the download slot to the next
 * queued Asset. Versions registered with AddAssetInBase decide which cached copy is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
    public class Asset : Request
    {
        string fullURL;
        bool cashing;
        bool lowPriority;
        bool emulateProgress;
        AssetLoadingErrorReporting errorReporting;
        event Action<AssetBundle> assetLoaded;
        event Action<Asset> statusChange;

        /// <summary>
        /// In-flight requests by url, so a second Get for the same url adds its callback to the
        /// running request instead of downloading twice.
        /// </summary>
        static Dictionary<string, Asset> activeRequest = new Dictionary<string, Asset>(10);
        /// <summary>
        /// Expected version of each url; a url never registered is loaded as version 1.
        /// </summary>
        static Dictionary<string, int> assetVersions = new Dictionary<string, int>(1000);
        /// <summary>
        /// Loaded bundles kept for Get calls made with caching on; they stay loaded until
        /// UnloadAllAssets.
        /// </summary>
        static Dictionary<string, AssetBundle> cashedAsset = new Dictionary<string, AssetBundle>(200);
        static Queue<Asset> requestQueue = new Queue<Asset>(10);
        /// <summary>
        /// Number of downloads running, never above four; it is only changed under criticalSection.
        /// </summary>
        static int parallelRequest = 0;
        static object criticalSection = new object();

        private Asset(string url, bool cashing, AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything, bool lowPriority = false)
        {
            this.url = url;
            this.cashing = cashing;
            this.lowPriority = lowPriority;
            this.errorReporting = errorReporting;

            // Example: five Gets for different urls start four downloads and queue the fifth,
            // which starts when one of the four closes.
            lock (criticalSection)
            {
                if (parallelRequest < 4)
                {
                    parallelRequest++;
                    Init();
                }
                else
                {
                    requestQueue.Enqueue(this);
                }
            }
        }

        /// <summary>
        /// Runs either from the constructor or from Close when a slot frees up; the server is
        /// picked at that moment, so a queued request may use a different server than the others.
        /// </summary>
        private void Init()
        {
            //составление запрос
            string FullServer = RequestManager.GetBestStaticServer();
            fullURL = FullServer + "/" + RequestManager.assetBoundlePrefix + url;
            int version = assetVersions.ContainsKey(url) ? assetVersions[url] : 1;

            // When this version is already cached the load needs no real download, so progress
            // reports a fixed 0.5 instead of the download's progress.
            if (Caching.IsVersionCached(fullURL, version))
            {
                emulateProgress = true;

                // From the constructor no listener is attached yet, as Get adds them afterwards;
                // this notice reaches listeners only when a queued request is started from Close.
                if (statusChange != null)
                {
                    statusChange(this);
                }
            }

            www = WWW.LoadFromCacheOrDownload(fullURL, version);

            if (lowPriority)
            {
                www.threadPriority = ThreadPriority.Low;
            }
        }

        public override void Update()
        {
            base.Update();

            //работа с конечной точкорй
            if (www != null)
            {
                // Listeners are notified every frame while the download runs and once more in the
                // frame it completes.
                if (statusChange != null)
                {
                    statusChange(this);
                }

                if (www.isDone)
                {
                    var isFail = false;

                    if (www.error != null)
                    {
                        // errorReporting is a set of flags: download and decode failures are
                        // reported only when their flag is set, while an exception during decoding
                        // is always reported.
                        if ((errorReporting & AssetLoadingErrorReporting.downloadError) != 0)
                        {
                            DevTools.Report("AssetBoundle '" + fullURL + "' download fail",
                                "Reason " + url + "\n" + www.error, ReportLevel.warning);
                        }
                        isFail = true;
                    }

                    AssetBundle player = null;
                    try
                    {
                        if (!isFail)
                        {
                            // A download that succeeded may still give a null bundle when its data
                            // cannot be decoded.
                            player = www.assetBundle;

                            if (player == null && ((errorReporting & AssetLoadingErrorReporting.parseError) != 0))
                            {
                                DevTools.Report("AssetBoundle '" + fullURL + "' decode fail",
                                    " ", ReportLevel.warning);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DevTools.Report("AssetBoundle '" + fullURL + "' decode exception",
                                "Exception: " + e.Message + "\nstack" + e.StackTrace, ReportLevel.warning);
                    }

                    // A failed or undecodable load is never cached, so the next Get for this url
                    // downloads again.
                    if (cashing && player != null)
                    {
                        cashedAsset[url] = player;
                    }


                    try
                    {
                        // Every listener receives the bundle, or null on any failure, so callbacks
                        // must check for null.
                        assetLoaded(player);
                    }
                    catch (Exception e)
                    {
                        DevTools.Report("AssetBoundle '" + fullURL + "' processing exception",
                            "Exception: " + e.Message + "\nstack" + e.StackTrace, ReportLevel.error);
                        // Close still runs when a listener throws, so the slot and the url are
                        // released either way.
                        Close();
                        return;
                    }

                    Close();
                }
            }
        }

        /// <summary>
        /// Closing drops the url from activeRequest, so later Gets either use the cached bundle or
        /// start a new download.
        /// </summary>
        internal override void Close()
        {
            base.Close();
            activeRequest.Remove(url);

            lock (criticalSection)
            {
                // With waiting requests the slot passes straight to the next one and
                // parallelRequest stays the same; only an empty queue gives the slot back.
                if (requestQueue.Count == 0)
                {
                    parallelRequest--;
                }
                else
                {
                    Asset next = requestQueue.Dequeue();
                    next.Init();
                }
            }            
        }

        /// <summary>
        /// Unloads every cached bundle together with objects loaded from it and forgets all
        /// versions, so later loads use version 1 until versions are registered again.
        /// </summary>
        public static void UnloadAllAssets()
        {
            foreach (var pair in cashedAsset)
            {
                // Unity's bool conversion skips bundles that were already destroyed.
                if (pair.Value)
                {
                    pair.Value.Unload(true);
                }
            }

            cashedAsset.Clear();
            assetVersions.Clear();
        }

        /// <summary>
        /// Registers the version of a url and returns whether that version is already in Unity's
        /// cache. A url registered before makes Add throw, which is logged and returns false,
        /// keeping the first version.
        /// </summary>
        public static bool AddAssetInBase(string url, int version)
        {
            try
            {
                assetVersions.Add(url, version);
            }
            catch (Exception e)
            {
                Debug.Log("Exception on adding into database " + url + " " + version + "  " + e.Message);
                return false;
            }
            
            // The cache is checked against a URL built with a randomly picked static server, as
            // Init does.
            string FullServer = RequestManager.GetBestStaticServer();
            string fullURL = FullServer + "/" + RequestManager.assetBoundlePrefix + url;

            return Caching.IsVersionCached(fullURL, version);
        }

        /// <summary>
        /// Returns the running request, a new one, or null when the bundle came from cashedAsset;
        /// in that last case callback has already run synchronously and onStatusChange is never
        /// attached.
        /// </summary>
        static public Asset Get(string url, Action<AssetBundle> callback, bool cashing = true, Action<Asset> onStatusChange = null,
            AssetLoadingErrorReporting errorReporting = AssetLoadingErrorReporting.everything, bool lowPriority = false)
        {
            Asset requst = null;

            if (activeRequest.ContainsKey(url))
            {
                requst = activeRequest[url];
                requst.assetLoaded += callback;

                if (onStatusChange != null)
                {
                    requst.statusChange += onStatusChange;
                }

                return requst;
            }

            // With cashing off, a stored bundle is ignored, downloaded again, and the result is
            // not stored.
            if (cashing && cashedAsset.ContainsKey(url))
            {
                try
                {
                    callback(cashedAsset[url]);
                }
                catch(Exception e)
                {
                    DevTools.Report("AssetBoundle processing exception: " + e.Message, "Asset " + url + "\n" + e.StackTrace, ReportLevel.warning);
                }
                return requst;
            }

            // Registered in activeRequest after the constructor, which may already have started
            // the download.
            requst = new Asset(url, cashing, errorReporting, lowPriority);
            requst.assetLoaded += callback;

            activeRequest.Add(url, requst);

            if (onStatusChange != null)
            {
                requst.statusChange += onStatusChange;
            }

            return requst;
        }

        public Asset OnStatusChange(Action<Asset> onStatusChange)
        {
            statusChange += onStatusChange;
            return this;
        }

        /// <summary>
        /// Gives 0.5 whenever the version was found in the cache; otherwise 1 after Close and the
        /// download's own progress before it.
        /// </summary>
        public float progress
        {
            get
            {
                if (emulateProgress)
                    return 0.5f;

                return closed ? 1 : www.progress;
            }
        }
    }
}
