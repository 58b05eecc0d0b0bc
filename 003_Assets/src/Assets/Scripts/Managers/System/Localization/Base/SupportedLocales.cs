/*
 * Asset listing locale names, loaded from Resources or from the localization asset bundle.
 */
using UnityEngine;

namespace Localization
{
    public class SupportedLocales : ScriptableObject
    {
        public string[] locales;
    }
}
