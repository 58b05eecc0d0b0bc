/*
 * Values are stored as invariant-culture strings in two serialized lists and parsed back into the
 * requested type on read. Load builds a fresh profile, fills it from its JSON file when one
 * exists, makes it active and then raises OnProfileLoaded; with no file the profile simply starts
 * empty. Because SetValue writes the whole file at once, callers need not call Save after setting
 * a value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// Per-profile key/value preferences, kept as a file per profile under persistentDataPath/Preferences.
public static class Preference
{
    [Serializable]
    public class Profile
    {
        /// <summary>
        /// keys and values are parallel lists: the value for keys[i] is values[i]. JsonUtility
        /// writes both because they carry SerializeField.
        /// </summary>
        [SerializeField]
        private List<string> keys = new List<string>();
        [SerializeField]
        private List<string> values = new List<string>();

        public Profile(string name)
        {
            Name = name;
        }

        /// <summary>
        /// JsonUtility serializes fields, not properties, so Name is not in the file; Load sets it
        /// from the file name through the constructor instead.
        /// </summary>
        public string Name { get; private set; }

        public bool HasKey(string key)
        {
            return keys.Contains(key);
        }

        /// <summary>
        /// A missing key gives default(T). Enums are parsed by name, other types through
        /// Convert.ChangeType with the invariant culture, so "1.5" read as float gives 1.5 on any
        /// device locale.
        /// </summary>
        public T GetValue<T>(string key)
        {
            int index = keys.IndexOf(key);
            if (index < 0)
            {
                return default(T);
            }
            var type = typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, values[index]);
            }
            return (T)Convert.ChangeType(values[index], type, CultureInfo.InvariantCulture);
        }

        public void SetValue(string key, object value)
        {
            // An enum becomes its member name here, which matches what Enum.Parse in GetValue
            // expects.
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            int index = keys.IndexOf(key);
            if (index < 0)
            {
                keys.Add(key);
                values.Add(text);
            }
            else
            {
                values[index] = text;
            }
            Save(this);
        }
    }

    private static Profile activeProfile;

    public static event GenericEventHandler OnProfileLoaded;

    // Until a profile is loaded, the "default" one is active.
    public static Profile ActiveProfile
    {
        get
        {
            if (activeProfile == null)
            {
                activeProfile = new Profile("default");
            }
            return activeProfile;
        }
    }

    public static void Load(string profileName)
    {
        var profile = new Profile(profileName);
        var path = GetPath(profileName);
        if (File.Exists(path))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), profile);
        }
        activeProfile = profile;

        if (OnProfileLoaded != null)
        {
            OnProfileLoaded();
        }
    }

    public static void Save()
    {
        Save(ActiveProfile);
    }

    // A profile keeps what is set: its file is written at each SetValue.
    private static void Save(Profile profile)
    {
        var path = GetPath(profile.Name);
        // CreateDirectory does nothing when the folder already exists, so only the first save
        // creates Preferences.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonUtility.ToJson(profile));
    }

    private static string GetPath(string profileName)
    {
        return Path.Combine(Path.Combine(Application.persistentDataPath, "Preferences"), profileName + ".json");
    }
}
