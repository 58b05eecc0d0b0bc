/*
 * Loads one Language asset and serves its localized text, textures and metadata by bundle ID and
 * entry ID. Start reads the built-in SupportedLocales list and subscribes Load to two events:
 * profile loading and asset bundle updates. Each path ends in Load(string). It searches the
 * localization asset bundle first and Resources second, through a chain of fallback names. The
 * loaded copy lives in static state that every accessor reads. The chosen locale and the
 * TextMeshPro language are kept in the active Preference profile.
 */
namespace Localization
{
    using Bundles;
    using Inspector;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using Utility;

    [AdvancedInspector]
    public class LocalizationManager : Manager<LocalizationManager>
    {
        /// <summary>
        /// Profile key for the locale name. Load(string) writes the last name it tried, and
        /// SaveLocale then overwrites it with the loaded asset's name.
        /// </summary>
        private const string KEY = "LOCALE";
        /// <summary>
        /// Profile key for the TextMeshPro language, saved as its enum name and restored in Load
        /// only when KEY exists.
        /// </summary>
        private const string TMP_KEY = "TMP_LOCALE";

        public const string PATH = "Localization/";
        public const string LOCALES = "SupportedLocales";

        public const string DEFAULT_LANGUAGE = "en";
        public const string DEFAULT_LOCALE = "en_US";
        public static List<string> arabicLanguages = new List<string>() { "ar" };

        public const string TEST_LANGUE = "Polish";
        /// <summary>
        /// Maps display names to codes. The two-letter entries are keyed by SystemLanguage member
        /// names, which Load needs in order to parse the device language. Several names share one
        /// code (three Chinese names map to zh), so a reverse lookup by value returns whichever
        /// matching entry it meets first.
        /// </summary>
        public static readonly Dictionary<string, string> conversionTable = new Dictionary<string, string>()
        {
            { "Chinese", "zh" },
            { "ChineseTraditional", "zh" },
            { "ChineseSimplified", "zh" },
            { "Chinese China", "zh_CN" },
            { "Chinese Taiwan", "zh_Hant_TW" },
            { "Chinese Hong Kong", "zh_Hant_HK" },
            { "Dutch", "nl" },
            { "Dutch NL", "nl_NL" },
            { "English", LocalizationManager.DEFAULT_LANGUAGE },
            { "English United States", LocalizationManager.DEFAULT_LOCALE },
            { "English Australia", "en_AU" },
            { "English Canada", "en_CA" },
            { "English Hong Kong", "en_HK" },
            { "English Malaysia", "en_MY" },
            { "English Singapore", "en_SG" },
            { "English Great Britain", "en_GB" },
            { "French", "fr" },
            { "French France", "fr_FR" },
            { "French Canada", "fr_CA" },
            { "German", "de" },
            { "German Germany", "de_DE" },
            { "Greek", "el" },
            { "Greek Greece", "el_GR" },
            { "Italian", "it" },
            { "Italian Italy", "it_IT" },
            { LocalizationManager.TEST_LANGUE, "pl" },
            { "Polish Poland", "pl_PL" },
            { "Portuguese", "pt" },
            { "Portuguese Brazil", "pt_BR" },
            { "Russian", "ru" },
            { "Russian Russia", "ru_RU" },
            { "Spanish", "es" },
            { "Spanish Spain", "es_ES" },
            { "Spanish Mexico", "es_MX" },
            { "Turkish", "tr" },
            { "Turkish Turkey", "tr_TR" },
        };

        /// <summary>
        /// Final mapping from a short code to a full locale asset name, tried by Load(string) after
        /// the other names fail; for example, es becomes es_MX.
        /// </summary>
        private static readonly Dictionary<string, string> languageCodeTable = new Dictionary<string, string>()
        {
            { LocalizationManager.DEFAULT_LANGUAGE, LocalizationManager.DEFAULT_LOCALE },
            { "fr", "fr_FR" },
            { "es", "es_MX" },
            { "pt", "pt_BR" },
            { "it", "it_IT" },
            { "de", "de_DE" },
            { "zh_Hans", "zh_CN" },
            { "zh_Hant", "zh_Hant_HK" },
            { "zh-Hant_HK", "zh_Hant_HK" },
            { "zh_HK", "zh_Hant_HK" },
            { "zh_TW", "zh_Hant_TW" },
            { "ko", "ko_KR" },
            { "ru", "ru_RU" },
            { "tr", "tr_TR" },
            { "el", "el_GR" },
            { "pl", "pl_PL" },
            { "nl", "nl_NL" },
            { "zh", "zh_CN" },
        };

        [Inspect]
        public SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>
        /// Name of the loaded Language asset, or None when every fallback failed. The field below
        /// holds the instantiated copy that lookups read.
        /// </summary>
        public static string Language { get; private set; }
        private static Language language = null;

        private static SystemLanguage currentSystemLanguage;
        public static SystemLanguage CurrentSystemLanguage
        {
            get { return currentSystemLanguage; }
            set { currentSystemLanguage = value; }
        }


        private static AssetBundle bundle = null;
        public static LocalizationMetadata Metadata
        {
            get { return language == null ? null : language.Metadata; }
        }
        public static bool Loaded { get { return LocalizationManager.language != null; } }

        private static SupportedLocales supported;
        /// <summary>
        /// Returns an empty array rather than null until SupportedLocales has loaded.
        /// </summary>
        public static string[] Locales { get { return supported == null ? new string[0] : supported.locales; } }

        public static event GenericEventHandler OnLocalizationLoaded;

        /// <summary>
        /// Case-insensitive reverse lookup: fr_ca yields French Canada, and an unknown code yields
        /// an empty string.
        /// </summary>
        public static string GetLocaleName(string name)
        {
            foreach (KeyValuePair<string, string> pair in conversionTable)
            {
                if (string.Equals(pair.Value, name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return pair.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Loads a locale on first use. Failures come back as fixed English messages rather than
        /// null. The local bundle is a LocalizationBundle that shadows the static AssetBundle
        /// field.
        /// </summary>
        public static string GetText(string bundleID, string id)
        {
            if (language == null)
            {
                Load();
                if (language == null)
                {
                    return "Language Not Loaded";
                }
            }

            LocalizationBundle bundle;
            if (!language.TryGetBundle(bundleID, out bundle))
            {
                return "Bundle Not Found";
            }

            LocalizationPair pair;
            return bundle.TryGetPair(id, out pair) ? pair.Text : "Text Not Found";
        }

        /// <summary>
        /// Same lookup as GetText, but every failure returns null.
        /// </summary>
        public static Texture2D GetTexture(string bundleID, string id)
        {
            if (language == null)
            {
                Load();
                if (language == null)
                {
                    return null;
                }
            }

            LocalizationBundle bundle;
            if (!language.TryGetBundle(bundleID, out bundle))
            {
                return null;
            }

            LocalizationPair pair;
            return bundle.TryGetPair(id, out pair) ? pair.Texture : null;
        }

        /// <summary>
        /// Unlike GetText and GetTexture, GetBundle and GetMetadata never trigger a load, so they
        /// return null until a Language is in place.
        /// </summary>
        public static LocalizationBundle GetBundle(string bundleID)
        {
            if (language == null)
            {
                return null;
            }

            LocalizationBundle bundle;
            if (language.TryGetBundle(bundleID, out bundle))
            {
                return bundle;
            }
            return null;
        }

        public static LocalizationMetadata GetMetadata(string bundleID, string id)
        {
            LocalizationBundle bundle;
            LocalizationPair pair;
            if (language != null && language.TryGetBundle(bundleID, out bundle) && bundle.TryGetPair(id, out pair))
            {
                return pair.Metadata;
            }
            return null;
        }

        void Start()
        {
            supported = Resources.Load<SupportedLocales>(PATH + LOCALES);

            AssetBundleDatabase.OnUpdated += RetrieveLocalizationBundle;
            Preference.OnProfileLoaded += Load;
        }

        /// <summary>
        /// Takes the device's default Java locale language code, or en when it is null. A code of
        /// two letters or fewer is turned into a display name through conversionTable (fr becomes
        /// French) so Enum.Parse can read it. A code with no entry gives a null name, and the
        /// ArgumentNullException this causes is caught as an ArgumentException, which leaves
        /// Unknown.
        /// </summary>
        private static void Load()
        {
            AndroidJavaObject locale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");
            var languageCode = locale.Call<string>("getLanguage");
            languageCode = languageCode ?? DEFAULT_LANGUAGE;
            var languageName = languageCode.Length <= 2 ? conversionTable.FirstOrDefault(x => x.Value == languageCode).Key : languageCode;
            try
            {
                CurrentSystemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), languageName, true);
            }
            catch (ArgumentException)
            {
                CurrentSystemLanguage = SystemLanguage.Unknown;
            }

            // A saved choice overrides the device code and restores the TextMeshPro language saved
            // with it. Preference.ActiveProfile must be non-null here.
            if (Preference.ActiveProfile.HasKey(LocalizationManager.KEY))
            {
                languageCode = Preference.ActiveProfile.GetValue<string>(KEY);

                var savedTmpLanguage = Preference.ActiveProfile.GetValue<string>(TMP_KEY);
                SystemLanguage tmpLanguage;
                EnumUtility.TryParse(savedTmpLanguage, false, out tmpLanguage);
                TMP_Settings.CurrentSystemLanguage = tmpLanguage;
            }
            // Check chinese
            else if (languageCode == "zh")
            {
                TMP_Settings.CurrentSystemLanguage = SystemLanguage.Chinese;
            }

            Load(languageCode);
            // Persists the asset name that actually loaded and writes the profile to storage.
            SaveLocale();
        }

        /// <summary>
        /// Tries candidate names in order, each in the bundle (when held) and then in Resources
        /// under PATH: the given name, its first two letters lowercased, that short name's
        /// languageCodeTable entry, and finally en. For zh_Hant_TW with no matching assets, the
        /// order is zh_Hant_TW, zh, zh_CN, en. OnLocalizationLoaded is raised on every call, even
        /// when nothing was found.
        /// </summary>
        public static void Load(string name)
        {
            Language locale = null;
            if (bundle != null)
            {
                locale = bundle.LoadAsset(name, typeof(Language)) as Language;
            }

            if (locale == null)
            {
                locale = Resources.Load(PATH + name) as Language;
            }

            if (locale == null && name.Length > 2)
            {
                name = name.Substring(0, 2).ToLower();
                if (bundle != null)
                {
                    locale = bundle.LoadAsset(name, typeof(Language)) as Language;
                }

                if (locale == null)
                {
                    locale = Resources.Load(PATH + name) as Language;
                }
            }

            if (locale == null && languageCodeTable.ContainsKey(name))
            {
                name = languageCodeTable[name];
                if (bundle != null)
                {
                    locale = bundle.LoadAsset(name, typeof(Language)) as Language;
                }

                if (locale == null)
                {
                    locale = Resources.Load(PATH + name) as Language;
                }
            }

            // In this default fallback, name keeps its last candidate, so the profile stores that
            // name rather than en.
            if (locale == null)
            {
                if (bundle != null)
                {
                    locale = bundle.LoadAsset(DEFAULT_LANGUAGE, typeof(Language)) as Language;
                }

                if (locale == null)
                {
                    locale = Resources.Load("Localization/en") as Language;
                }
            }

            if (locale != null)
            {
                Language = locale.name;
                // Instantiate gives a copy, so changes at runtime do not touch the source asset.
                language = Instantiate(locale);
            }
            else
            {
                // The empty Language keeps Loaded true, so GetText reports missing bundles instead
                // of retrying the load on every call.
                language = ScriptableObject.CreateInstance<Language>();
                Language = "None";
            }

            // Not saved to storage here; only the parameterless Load saves, through SaveLocale.
            Preference.ActiveProfile.SetValue(KEY, name);

            if (OnLocalizationLoaded != null)
            {
                OnLocalizationLoaded();
            }
        }

        /// <summary>
        /// Adopts a bundle only when exactly one localization descriptor exists; otherwise any
        /// earlier bundle stays. A held bundle's SupportedLocales replaces the list, and the reload
        /// lets bundle assets take precedence.
        /// </summary>
        private static void RetrieveLocalizationBundle()
        {
            List<AssetBundleDescriptor> list = AssetBundleDatabase.GetDescriptorsByType(AssetBundleType.Localization);
            if (list != null && list.Count == 1)
            {
                bundle = AssetBundleDatabase.GetBundleByDescriptor(list[0]);
            }
            if (bundle != null)
            {
                supported = bundle.LoadAsset(LOCALES, typeof(SupportedLocales)) as SupportedLocales;
            }

            Load();
        }

        public static void SaveLocale()
        {
            Preference.ActiveProfile.SetValue(KEY, Language);
            Preference.ActiveProfile.SetValue(TMP_KEY, TMP_Settings.CurrentSystemLanguage.ToString());
            Preference.Save();
        }
    }
}
