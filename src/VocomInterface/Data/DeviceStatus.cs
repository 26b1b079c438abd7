namespace VocomInterface.Data
{
    /// <summary>
    /// The status of one interface unit, as the config DLL reports it.
    /// </summary>
    public class DeviceStatus
    {
        public Multicast Multicast = new Multicast();
        public SF2Status StatusInformation = new SF2Status();
        public SF2Static StaticInformation = new SF2Static();
        public SF2Firmware FirmwareInformation = new SF2Firmware();
        public WlanConParams WlanConnectionParams = new WlanConParams();
        public VBatAndWlanQStatus VbatAndWlanQStatus = new VBatAndWlanQStatus();
    }

    /// <summary>
    /// Voltages, temperature and pin levels.
    /// </summary>
    public class SF2Status
    {
        public uint dwKL30;
        public uint dwKL15;
        public uint OBD8;
        public uint DIGIN3;
        public int Temp;
        public bool KeyOn;
        public bool DigIn1;
        public bool DigIn2;
        public bool DigIn3;
        public bool EOL;
        public DoipStatus DoipState;
        public string LastUpdate = string.Empty;
    }

    /// <summary>
    /// The smart cable.
    /// </summary>
    public class SF2Static
    {
        public bool SmartCablePresent;
        public string SmartCableSoftwareVersion = string.Empty;
        public string SmartCableHardwareRevision = string.Empty;
        public string SmartCableSerialNumber = string.Empty;
        public string SmartCableProductionDate = string.Empty;
        public string SmartCablePartNumber = string.Empty;
    }

    /// <summary>
    /// The firmware of the subprocessor.
    /// </summary>
    public class SF2Firmware
    {
        public string Sf2FwVersion = string.Empty;
        public string Sf2FpgaVersion = string.Empty;
    }

    /// <summary>
    /// The current WLAN connection.
    /// </summary>
    public class WlanConParams
    {
        public string WlanSSID = string.Empty;
        public WlanAuthType WlanAuthType;
        public WlanEncryption WlanEncrType;
    }

    /// <summary>
    /// Quality of the power supply and of the WLAN connection.
    /// </summary>
    public class VBatAndWlanQStatus
    {
        public WlanQuality WlanQuality;
        public BatteryQuality VBatQuality;
    }
}
