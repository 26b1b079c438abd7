/*
 * Holds one unit's configuration in four public fields with value semantics: Equals compares all
 * four, GetHashCode combines the same four, and Clone copies them field by field.
 */
namespace VocomInterface.Data
{
    using System;

    /// <summary>
    /// The configuration of one interface unit.
    /// </summary>
    public class DeviceConfig : ICloneable, IEquatable<DeviceConfig>
    {
        public string DeviceName = string.Empty;
        public uint UpdateFrequency;
        public bool IPv4Enable;
        public bool IPv6Enable;

        public object Clone()
        {
            // A shallow copy: the only reference field is an immutable string, so changing the
            // copy leaves the original intact.
            return MemberwiseClone();
        }

        public bool Equals(DeviceConfig other)
        {
            return other != null && DeviceName == other.DeviceName && UpdateFrequency == other.UpdateFrequency && IPv4Enable == other.IPv4Enable && IPv6Enable == other.IPv6Enable;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceConfig);
        }

        public override int GetHashCode()
        {
            // Equal configurations always give equal hashes, because the same four fields feed
            // both methods.
            return ((DeviceName?.GetHashCode() ?? 0) * 397) ^ (int)UpdateFrequency ^ (IPv4Enable ? 2 : 0) ^ (IPv6Enable ? 4 : 0);
        }

        public override string ToString()
        {
            return $"DeviceName: <{DeviceName}>, UpdateFrequency: {UpdateFrequency}, IPv4Enable: {IPv4Enable}, IPv6Enable: {IPv6Enable}";
        }
    }
}
