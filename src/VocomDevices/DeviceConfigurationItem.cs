/*
 * Holds one device's configuration values for copying and comparison. Clone builds a new instance
 * with every property copied, with DeviceConfig copied through its own Clone. Equals and
 * GetHashCode use only SerialNumber, WLANCountryCode and DeviceConfig, so items differing just in
 * CanExecute, PairingState or HasDevice count as equal.
 */
using System;
using VocomInterface.Data;

namespace VocomDevices
{
    /// <summary>
    /// This class represents the more imported parameters of the device configuration
    /// </summary>
    public sealed class DeviceConfigurationItem : ICloneable, IEquatable<DeviceConfigurationItem>
    {
        public bool CanExecute { get; set; }

        public string SerialNumber { get; set; } = string.Empty;

        public PairingType PairingState { get; set; } = PairingType.Unknown;

        public bool HasDevice { get; set; }

        public string WLANCountryCode { get; set; } = string.Empty;

        public DeviceConfig DeviceConfig { get; set; }

        /// <summary>
        /// Clones the object
        /// </summary>
        /// <returns>A new clone of the object</returns>
        public object Clone()
        {
            // A null DeviceConfig stays null in the copy because of the null-conditional call.
            return new DeviceConfigurationItem
            {
                SerialNumber = this.SerialNumber,
                CanExecute = this.CanExecute,
                PairingState = this.PairingState,
                HasDevice = this.HasDevice,
                WLANCountryCode = this.WLANCountryCode,
                DeviceConfig = (DeviceConfig)this.DeviceConfig?.Clone()
            };
        }

        public bool Equals(DeviceConfigurationItem other)
        {
            bool ret = true;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals treats two nulls as equal and a single null as unequal, so null fields
            // need no separate check here.
            ret &= object.Equals(this.SerialNumber, other.SerialNumber);
            ret &= object.Equals(this.WLANCountryCode, other.WLANCountryCode);
            ret &= object.Equals(this.DeviceConfig, other.DeviceConfig);

            return ret;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as DeviceConfigurationItem);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal items hash alike; a null
            // field counts as 0, e.g. all three null gives ((0*397)^0)*397^0 = 0.
            int ret = (this.SerialNumber?.GetHashCode() ?? 0);
            ret = (ret * 397) ^ (this.WLANCountryCode?.GetHashCode() ?? 0);
            ret = (ret * 397) ^ (this.DeviceConfig?.GetHashCode() ?? 0);
            return ret;
        }
    }
}
