/*
 * Turns a texture id into its localized texture; an empty id gives null without a lookup.
 */
namespace Localization
{
    using System;
    using UnityEngine;

    [Serializable]
    public sealed class TextureID : LocID
    {
        public static explicit operator Texture2D(TextureID id)
        {
            return id.id != string.Empty ? LocalizationManager.GetTexture(id.bundleID, id.id) : null;
        }
    }
}
