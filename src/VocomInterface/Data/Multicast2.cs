namespace VocomInterface.Data
{
    /// <summary>
    /// The list entry of one interface unit; newer units carry their status in it (<see cref="IsMulticast2"/>).
    /// </summary>
    public class Multicast2 : DeviceStatus
    {
        public bool IsMulticast2;
        public string IPv4SubnetMask = string.Empty;
        public bool ErrorState;
        public FirmwareType FirmwareType;
        public FirmwareTest FirmwareTest;
        public bool TpmPresent;
    }
}
