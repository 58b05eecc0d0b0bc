namespace Localization
{
    using System.Collections.Generic;
    using UnityEngine;

    // The localized content of one locale (the asset is named after the locale): its bundles of entries.
    public class Language : ScriptableObject
    {
        [SerializeField]
        private LocalizationMetadata metadata = new LocalizationMetadata();
        [SerializeField]
        private List<LocalizationBundle> bundles = new List<LocalizationBundle>();

        public LocalizationMetadata Metadata
        {
            get { return metadata; }
        }

        public bool TryGetBundle(string bundleID, out LocalizationBundle bundle)
        {
            bundle = bundles.Find(x => x.name == bundleID);
            return bundle != null;
        }
    }
}
