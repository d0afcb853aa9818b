/*
 * Loads an asset bundle for a BundleDescriptor. The constructor starts Asset.Get at once. When the
 * callback arrives, it stores the bundle and calls Loaded even if the bundle is null, so a failed
 * load still counts as loaded after an error report. Every accessor calls CheckLoaded first and
 * throws if it is used earlier. Objects read by name or in bulk are cached in assetsList and the
 * main asset in _mainAsset; Unload clears both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra.Develop;
using LanteTra.Net.Request;

namespace LanteTra
{
    /// <summary>
    /// Bundle of an "ab:" url: an AssetBundle fetched through Net.Request.Asset (its cache and
    /// static server), reported loaded when it arrives. The main asset is the one named "_main",
    /// as in ResourseBundle.
    /// </summary>
    public class AssetBundleLoader : BundleDescriptor
    {
        AssetBundle assetBundle;
        /// <summary>
        /// Cache from name to object, filled by GetObject and GetAllObjects and checked before the
        /// bundle.
        /// </summary>
        Dictionary<string, UnityEngine.Object> assetsList = new Dictionary<string, UnityEngine.Object>(30);

        public AssetBundleLoader(string url, string name, bool lowPriority)
            : base(url, name, lowPriority)
        {
            Asset.Get(url, bundle =>
            {
                assetBundle = bundle;
                if (bundle == null)
                {
                    DevTools.Report("Asset bundle '" + url + "' not loaded", "Bundle " + name, ReportLevel.error);
                }
                // Called on success and failure alike, so code waiting for the bundle is never
                // left pending.
                Loaded();
            }, true, null, AssetLoadingErrorReporting.everything, lowPriority);
        }

        void CheckLoaded(string action)
        {
            if (!loaded)
            {
                throw new Exception("Try " + action + " '" + path + "' until loading complite");
            }
        }

        public override T GetObject<T>(string name)
        {
            CheckLoaded("load object " + name + " from bundle");
            UnityEngine.Object cached;
            if (assetsList.TryGetValue(name, out cached))
            {
                // A cached object that is not of the requested type throws instead of being loaded
                // again, so asking for one name as two unrelated types fails on the second call.
                var result = cached as T;
                if (result == null)
                {
                    throw new Exception("Object " + name + " type misstake " + path);
                }
                return result;
            }

            // A failed load leaves assetBundle null, so every read by name then throws the
            // not-exists error below.
            T obj = assetBundle != null ? assetBundle.LoadAsset<T>(name) : null;
            if (obj == null)
            {
                throw new Exception("Object " + name + " not exists in bundle " + path);
            }
            assetsList[name] = obj;
            return obj;
        }

        public override T[] GetAllObjects<T>()
        {
            CheckLoaded("load objects from bundle");
            if (assetBundle == null)
            {
                // A failed bundle answers an empty array instead of throwing.
                return new T[0];
            }
            T[] result = assetBundle.LoadAllAssets<T>();
            foreach (T item in result)
            {
                // Each loaded object is cached under its own name and replaces any earlier entry
                // with that name.
                assetsList[item.name] = item;
            }
            return result;
        }

        public override bool Contains(string name)
        {
            CheckLoaded("Contains");
            // The cache is checked first, so an object that has already been read counts without
            // asking the bundle.
            return assetsList.ContainsKey(name) || (assetBundle != null && assetBundle.Contains(name));
        }

        public override string[] GetAssetsNames()
        {
            CheckLoaded("get asset names");
            return assetBundle != null ? assetBundle.GetAllAssetNames() : new string[0];
        }

        public override void PrewarmLoad()
        {
            CheckLoaded("prewarm");
            // Loads every object into the cache, so later GetObject calls with those names hit the
            // cache.
            GetAllObjects<UnityEngine.Object>();
        }

        UnityEngine.Object _mainAsset;
        public override UnityEngine.Object mainAsset
        {
            get
            {
                CheckLoaded("get main asset");
                // Loaded lazily; when the bundle has no _main asset, the getter answers null and
                // checks again on every call.
                if (_mainAsset == null && assetBundle != null && assetBundle.Contains("_main"))
                {
                    _mainAsset = assetBundle.LoadAsset<UnityEngine.Object>("_main");
                }
                return _mainAsset;
            }
        }

        public override void Unload()
        {
            if (!BundleManager.unloadAllow)
            {
                // Unload is refused while BundleManager does not allow unloading.
                throw new Exception("Cant't remove used asset bundle");
            }
            assetsList.Clear();
            _mainAsset = null;
            // The AssetBundle itself stays with Net.Request.Asset's cache; the objects handed out
            // are freed only when unloadDisabled is set.
            if (unloadDisabled && assetBundle != null)
            {
                assetBundle.Unload(true);
                assetBundle = null;
            }
        }
    }
}
