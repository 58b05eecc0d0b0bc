/*
 * Looks up localized pairs by id through two parallel lists, where an id's index in ids picks its
 * pair.
 */
namespace Localization
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    // A named group of localized entries (id -> pair) inside a Language.
    [Serializable]
    public sealed class LocalizationBundle
    {
        public string name = string.Empty;
        [SerializeField]
        private List<string> ids = new List<string>();
        [SerializeField]
        private List<LocalizationPair> pairs = new List<LocalizationPair>();

        public bool TryGetPair(string id, out LocalizationPair pair)
        {
            int index = ids.IndexOf(id);
            // A missing id, or one whose index has no pair (such as index 5 with 3 pairs), gives
            // null and false; with duplicate ids the first match wins.
            pair = index >= 0 && index < pairs.Count ? pairs[index] : null;
            return pair != null;
        }
    }
}
