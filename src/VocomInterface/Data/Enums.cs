namespace VocomInterface.Data
{
    /// <summary>
    /// Status of an interface unit.
    /// </summary>
    public enum State
    {
        Unknown = 0,
        NoDevice,
        Idle,
        Ready,
        Busy,
        Error,
        PreConfigOn,
        UploadPackage,
        UpdatePending,
    }

    /// <summary>
    /// Connection protocol of an interface unit.
    /// </summary>
    public enum ConnectionType
    {
        Unknown = 0,
        USB,
        WLAN,
        WLANBlocked,
        WLANRed,
    }

    /// <summary>
    /// Hardware derivative of an interface unit.
    /// </summary>
    public enum Variant
    {
        Unknown = 0,
        Vocom2BT = 1,
        Vocom2S = 2,
        Vocom3WB = 3,
    }

    /// <summary>
    /// Pairing of an interface unit: to this tester, to another one, or to none.
    /// </summary>
    public enum PairingType
    {
        Unknown = 0,
        NotPaired,
        Paired,
        Other,
    }

    /// <summary>
    /// Activation status of the DoIP interface.
    /// </summary>
    public enum DoipStatus
    {
        NotActive = 0,
        Active,
    }

    /// <summary>
    /// Authentication type of a WLAN connection.
    /// </summary>
    public enum WlanAuthType
    {
        Unknown = 0,
        Open,
        WPA2,
    }

    /// <summary>
    /// Encryption type of a WLAN connection.
    /// </summary>
    public enum WlanEncryption
    {
        Unknown = 0,
        None,
        AES,
    }

    /// <summary>
    /// Signal quality of a WLAN connection.
    /// </summary>
    public enum WlanQuality
    {
        Unknown = 0,
        Low,
        Medium,
        High,
    }

    /// <summary>
    /// Quality of the power supply (KL30).
    /// </summary>
    public enum BatteryQuality
    {
        Unknown = 0,
        Low,
        Good,
    }

    /// <summary>
    /// Type of the installed firmware.
    /// </summary>
    public enum FirmwareType
    {
        Unknown = 0,
        FirmwareStandard,
        FirmwareSecure,
    }

    /// <summary>
    /// Type of an installed test firmware.
    /// </summary>
    public enum FirmwareTest
    {
        Unknown = 0,
        Standard,
        Secure,
        SecurePrimesign,
    }

    /// <summary>
    /// Phase of a firmware update.
    /// </summary>
    public enum UpdateState
    {
        None = 0,
        Upload,
        Update,
        Update2,
        Reboot,
        Done,
        Error,
    }
}
