namespace VocomInterface.Settings
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// The settings of the Vocom2 units in the registry; each read takes the value there now, or its default.
    /// </summary>
    public static class Vocom2Registry
    {
        /// <summary>
        /// The registry key that holds the settings.
        /// </summary>
        public const string KeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Vocom\Vocom2";

        /// <summary>
        /// The serial number of the unit the user prefers.
        /// </summary>
        public struct PreferredDeviceSetting
        {
            public bool IsSet => SerialNumber != 0;

            public int SerialNumber { get; set; }
        }

        /// <summary>Path of the locate DLL.</summary>
        public static string LocateDll => Convert.ToString(Registry.GetValue(KeyName, nameof(LocateDll), null) ?? "VocomLocate.dll");

        /// <summary>Path of the config DLL.</summary>
        public static string ConfigDll => Convert.ToString(Registry.GetValue(KeyName, nameof(ConfigDll), null) ?? "VocomConfiguration.dll");

        /// <summary>True unless the pairing check is switched off (value 0).</summary>
        public static bool IsPairingCheckEnabled => GetInt("PairingCheck", 1) != 0;

        public static PreferredDeviceSetting PreferredDevice => new PreferredDeviceSetting { SerialNumber = GetInt(nameof(PreferredDevice), 0) };

        /// <summary>Milliseconds between two reads of the unit list.</summary>
        public static int DeviceListUpdateTime => GetInt(nameof(DeviceListUpdateTime), 1000);

        /// <summary>Milliseconds a unit on USB stays listed after its last answer.</summary>
        public static int USBResponseValidTime => GetInt(nameof(USBResponseValidTime), 5000);

        /// <summary>Milliseconds a unit on WLAN stays listed after its last answer.</summary>
        public static int WLANResponseValidTime => GetInt(nameof(WLANResponseValidTime), 15000);

        /// <summary>Milliseconds a pending update hides a busy state.</summary>
        public static int IdleHysteresisTime => GetInt(nameof(IdleHysteresisTime), 3000);

        /// <summary>Milliseconds a rebooting unit is kept while it does not answer.</summary>
        public static int TimeAfterReboot => GetInt(nameof(TimeAfterReboot), 60000);

        private static int GetInt(string name, int defaultValue)
        {
            return int.TryParse(Convert.ToString(Registry.GetValue(KeyName, name, null)), out var value) ? value : defaultValue;
        }
    }
}
