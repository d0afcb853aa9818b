/*
 * Keeps one BundleDescriptor per name, choosing the kind of descriptor from the url prefix, and
 * hands bundles to callers directly or through a callback once they finish loading. Loading a name
 * that is already present does not create a second bundle: it raises lockCount, and UnloadBundle
 * lowers it, so the bundle is unloaded only by the call that finds the count at zero. _removeAllow
 * is true only around the manager's own Unload calls, which lets descriptors refuse unloads from
 * elsewhere. Init has to run first, since the dictionary stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra.Develop;


namespace LanteTra
{

	public static class BundleManager
	{
		static Dictionary<string, BundleDescriptor> bundles;

		public static void Init()
		{
			if (bundles != null) { return; }
			bundles = new Dictionary<string, BundleDescriptor>(50);

		}


		public static void LoadBundle(string url, string name, Action<BundleDescriptor> onComplite = null, bool lowPriority = false)
		{

			// A repeated load queues the callback while loading is pending, or calls it now when
			// the bundle is already loaded.
			if (bundles.ContainsKey(name))
			{
				
                var b = bundles[name];
				b.lockCount++;				

				if (!b.loaded)
				{
					b.onComplited += onComplite;
				}
				else
				{
					// A throwing callback is reported and logged, not passed on to the caller.
					try {
                        if (onComplite!= null)
                        {
                            onComplite(b);
                        }
					}
                    catch (Exception ex)
                    {
                        DevTools.Report("Bundle process exception. name " + name + " " + ex.Message  , "Stack:" + ex.StackTrace, ReportLevel.error);
                        Metrics.LogError("Bundle process exception. name: " + name + " msg:" + ex.Message, ex.StackTrace);
                    }
				}

				return;
			}

			BundleDescriptor bundle = null;


			// The prefix picks the loader and is cut off: "res:x" and a plain "x" both give a
			// resource bundle for "x", and "ab:x" gives an asset bundle loader for "x".
			if (url.StartsWith("res:"))
			{
				bundle = new ResourseBundle(url.Substring(4), name, lowPriority);
			}
			else if (url.StartsWith("ab:"))
			{
                bundle = new AssetBundleLoader(url.Substring(3), name, lowPriority);
			}
			else
			{
				bundle = new ResourseBundle(url, name, lowPriority);
			}

			if (onComplite!=null)
			{
				bundle.onComplited += onComplite;
			}
			bundles.Add(name, bundle);

		}

        public static bool BundleExists(string name)
        {
            return bundles.ContainsKey(name);
        }

		/// <summary>
		/// Throws both for an unknown name and for a bundle still loading.
		/// </summary>
		public static BundleDescriptor GetBundle(string name)
		{
            if (bundles.ContainsKey(name))
            {
                var b = bundles[name];
                if (!b.loaded)
                {
                    throw new Exception("Asset bundle " + name + " try using until loading complited");
                }
                return b;
            }
            else
            {
                throw new Exception("Asset bundle " + name + " not loaded");
            }
		}

        /// <summary>
        /// Waits for a loading bundle by queuing the callback; an unknown name throws instead of
        /// starting a load.
        /// </summary>
        public static void GetBundle(string name, Action<BundleDescriptor> loaded)
        {
            if (bundles.ContainsKey(name))
            {
                BundleDescriptor b = bundles[name];
                if (!b.loaded)
                {
                    b.onComplited += loaded;
                }
                else
                {
                    try
                    {
                        loaded(b);
                    }
                    catch (Exception ex)
                    {
                        DevTools.Report("Bundle process exception. name " + name + " " + ex.Message, "Stack:" + ex.StackTrace, ReportLevel.error);
                        Metrics.LogError("Bundle process exception. name: " + name + " msg:" + ex.Message, ex.StackTrace);
                    }
                }
            }
            else
            {
                throw new Exception("Asset bundle " + name + " not loaded");
            }
        }



        /// <summary>
        /// True only while UnloadBundle or UnloadAllAssets is calling Unload on descriptors.
        /// </summary>
        public static bool unloadAllow
        {
            get
            {
                return _removeAllow;
            }
        }

        static bool _removeAllow;

		public static void UnloadBundle(BundleDescriptor bundle)
		{
			UnloadBundle(bundle.name);
		}

		/// <summary>
		/// Releases the bundle of that name, as UnloadBundle does.
		/// </summary>
		public static void UnloadAsset(string name)
		{
			UnloadBundle(name);
		}
		public static void UnloadBundle(string name)
		{
			if (bundles.ContainsKey(name))
			{
                var b = bundles[name];
                // At zero locks the bundle is unloaded and forgotten; otherwise one lock is
                // released and the bundle stays.
                if (b.lockCount == 0)
                {
                    _removeAllow = true;
                    b.Unload();
                    _removeAllow = false;
                    bundles.Remove(name);
                }
                else
                {
                    b.lockCount--;
                }
			}
            else
            {
                // An unknown name is recorded as a metric event instead of throwing.
                Metrics.LogEvent("issue", new MetricEventParam("bundles", new MetricEventParam("async unload", name)));
            }
		}

		/// <summary>
		/// Unloads every bundle whatever its lockCount, then forgets them all.
		/// </summary>
		public static void UnloadAllAssets()
		{
            _removeAllow = true;

			foreach (var item in bundles)
			{
				item.Value.Unload();
			}

			bundles.Clear();

            _removeAllow = false;
		}

	}






}
