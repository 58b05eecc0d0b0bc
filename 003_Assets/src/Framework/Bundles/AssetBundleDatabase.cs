/*
 * A process-wide registry filled by Add and read by type or by descriptor. Descriptors are keyed
 * by reference, since AssetBundleDescriptor does not override equality. Two descriptors with the
 * same name and type are therefore separate entries, and a lookup needs the instance that was
 * added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bundles
{
    public enum AssetBundleType
    {
        Default,
        Localization,
    }

    [Serializable]
    public class AssetBundleDescriptor
    {
        public string name;
        public AssetBundleType type;
    }

    // The loaded asset bundles by descriptor; OnUpdated fires when one is added.
    public static class AssetBundleDatabase
    {
        private static readonly Dictionary<AssetBundleDescriptor, AssetBundle> bundles = new Dictionary<AssetBundleDescriptor, AssetBundle>();

        public static event GenericEventHandler OnUpdated;

        public static void Add(AssetBundleDescriptor descriptor, AssetBundle bundle)
        {
            // Adding the same descriptor again replaces its bundle and still raises OnUpdated.
            bundles[descriptor] = bundle;
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        public static List<AssetBundleDescriptor> GetDescriptorsByType(AssetBundleType type)
        {
            var list = new List<AssetBundleDescriptor>();
            foreach (var descriptor in bundles.Keys)
            {
                if (descriptor.type == type)
                {
                    list.Add(descriptor);
                }
            }
            return list;
        }

        public static AssetBundle GetBundleByDescriptor(AssetBundleDescriptor descriptor)
        {
            AssetBundle bundle;
            bundles.TryGetValue(descriptor, out bundle);
            // An unknown descriptor gives null.
            return bundle;
        }
    }
}
