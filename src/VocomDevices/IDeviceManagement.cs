namespace VocomDevices
{
    /// <summary>
    /// Interface and connection flags for a device. SetUpdating is the only member that changes
    /// state through this interface.
    /// </summary>
    public interface IDeviceManagement
    {
        bool IsPreferredDevice { get; }

        bool IsPaired { get; }

        bool HasDoIPInterface { get; }

        bool HasWlanInterface { get; }

        bool IsWLANConnection { get; }

        bool HasUsbInterface { get; }

        bool IsUSBConnection { get; }

        bool CanExecute { get; }

        bool IsReboot { get; }

        bool IsUpdate { get; }

        void SetUpdating(bool isUpdating);

        /// <summary>
        /// Gets a value indicating whether current firmware(s) are "SF2 secure firmware(s)".
        /// </summary>
        bool IsSF2SecureFirmwareInstalled { get; }
    }
}
