/*
 * Localization ID that becomes its text when converted to a string. An empty id gives temporary
 * plus NO_ID. An empty or NA result gives temporary plus NO_LOC, so a temporary of Play shows as
 * "Play #". Lookup error messages from GetText pass through unchanged.
 */
namespace Localization
{
    using System;
    using UnityEngine;

    [Serializable]
    public sealed class TextID : LocID
    {
        public const string NO_ID = " *";
        public const string NO_LOC = " #";

        public string temporary = string.Empty;

        public static implicit operator string(TextID id)
        {
            return id.ToString();
        }

        public override string ToString()
        {
            if (this.id != string.Empty)
            {
                string text = LocalizationManager.GetText(this.bundleID, this.id);
                return (text == string.Empty || text == "NA") ? (this.temporary + NO_LOC) : text;
            }
            return this.temporary + NO_ID;
        }
    }
}
