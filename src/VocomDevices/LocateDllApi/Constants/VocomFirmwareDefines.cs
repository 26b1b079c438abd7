/*
 * Classifies firmware versions by SF2 secure prefix and by incompatibility below 3.3.1. It also
 * reads versions from an update zip through FirmwareVersionInfo and swallows any failure.
 */
namespace VocomDevices.LocateDllApi.Constants
{
    using System;
    using System.Linq;
    using VocomInterface;

    public static class VocomFirmwareDefines
    {
        /// <summary>
        /// The trailing dot keeps a version such as 100.2 from matching 10., while 31.2.0 matches.
        /// </summary>
        public static readonly string[] SF2_SECURE_FIRMWARE_VERSIONS = new string[] { "10.", "31.", "32.", "33.", };

        public static bool IsSF2SecureFirmware(string sf2FirmwareVersion) => string.IsNullOrEmpty(sf2FirmwareVersion) ? false : SF2_SECURE_FIRMWARE_VERSIONS.Any(secPrefix => sf2FirmwareVersion.StartsWith(secPrefix));

        /// <summary>
        /// Extracts <see cref="FirmwareVersionInfo"/> and detect a secure/non-secure firmware update package.
        /// </summary>
        public static string ExtractUpdatePackageVersion(string zipFilename, out string sf2FirmwareVersion, out bool isSecureFirmwareUpdatePackage)
        {
            // The outputs are set before the try, so a failure leaves empty strings and false.
            var appFirmwareVersion = string.Empty;
            sf2FirmwareVersion = string.Empty;

            isSecureFirmwareUpdatePackage = false;
            try
            {
                var firmwareVersionInfo = FirmwareVersionInfo.ExtractFirmwareVersionInfoFromZip(zipFilename);
                appFirmwareVersion = firmwareVersionInfo.AppFirmwareVersion;
                sf2FirmwareVersion = firmwareVersionInfo.SF2FirmwareVersion;
                isSecureFirmwareUpdatePackage = firmwareVersionInfo.IsSF2SecureFirmware;
            }
            catch
            {
                // Ignore missing or ill-formatted sources. This is usually no compare issue.
            }

            return appFirmwareVersion;
        }

        public static bool IsIncompatibleFirmwareVersion(string firmwareVersion)
        {
            var isIncompatible = false;

            try
            {
                // An empty value counts as incompatible. For example, 3.3.0 is below 3.3.1, 3.3.1
                // compares equal and passes, and 3.3 has no build part, so it sorts below 3.3.1.
                isIncompatible = string.IsNullOrEmpty(firmwareVersion) || (new Version(firmwareVersion).CompareTo(new Version(3, 3, 1)) < 0);
            }
            catch (Exception)
            {
                // Unparsable text such as 3 or abc throws in the Version constructor and counts as
                // incompatible.
                isIncompatible = true;
            }

            return isIncompatible;
        }
    }
}
