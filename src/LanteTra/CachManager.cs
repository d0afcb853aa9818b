using System;
using System.Collections.Generic;
using UnityEngine;

using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// Cache of the game's sound clips, loaded by group: LoadSoundAsset("race", …) loads the
    /// bundle "sounds/race" (BundleManager name "sounds.race"), and GetSound("race.tire_skid")
    /// answers its clip "tire_skid". Clips are kept until their group is unloaded. A clip of a
    /// group that was not loaded is read directly from the group's place in Resources.
    /// </summary>
    public static class CachManager
    {
        const string bundlePath = "sounds/";
        const string bundlePrefix = "sounds.";

        static Dictionary<string, BundleDescriptor> groups = new Dictionary<string, BundleDescriptor>(10);
        static Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>(100);

        public static void LoadSoundAsset(string group, Action onLoaded)
        {
            BundleManager.Init();
            BundleManager.LoadBundle(bundlePath + group, bundlePrefix + group, bundle =>
            {
                groups[group] = bundle;
                ForgetGroup(group);
                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        }

        public static void UnloadSoundAsset(string group)
        {
            BundleManager.Init();
            // Each LoadSoundAsset locks the bundle once more, so each unload releases one lock;
            // the clips are dropped when the last one goes.
            if (BundleManager.BundleExists(bundlePrefix + group))
            {
                BundleManager.UnloadBundle(bundlePrefix + group);
            }
            if (!BundleManager.BundleExists(bundlePrefix + group))
            {
                groups.Remove(group);
                ForgetGroup(group);
            }
        }

        static void ForgetGroup(string group)
        {
            string prefix = group + ".";
            var names = new List<string>();
            foreach (var name in sounds.Keys)
            {
                if (name.StartsWith(prefix, StringComparison.Ordinal))
                {
                    names.Add(name);
                }
            }
            foreach (var name in names)
            {
                sounds.Remove(name);
            }
        }

        public static bool IsLoaded(string group)
        {
            return groups.ContainsKey(group);
        }

        /// <summary>
        /// The clip "group.name" of a loaded group; null (reported) when the group is not loaded
        /// or has no such clip.
        /// </summary>
        public static AudioClip GetSound(string id)
        {
            AudioClip clip;
            if (sounds.TryGetValue(id, out clip))
            {
                return clip;
            }

            int dot = id.IndexOf('.');
            string group = dot > 0 ? id.Substring(0, dot) : id;
            string name = dot > 0 ? id.Substring(dot + 1) : id;

            BundleDescriptor bundle;
            if (groups.TryGetValue(group, out bundle) && bundle.loaded)
            {
                clip = bundle.GetObjectOrNull<AudioClip>(name);
            }
            else
            {
                // A group nobody loaded (the interface sounds) is read straight from where its
                // resource bundle keeps it.
                clip = UnityEngine.Resources.Load<AudioClip>("bundles/" + bundlePath + group + "/" + name);
            }

            if (clip == null)
            {
                DevTools.Report("Sound '" + id + "' not found", "group " + group, ReportLevel.warning);
            }
            // A missing clip is cached as null too, so it is reported once.
            sounds[id] = clip;
            return clip;
        }
    }
}
