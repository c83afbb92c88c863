/*
 * Stand-in for IsolatedStorageSettings of the Windows Phone 7.1 SDK: a typed dictionary, loaded from
 * settings.txt in the phone's storage folder and written there by Save, so that values and their
 * types survive a restart.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        static IsolatedStorageSettings applicationSettings;

        static string FilePath => Path.Combine(WindowsPhone.Phone.Storage, "settings.txt");

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??= Load();

        public bool Contains(string key) => ContainsKey(key);

        /// <summary>One line a value: key, type and value, tab-separated.</summary>
        public void Save() => File.WriteAllLines(FilePath,
            this.Select(p => p.Key + "\t" + p.Value.GetType().FullName + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            if (File.Exists(FilePath))
                foreach (string[] line in File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
                    settings[line[0]] = Convert.ChangeType(line[2], Type.GetType(line[1]), CultureInfo.InvariantCulture);
            return settings;
        }

        /// <summary>A new start of the app loads the settings again.</summary>
        internal static void Forget() => applicationSettings = null;
    }
}
