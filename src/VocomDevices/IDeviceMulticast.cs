/*
 * Declares the read-only device data grouped under multicast: identity, IPv4 and IPv6 settings,
 * pairing and terminal flags, variant, state, connection type, and boot and app image versions.
 */
namespace VocomDevices
{
    using VocomInterface;
    using VocomInterface.Data;

    public interface IDeviceMulticast
    {
        uint UpdateFrequency { get; }

        string SerialNumber { get; }

        /// <summary>
        /// Numeric form, held alongside the string SerialNumber.
        /// </summary>
        int NumericSerialNumber { get; }

        bool IPv4Enable { get; }

        string IPv4Address { get; }

        string IPv4SubnetMask { get; }

        bool IPv4SubnetMaskAvailable { get; }

        bool IPv6Enable { get; }

        string IPv6Address { get; }

        uint IPv6InterfaceIndex { get; }

        string TesterId { get; }

        PairingType PairingState { get; }

        bool Kl15On { get; }

        bool Kl30On { get; }

        /// <summary>
        /// Typed as uint, not System.DateTime.
        /// </summary>
        uint DateTime { get; }

        string Name { get; }

        string Identifier { get; }

        Variant Variant { get; }

        State State { get; }

        ConnectionType ConnectionType { get; }

        string PackageVersion { get; }

        string PackageDate { get; }

        string VersionBootImage { get; }

        string VersionAppImage { get; }

        /// <summary>
        /// Each broken flag pairs with a CurrentImage byte below, one for boot and one for app.
        /// </summary>
        bool UpdateStatusBootIsBroken { get; }

        bool UpdateStatusAppIsBroken { get; }

        byte CurrentImageBoot { get; }

        byte CurrentImageApp { get; }

        string HardwareVersionProduct { get; }

        string WlanMacAddress { get; }
    }
}
