/*
 * One localized entry holding either text or a texture, plus metadata, in private Unity-serialized
 * fields hidden from the default inspector. Each constructor fills only one content field. A text
 * pair therefore has a null Texture, and a texture pair has empty Text, until SetText or
 * SetTexture is called.
 */
namespace Localization
{
    using Inspector;
    using System;
    using UnityEngine;

    [Serializable]
    public sealed class LocalizationPair
    {
        [SerializeField, HideInInspector]
        private Texture2D texture;
        [SerializeField, HideInInspector]
        private LocalizationMetadata metadata;
        [Inspect]
        public string Text { get { return text; } }
        [SerializeField, HideInInspector]
        private string text = string.Empty;

        public LocalizationPair(string text, LocalizationMetadata metadata)
        {
            this.text = text;
            this.metadata = metadata;
        }

        public LocalizationPair(Texture2D texture, LocalizationMetadata metadata)
        {
            this.texture = texture;
            this.metadata = metadata;
        }

        public Texture2D Texture
        {
            get { return this.texture; }
        }

        public LocalizationMetadata Metadata
        {
            get { return this.metadata; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }

        public void SetTexture(Texture2D texture)
        {
            this.texture = texture;
        }

        /// <summary>
        /// Returns only the text, so a texture entry converts to an empty string.
        /// </summary>
        public override string ToString()
        {
            return text;
        }
    }
}
