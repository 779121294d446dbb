/*
 * Keeps settings as string key-value pairs in memory, loaded once by Instance from a text file in
 * the application-data folder and written back by Save. Each line holds a percent-escaped key and
 * value joined by '=', so keys and values may themselves contain '=' or line breaks. Set stores
 * the ToString() of any value and raises a change notification named after the key, which is why
 * boolean settings are compared against "True".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace VelneTra.Model
{
    /// <summary>
    /// The user's settings and variables, persisted in the application-data folder.
    /// </summary>
    public sealed class Setting : BindableObject
    {
        static Setting instance;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelneTra");
        static string FileName => Path.Combine(Folder, "settings.txt");

        public static Setting Instance()
        {
            // Locking on the type makes sure only one instance is created and filled, even with
            // concurrent first calls.
            lock (typeof(Setting))
            {
                if (instance == null)
                {
                    instance = new Setting();
                    // Lines without '=' are skipped. The key ends at the first '=', and a later
                    // line for the same key replaces an earlier one.
                    if (File.Exists(FileName))
                        foreach (string line in File.ReadAllLines(FileName).Where(l => l.Contains('=')))
                            instance.values[Uri.UnescapeDataString(line.Substring(0, line.IndexOf('=')))] = Uri.UnescapeDataString(line.Substring(line.IndexOf('=') + 1));
                    // This stays true until some Save has run, because Save records the Launched
                    // key.
                    instance.Preferences.FirstTimeLaunch = !instance.Contains("Launched");
                }
                return instance;
            }
        }

        public SettingPreferences Preferences { get; } = new SettingPreferences();
        public ObservableCollection<FacebookFriend> FacebookFriendList { get; } = new ObservableCollection<FacebookFriend>();

        public bool ShowFacebookFriendPanel
        {
            get { return Get("ShowFacebookFriendPanel") as string == "True"; }
            set { Set("ShowFacebookFriendPanel", value); }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public object Get(string key)
        {
            lock (values) return values.TryGetValue(key, out string value) ? value : null;
        }

        public void Set(string key, object value)
        {
            lock (values)
            {
                // An unchanged value returns without notifying, as does clearing a key that is
                // already absent. The nested Get takes the same lock again, which Monitor allows.
                if (Get(key) as string == value?.ToString())
                    return;
                if (value == null) values.Remove(key); else values[key] = value.ToString();
            }
            // The notification is raised outside the lock, so handlers that call Get or Set cannot
            // block on it.
            NotifyChange(key);
        }

        public void Save()
        {
            // Set runs before writing so the file records the launch. Only the values dictionary
            // is written; Preferences and FacebookFriendList are not.
            Set("Launched", true);
            Directory.CreateDirectory(Folder);
            lock (values) File.WriteAllLines(FileName, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    public sealed class SettingPreferences
    {
        public bool FirstTimeLaunch { get; set; }
    }
}
