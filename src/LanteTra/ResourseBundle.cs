/*
 * Provides a bundle backed by Unity's Resources folder under "bundles/<path>/", loading assets by
 * name on first use and caching them in assetsList. The bundle is marked loaded on the next
 * before-update step, not in the constructor, which returns before BundleManager.LoadBundle
 * attaches its completion callback. Every access method throws until then, and Unload throws
 * unless BundleManager is doing the unloading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra
{

	public class ResourseBundle : BundleDescriptor
	{
        Dictionary<string, UnityEngine.Object> assetsList;
        Dictionary<Type, object> listByType;


		public ResourseBundle(string url, string name, bool lowPriority)
            : base(url, name, lowPriority)
		{
            assetsList = new Dictionary<string, UnityEngine.Object>(30);
            Environment.ExecuteBeforeUpdate(() => { Loaded(); }, "Resourse Bundle Loaded " + url);
		}

        /// <summary>
        /// A missing asset is cached as null too, so later lookups of that name do not reach
        /// Resources again.
        /// </summary>
        private UnityEngine.Object LoadFromResourse(string assetName)
        {
            if (assetsList.ContainsKey(assetName))
            {
                return assetsList[assetName];
            }
            var asset = Resources.Load("bundles/" + path + "/" + assetName);
            assetsList.Add(assetName, asset);

            return asset;
        }

        /// <summary>
        /// A cached entry of another type comes back as null through the as cast.
        /// </summary>
        private T LoadFromResourse<T>(string assetName) where T : UnityEngine.Object
        {
            if (assetsList.ContainsKey(assetName))
            {
                return assetsList[assetName] as T;
            }

            T asset = Resources.Load<T>("bundles/" + path + "/" + assetName);
            assetsList.Add(assetName, asset);

            return asset;
        }

		public override string[] GetAssetsNames()
		{
            throw new Exception("Not Implemented");
		}


        /// <summary>
        /// Checking loads the asset and caches it as a side effect.
        /// </summary>
        public override bool Contains(string name)
        {
            if (!loaded)
            {
                throw new Exception("Try Contains '" + path + "' until loading complite");
            }

            return LoadFromResourse(name) != null;
        }

        public override void PrewarmLoad()
        {
            if (!loaded)
            {
                throw new Exception("Try prewarm '" + path + "' until loading complite");
            }


            // Loads everything under the bundle folder at once and caches each asset by its own
            // name.
            var assets = Resources.LoadAll("bundles/" + path + "/");
            foreach (var item in assets)
            {
                // An asset with the same name already cached is replaced.
                assetsList[item.name] = item;
            }
        }


        public override T GetObject<T>(string name)
        {
            if (!loaded)
            {
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            }

            // Untyped and typed loads share one cache keyed by name only, so an entry of another
            // type throws the type error. A name once found missing is cached as null, so a second
            // request for it also reports the type error.
            if (assetsList.ContainsKey(name))
            {
                var result = assetsList[name] as T;
                if (result == null)
                {
                    throw new Exception("Object " + name + " type misstake " + path);
                }
                return result;
            }

            T obj = LoadFromResourse<T>(name);

            if (obj == null)
            {
                throw new Exception("Object " + name + " not exists in bundle " + path);
            }
            return obj;
        }




        /// <summary>
        /// Keeps one array per requested type: the first call for a type loads the whole folder,
        /// and later calls return that same array.
        /// </summary>
        public override T[] GetAllObjects<T>()
        {
            
            if (!loaded)
            {
                throw new Exception("Try load object from bundle '" + path + "'->" + name + " until loading complite");
            }
            if (listByType == null)
            {
                listByType = new Dictionary<Type,object>(20);
            }
            else if (listByType.ContainsKey(typeof(T))) 
            {
                return listByType[typeof(T)] as T[];
            }

            T[] result = Resources.LoadAll<T>("bundles/" + path + "/");

            listByType[typeof(T)] = result;

            foreach (T item in result)
            {
                // Names already cached by earlier loads are replaced.
                assetsList[item.name] = item;
            }

            return result;
        }

        /// <summary>
        /// Holds the asset named "_main" once found; if it is missing this stays null, and later
        /// reads return the null cached in assetsList.
        /// </summary>
        UnityEngine.Object _mainAsset = null;
        public override UnityEngine.Object mainAsset
        {
            get
            {
                if (!loaded)
                {
                    throw new Exception("Try get main asset '" + path + "' until loading complite");
                }

                if (_mainAsset != null)
                {
                    return _mainAsset;
                }

                _mainAsset = LoadFromResourse("_main");
                return _mainAsset;
            }
        }


        /// <summary>
        /// Throws unless BundleManager has set unloadAllow. Assets are released only when
        /// unloadDisabled is true, and GameObjects are skipped because Resources.UnloadAsset
        /// accepts only individual assets; the name cache is cleared afterwards.
        /// </summary>
        public override void Unload()
        {
            if (!BundleManager.unloadAllow)
            {
                throw new Exception("Cant't remove used asset bundle");
            }

            if (unloadDisabled)
            {
                foreach (var item in assetsList)
                {
                    var gObj = (item.Value as GameObject);
                    if (gObj != null)
                    {
                    }
                    else
                    {
                        Resources.UnloadAsset(item.Value);
                    }
                }
                assetsList.Clear();
            }
        }



	}

}
