/*
 * Checks and normalizes device serial numbers and offers null-tolerant extension checks on Device.
 * NormalizeSerialNumber is the core: every check here except IsNullOrEmpty calls it and treats an
 * empty result as not a device.
 */
namespace VocomDevices.LocateDllApi.Constants
{
    using System;
    using System.Linq;

    /// <summary>
    /// VOCOM specific defines.
    /// </summary>
    public static class VocomDefines
    {
        /// <summary>
        /// Reading the consts declared below is fine here, because consts are compile-time values
        /// and are not affected by static initializer order.
        /// </summary>
        public static readonly string[] SerialNumberPrefixes = new string[] 
        { 
            SerialNumberToughPrefix,
            SerialNumberLightPrefix,
            SerialNumberDonglePrefix,
        };

        public const string SerialNumberToughPrefix = "SN71";
        public const string SerialNumberLightPrefix = "SN72";
        public const string SerialNumberDonglePrefix = "SN73";

        public static bool IsNullOrEmpty(this Device device)
        {
            return string.IsNullOrWhiteSpace(device?.SerialNumber);
        }

        public static bool IsDevice(this Device device)
        {
            return IsDeviceSerialNumber(device?.SerialNumber);
        }

        public static bool IsDeviceSerialNumber(string serialNumber)
        {
            return string.IsNullOrEmpty(NormalizeSerialNumber(serialNumber)) == false;
        }

        /// <summary>
        /// Converts to new SerialNumber Schema.
        /// </summary>
        public static string NormalizeSerialNumber(string serialNumber)
        {
            // Check
            if ((serialNumber?.Length ?? 0) < 7)
            {
                // Null input or input shorter than seven characters is rejected with string.Empty,
                // never with null.
                return string.Empty;
            }

            // Only last 7 characters with digits are checked
            for (var i = serialNumber.Length - 7; i < serialNumber.Length; i++)
            {
                if (char.IsDigit(serialNumber[i]) == false)
                {
                    return string.Empty;
                }
            }

            // Convert
            if (serialNumber.Length == 7)
            {
                // Seven digits get the SN prefix, so 7123456 becomes SN7123456.
                serialNumber = $"SN{serialNumber}";
            }
            else if (serialNumber.Length == 10)
            {
                // Ten characters drop the one at index 2, so SN-7123456 becomes SN7123456.
                serialNumber = serialNumber.Substring(0, 2) + serialNumber.Substring(3);
            }

            // Final check
            if ((serialNumber.Length != 9) || (SerialNumberPrefixes.Any(sn => serialNumber.StartsWith(sn)) == false))
            {
                // Only nine-character results that start with SN71, SN72 or SN73 pass. For
                // example, 1234567 becomes SN1234567 and fails here.
                return string.Empty;
            }

            // Ok
            return serialNumber;
        }

        public static bool IsDongleDeviceSerialNumber(string serialNumber)
        {
            // Rejected input gives string.Empty, so this returns false rather than throwing.
            return NormalizeSerialNumber(serialNumber).StartsWith(SerialNumberDonglePrefix);
        }
    }
}
