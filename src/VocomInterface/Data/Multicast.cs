/*
 * Holds one unit's list entry as plain public fields. Each starts at zero, false, the zero enum
 * value or an empty string, never null.
 */
namespace VocomInterface.Data
{
    /// <summary>
    /// The list entry of one interface unit, as the locate DLL reports it.
    /// </summary>
    public class Multicast
    {
        /// <summary>
        /// ConnectionItem copies this value as the address the config DLL uses for the unit.
        /// </summary>
        public string SerialNumber = string.Empty;
        /// <summary>
        /// The unit's reported update frequency; DeviceConfig carries a field of the same name for
        /// the configured value.
        /// </summary>
        public uint UpdateFrequency;
        public string DeviceName = string.Empty;
        public Variant DeviceVariant;
        public uint DateTime;
        public string DeviceID = string.Empty;
        public State DeviceStatus;
        public ConnectionType ConnectionType;
        public bool IPv4Enable;
        public bool IPv6Enable;
        public string IPv4Address = string.Empty;
        public string IPv6Address = string.Empty;
        public uint IPv6InterfaceIndex;
        /// <summary>
        /// Typed PairingType despite its name, so it distinguishes NotPaired, Paired and Other
        /// rather than holding a bool.
        /// </summary>
        public PairingType IsPaired;
        public string PairedTester = string.Empty;
        public bool UpdateStatusBootIsBroken;
        public bool UpdateStatusAppIsBroken;
        public byte CurrentImageBoot;
        public byte CurrentImageApp;
        public bool Kl15On;
        public bool Kl30On;
        public string PackageVersion = string.Empty;
        public string PackageDate = string.Empty;
        public string VersionBootImage = string.Empty;
        public string VersionAppImage = string.Empty;
        public string WlanSignalStrength = string.Empty;
        public string HardwareVersionCPU = string.Empty;
        public string HardwareVersionVehicle = string.Empty;
        public string HardwareVersionProduct = string.Empty;
        public string WlanMacAddress = string.Empty;
    }
}
