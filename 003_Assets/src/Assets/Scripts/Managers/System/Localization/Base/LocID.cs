/*
 * Serializable base naming one entry in a localization bundle. Its Metadata property looks that
 * entry up, and an empty id yields null without a lookup.
 */
using Inspector;
using System;
using UnityEngine;

namespace Localization
{
    [Serializable]
    public abstract class LocID
    {
        public const string INVALID_ID = "";

        public string id = string.Empty;
        public string bundleID = string.Empty;

        [Inspect, ReadOnly]
        public LocalizationMetadata Metadata
        {
            get { return this.id != string.Empty ? LocalizationManager.GetMetadata(this.bundleID, this.id) : null; }
        }
    }
}
