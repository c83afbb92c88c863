/*
 * Stores three user choices in the application's IsolatedStorageSettings: countdown seconds, a
 * flash-mode number and whether sound is on. Each property getter reads its key through
 * GetValueOrDefault and falls back to a constant when the key was never written. Each setter
 * writes through AddOrUpdateValue and then calls Save at once, so every change is persisted as
 * soon as it is set.
 */
using System;
using System.IO.IsolatedStorage;

namespace SelfTimer
{
    public class AppSettings
    {
        // Our isolated storage settings
        IsolatedStorageSettings isolatedStore;

        // The isolated storage key names of our settings
        const string SecondsSettingKeyName = "Seconds";
        const string FlashModeSettingKeyName = "FlashMode";


        const string SoundSettingKeyName = "Sound";

        // Constructor
        public AppSettings()
        {
            // If reading ApplicationSettings throws, the exception is discarded and isolatedStore
            // stays null.
            try
            {
                // Get the settings for this application.
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Updates the in-memory settings only and returns true when it wrote or added the key.
        /// Nothing reaches storage until Save is called.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool result = false;

            // If the key exists
            if (isolatedStore.Contains(Key))
            {
                // If the value has changed
                if (isolatedStore[Key] != value)
                {
                    // Store the new value
                    isolatedStore[Key] = value;
                    result = true;
                }
            }
            else
            {
                // Otherwise create the key.
                isolatedStore.Add(Key, value);
                result = true;
            }

            return result;
        }

        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            // If the key exists, retrieve the value.
            if (isolatedStore.Contains(Key))
            {
                // This cast unboxes, so the stored value must have exactly valueType's type; an
                // int read as bool throws InvalidCastException.
                value = (valueType)isolatedStore[Key];
            }
            // Otherwise, use the default value.
            else
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Writes the whole settings dictionary to isolated storage; each setter calls this right
        /// after its update.
        /// </summary>
        public void Save()
        {
            isolatedStore.Save();
        }

        // Property to get and set a SecondsSetting Setting Key.
        public int SecondsSetting
        {
            get
            {
                return GetValueOrDefault<int>(SecondsSettingKeyName, SecondsSettingDefault);
            }
            set
            {
                AddOrUpdateValue(SecondsSettingKeyName, value);
                Save();
            }
        }

        // Property to get and set a FlashModeSetting Setting Key.
        public int FlashModeSetting
        {
            get
            {
                return GetValueOrDefault<int>(FlashModeSettingKeyName, FlashModeSettingDefault);
            }
            set
            {
                AddOrUpdateValue(FlashModeSettingKeyName, value);
                Save();
            }
        }

        public bool SoundSetting
        {
            get
            {
                return GetValueOrDefault<bool>(SoundSettingKeyName, SoundSettingDefault);
            }
            set
            {
                AddOrUpdateValue(SoundSettingKeyName, value);
                Save();
            }
        }

        // The default value of our SecondsSetting Setting
        const int SecondsSettingDefault = 10;
        /// <summary>
        /// 0 is the value that btn_flash_Click pairs with FlashMode.Auto. The seconds default of 10
        /// is one of the stops in btn_seconds_Click's cycle.
        /// </summary>
        const int FlashModeSettingDefault = 0;

        /// <summary>
        /// Sound is on until the user turns it off.
        /// </summary>
        const bool SoundSettingDefault = true;
    }
}
