/*
 * Writes the localized string for a TextID into the sibling TextMeshProUGUI, once in Start and
 * again on any later Localize call.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextLocalization : MonoBehaviour
    {
        public Localization.TextID text = new Localization.TextID();

        // Use this for initialization
        private void Start()
        {
            Localize();
        }

        [Inspector.Inspect]
        public void Localize()
        {
            TextMeshProUGUI tmpComponent = GetComponent<TextMeshProUGUI>();

            // Assigning the TextID to a string property relies on TextID's conversion to string to
            // produce the displayed text.
            tmpComponent.text = text;
        }

        private string ReverseText(string source)
        {
            char[] charArray = new char[source.Length];

            for(int i = 0; i < source.Length; ++i)
            {
                // Index i maps to Length-1-i, so "abc" becomes "cba".
                charArray[(charArray.Length - 1) - i] = source[i];
            }

            return new string(charArray);
        }
    }
}
