/*
 * Matches Devices by SerialNumber, so duplicates can be found by serial.
 */
using System.Collections.Generic;
using VocomDevices.LocateDllApi.Constants;

namespace VocomDevices
{
    /// <summary>
    /// Serial number comparer used for sorting Lists using IEqualityComparer
    /// </summary>
    public class DeviceSerialNumberComparer : IEqualityComparer<Device>
    {
        public bool Equals(Device x, Device y)
        {
            // The same reference, including both null, is equal; an x that
            // VocomDefines.IsNullOrEmpty rejects never matches, and a null y is compared as a null
            // serial.
            return ReferenceEquals(x, y) || (VocomDefines.IsNullOrEmpty(x) ? false : object.Equals(x.SerialNumber, y?.SerialNumber));
        }

        public int GetHashCode(Device device)
        {
            return device?.SerialNumber?.GetHashCode() ?? 0;
        }
    }
}
