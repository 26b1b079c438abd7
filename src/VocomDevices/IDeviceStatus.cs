/*
 * Declares read-only device status data: hardware versions, terminal and input readings,
 * temperature, DoIP and WLAN state, smart cable details, and SF2 and firmware data.
 */
namespace VocomDevices
{
    using VocomInterface;
    using VocomInterface.Data;

    public interface IDeviceStatus
    {
        bool ContainsDeviceStatus { get; }

        string WlanSignalStrength { get; }

        string HardwareVersionCPU { get; }

        string HardwareVersionVehicle { get; }

        /// <summary>
        /// The readings here are unsigned integers named in millivolts, while IDeviceGui exposes
        /// float members for the same terminals.
        /// </summary>
        uint Kl30mV { get; }

        uint Kl15mV { get; }

        uint OBD8mV { get; }

        uint DigIn3mV { get; }

        int Temperature { get; }

        bool KeyOn { get; }

        bool DigIn1 { get; }

        bool DigIn2 { get; }

        bool DigIn3 { get; }

        bool EOL { get; }

        DoipStatus DoipState { get; }

        string LastUpdate { get; }

        bool SmartCablePresent { get; }

        string SmartCableSoftwareVersion { get; }

        string SmartCableHardwareRevision { get; }

        string SmartCableSerialNumber { get; }

        string SmartCableProductionDate { get; }

        string SmartCablePartNumber { get; }

        string Sf2FirmwareVersion { get; }

        string Sf2FpgaVersion { get; }

        string CurrentSSID { get; }

        WlanAuthType CurrentWlanAuthType { get; }

        WlanEncryption CurrentWlanEncrType { get; }

        WlanQuality CurrentWlanQuality { get; }

        BatteryQuality CurrentVbatQuality { get; }

        bool ContainsMulticast2 { get; }

        /// <summary>
        /// IPv4SubnetMask also appears in IDeviceMulticast, and ErrorState appears in IDeviceGui. A
        /// class that implements both interfaces can satisfy each pair with one public property.
        /// </summary>
        string IPv4SubnetMask { get; }

        bool ErrorState { get; }

        FirmwareType FirmwareType { get; }

        FirmwareTest TestFirmwareType { get; }

        bool TpmPresent { get; }
    }
}
