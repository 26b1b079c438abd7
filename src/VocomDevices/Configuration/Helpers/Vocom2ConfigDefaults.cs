using VocomDevices.LocateDllApi.Constants;
using VocomInterface.Data;

namespace VocomDevices.Configuration.Helpers
{
    /// <summary>
    /// The configuration defaults a unit needs before a firmware update, when its installed package predates them.
    /// </summary>
    public static class Vocom2ConfigDefaults
    {
        /// <summary>
        /// Standard interval of the status reads in milliseconds.
        /// </summary>
        public const uint StandardUpdateFrequency = 250U;

        /// <summary>
        /// True when the installed package is unknown or incompatible (older than 3.3.1).
        /// </summary>
        public static bool IsSetConfigDefaultsRequired(string packageVersion)
        {
            return VocomFirmwareDefines.IsIncompatibleFirmwareVersion(packageVersion);
        }

        /// <summary>
        /// Sets the standard update frequency where none is set; true when the configuration changed.
        /// </summary>
        public static bool SetConfigDefaults(DeviceConfig deviceConfig)
        {
            if (deviceConfig.UpdateFrequency != 0U)
                return false;

            deviceConfig.UpdateFrequency = StandardUpdateFrequency;

            return true;
        }
    }
}
