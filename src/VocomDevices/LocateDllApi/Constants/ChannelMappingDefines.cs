namespace VocomDevices.LocateDllApi.Constants
{
    using System.Collections.Generic;
    using System.Linq;

    public static class ChannelMappingDefines
    {
        public const uint MinIDInformationBlock = 0x00000001;

        /// <summary>
        /// Device is configured as USB device
        /// </summary>
        public const string DeviceConnectionModeUSB = "USB";

        /// <summary>
        /// Device is configured as WLAN device
        /// </summary>
        public const string DeviceConnectionModeWIRELESS = "WIRELESS";

        /// <summary>
        /// Device connection mode leads to Auto-Detection of USB or WLAN connection mode
        /// </summary>
        public const string DeviceConnectionModeAUTO = "AUTO";

        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceParamTOUGHLIGHT = "TOUGHLIGHT";
        
        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceParamDONGLE = "DONGLE";
        
        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceParamNO = "NO";
        
        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceNameTOUGHLIGHT = "VOCOM II TOUGH AND LIGHT";

        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceNameDONGLE = "VOCOM II DONGLE";

        /// <summary>
        /// Value is linked in Variant.inf
        /// </summary>
        public const string SpecialDeviceNameNO = "UNMAPPED";

        public static readonly string[] DeviceConnectionModes = new string[]
            {
                DeviceConnectionModeUSB,
                DeviceConnectionModeWIRELESS,
                DeviceConnectionModeAUTO,
            };

        public static readonly IDictionary<string, string> SpecialDeviceParams = new Dictionary<string, string>
        {
            { SpecialDeviceParamTOUGHLIGHT, SpecialDeviceNameTOUGHLIGHT },
            { SpecialDeviceParamDONGLE, SpecialDeviceNameDONGLE },
            { SpecialDeviceParamNO, SpecialDeviceNameNO },
        };
        public static bool IsDeviceConnectionMode(string mode) => DeviceConnectionModes.Contains(mode);

        public static bool IsSpecialDeviceParams(string deviceParams) => SpecialDeviceParams.Keys.Contains(deviceParams);

        public static bool IsSpecialDeviceName(string deviceName) => SpecialDeviceParams.Values.Contains(deviceName);

        public static bool IsSpecialDefaultDeviceName(string deviceParams, string deviceName) => IsSpecialDeviceParams(deviceParams) && (SpecialDeviceParams[deviceParams] == deviceName);
    }
}
