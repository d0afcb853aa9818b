using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// A named set of assets loaded from a url (see BundleManager). Subclasses load it and call
    /// Loaded() once; onComplited subscribers are then called with the bundle (a subscriber added
    /// later is called by BundleManager itself). lockCount counts the extra loads BundleManager
    /// has to see unloaded before the bundle really is.
    /// </summary>
    public abstract class BundleDescriptor
    {
        public readonly string name;
        public readonly string path;
        public readonly bool lowPriority;

        public int lockCount;

        /// <summary>
        /// When set, Unload also frees the assets the bundle has handed out.
        /// </summary>
        public bool unloadDisabled;

        public event Action<BundleDescriptor> onComplited;

        protected BundleDescriptor(string url, string name, bool lowPriority)
        {
            this.path = url;
            this.name = name;
            this.lowPriority = lowPriority;
            lockCount = 0;
        }

        public bool loaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Marks the bundle loaded and calls the waiting subscribers once each; an exception in
        /// one is reported and the others still run.
        /// </summary>
        protected void Loaded()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;

            var handlers = onComplited;
            onComplited = null;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<BundleDescriptor> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this);
                }
                catch (Exception ex)
                {
                    DevTools.Report("Bundle process exception. name " + name + " " + ex.Message, "Stack:" + ex.StackTrace, ReportLevel.error);
                }
            }
        }

        public abstract T GetObject<T>(string name) where T : UnityEngine.Object;

        /// <summary>
        /// Like GetObject, but null when the bundle has no such asset (of that type).
        /// </summary>
        public virtual T GetObjectOrNull<T>(string name) where T : UnityEngine.Object
        {
            if (!loaded)
            {
                return null;
            }
            // GetObject loads by the asked type; asking Contains first would cache an untyped
            // load that a typed request could then not use.
            try
            {
                return GetObject<T>(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public abstract T[] GetAllObjects<T>() where T : UnityEngine.Object;

        public abstract bool Contains(string name);

        public abstract string[] GetAssetsNames();

        public abstract void PrewarmLoad();

        public abstract void Unload();

        public abstract UnityEngine.Object mainAsset
        {
            get;
        }

        public override string ToString()
        {
            return "Bundle " + name + " (" + path + ")";
        }
    }
}
