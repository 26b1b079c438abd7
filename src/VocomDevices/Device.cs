using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using VocomInterface;
using VocomInterface.Logging;
using VocomInterface.Data;
using VocomDevices.LocateDllApi.Constants;
using VocomViewModel;
using VocomViewModel.Wpf;

namespace VocomDevices
{
  /// <summary>Holds all information of a single Vocom device</summary>
  public class Device : INotifyPropertyChangedDictionaryImpl, IDevice, IDeviceMulticast, IDeviceStatus, IDeviceManagement, IDeviceGui, IDeviceManagementInt
  {
    /// <summary>Return code if no error has occured</summary>
    private const int ERROR_SUCCESS = 0;

    /// <summary>Will be set to TRUE by the PairingView when the button 'ToPaired01' will be pressed, hold until state will be changed</summary>
    private bool isRedWpa2Checked = false;
    /// <summary>Helper to avoid unnessecary string localizations</summary>
    private string toolTip;

    /// <summary>All [VOCOM2] language resources</summary>
    internal static IDeviceLangResources LangResources { get; set; }

    /// <summary>Used by the DHCP server/when the VOCOM has no IPv6 address by its own, it contains the ConnectionItem this device is behind/should be addressed by</summary>
    public ConnectionItem EndPoint { get; set; }

    /// <summary>
    /// Index-to-LUID and LUID-to-GUID are two separate Windows calls, so the GUID comes from two
    /// steps. Each returns 0 (ERROR_SUCCESS) on success and an error code otherwise.
    /// </summary>
    [DllImport("Iphlpapi.dll", EntryPoint = "ConvertInterfaceIndexToLuid", SetLastError = true)]
    static extern int ConvertInterfaceIndexToLuid(uint interfaceIndex, ref ulong InterfaceLuid);
    [DllImport("Iphlpapi.dll", EntryPoint = "ConvertInterfaceLuidToGuid", SetLastError = true)]
    static extern int ConvertInterfaceLuidToGuid(ref ulong InterfaceLuid, ref System.Guid InterfaceGuid);
    /// <summary>
    /// Maps an interface index to its GUID. The result is 0 only if both steps succeed. Otherwise
    /// it is the code of the first step that failed, and interfaceGuid keeps its default value.
    /// </summary>
    static int ConvertInterfaceIndexToGuid(uint interfaceIndex, out System.Guid interfaceGuid)
    {
      ulong interfaceLuid = 0;
      // The out parameter must be assigned before any return, including the early failure path.
      interfaceGuid = new System.Guid();
      int res = ConvertInterfaceIndexToLuid(interfaceIndex, ref interfaceLuid);
      // The second call needs a valid LUID, so it runs only when the first call succeeded. Without
      // this check the code of the first failure would be overwritten.
      if (res == ERROR_SUCCESS)
        res = ConvertInterfaceLuidToGuid(ref interfaceLuid, ref interfaceGuid);
      return res;
    }

    /// <summary>Create a device that does not 'live' by implicitly setting the 'IsUnknown' flag TRUE and the 'IsShadow' flag FALSE</summary>
    /// <param name="isUnknown">If the unknown flag shall be set (default = FALSE)</param>
    /// <param name="isShadow">If the shadow flag will be set (default = FALSE)</param>
    public Device(bool isUnknown = false, bool isShadow = false) : base(true)
    {
      // IsUnknown and IsShadow are get-only, so this is the only place they can be set. Debug and
      // DebugAll are never set by this constructor, so a device built here logs no property
      // changes.
      IsUnknown = isUnknown;
      IsShadow = isShadow;
      // Clear runs after the flags are set and resets every stored value. It also sets
      // SerialNumber to empty, so NumericSerialNumber is 0 and IsLive is false.
      Clear();
    }

    /// <summary>Creates a central node in the internal dictionaries(s) and fires 'ContainsKey' if the key exists in the dictionaries</summary>
    /// <param name="serialNumberKey">serial number that will be used as a key</param>
    public Device(string serialNumberKey) : base(true)
    {
      // Clear runs before the serial number is set. Otherwise Clear would wipe the serial number
      // again.
      Clear();
      // Null and empty keys both become string.Empty, so the stored serial number is never null.
      SerialNumber = (string.IsNullOrEmpty(serialNumberKey) ? string.Empty : serialNumberKey);
      // This must follow the SerialNumber assignment, because IsLive reads NumericSerialNumber.
      // Debug is get-only and can be set only in a constructor. A non-numeric serial number gives
      // IsLive false, so that device never logs.
      Debug = IsLive && Logger.IsActive(LogLevel.Debug);
      DebugAll = IsLive && Logger.IsActive(LogLevel.DebugAll);
    }

    /// <summary>Create a new device based on the existing device</summary>
    /// <param name="presentDevice">Existing device</param>
    public Device(Device presentDevice) : base(true)
    {
      // Only the stored values are taken over. IsUnknown, IsShadow, Debug and DebugAll stay false.
      // InUse, ValidTime, RebootState, IsUpdate and the red-WPA2 flag keep their defaults. A null
      // source or one without a serial number leaves a cleared device.
      DeepCopy(presentDevice);
    }

    #region Properties Internal

    /// <summary>Serial number (incl. trailing part) of the VOCOM a device</summary>
    public string SerialNumber
    {
      get { return GetValue<string>(); }
      set
      {
        // NumericSerialNumber is derived only when SetValue reports true. The whole string must
        // parse as an int. For example "123456" gives 123456, while "123456A", an empty string or
        // a number above int.MaxValue gives 0, which makes IsLive false.
        if (SetValue(value))
          NumericSerialNumber = (int.TryParse(SerialNumber, out int numberSerialNumber) ? numberSerialNumber : 0);
      }
    }

    /// <summary>Serial number (without trailing part) of the VOCOM a device (will be set automatically by 'SerialNumber')</summary>
    public int NumericSerialNumber { get { return GetValue<int>(); } private set { SetValue(value); } }

    /// <summary>Read device status data from the interface unit every X milliseconds (optional (if not EOS and Vocom2 default = 0), standard = 250 ms)</summary>
    public uint UpdateFrequency { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>Shall be TRUE for the central device that has been set by the 'SetCentralDevice()' method</summary>
    public bool IsPreferredDevice { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Individual name of the Vocom device</summary>
    public string Identifier { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Name of the Vocom device (will be set by user/GUI)</summary>
    public string Name { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Hardware derivative of the interface unit, 1 = Vocom2-BT 'Vocom two' (USB), 2 =  Vocom2-S 'NRP2' (USB-Modem), 3 = Vocom3-WB 'WiVocom' (Wifi-DoIP)</summary>
    public Variant Variant { get { return GetValue<Variant>(); } set { SetValue(value); } }

    /// <summary>The device name of the interface units variant</summary>
    [ControlledBy("Variant")]
    public string VariantName
    {
      get
      {
        // LangResources is static and must be assigned before this getter runs. If it is still
        // null, the first three cases throw.
        switch(Variant)
        {
          case Variant.Vocom2BT: return LangResources.Variant1Naming;
          case Variant.Vocom2S: return LangResources.Variant2Naming;
          case Variant.Vocom3WB: return LangResources.Variant3Naming;
          // Variant.Unknown and any other value yield an empty name instead of a resource lookup.
          default: return string.Empty;
        }
      }
    }

    /// <summary>Time in seconds since 1984 (epoch) determined by the interface unit in last status update</summary>
    public uint DateTime { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>The very time when the device were synced (with 'time sync' set by the 'SetCentralDevice()' method with the time of the PC)</summary>
    public DateTime LastTimeSync { get { return GetValue<DateTime>(); } set { SetValue(value); } }

    /// <summary>Status of the interface unit</summary>
    public State State
    {
      get { return GetValue<State>(); }
      set
      {
        // Everything below runs only when the state really changed. Repeated status reads with the
        // same state neither log nor requery the GUI.
        if (SetValue(value))
        {
          // IsTransient already sees the new state here. Entering any state other than Ready or
          // Busy drops the manual red-WPA2 mark set by the pairing view. It does not drop the
          // Multicast2 part of IsRedWpa2Checked.
          if (IsTransient)
            IsRedWpa2Checked = false;
          // Every real state change is logged, independent of the Debug and DebugAll flags.
          Logger.Debug(string.Format("{0} ----> New device state is: {1}", SerialNumber, value), nameof(State));
          // The setter can run off the UI thread, so the requery is posted to the GUI dispatcher.
          // This lets command CanExecute states such as pairing and reboot follow the new state.
          // BeginInvoke returns before the requery has run.
          GuiDispatcher.Dispatcher.BeginInvoke(new Action(() => { CommandManager.InvalidateRequerySuggested(); }));
        }
      }
    }

    /// <summary>Connection protocol of the interface unit</summary>
    public ConnectionType ConnectionType { get { return GetValue<ConnectionType>(); } set { SetValue(value); } }

    /// <summary>Internal use only - inhibits flickering of 'State'</summary>
    public State HysteresisState { get { return GetValue<State>(); } set { SetValue(value); } }

    /// <summary>Internal use only - inhibits flickering of 'State'</summary>
    public long HysteresisTime { get { return GetValue<long>(); } set { SetValue(value); } }

    /// <summary>Shall be an indicator of a blocked button 'Pair' (different to 'CanExecute')</summary>
    [ControlledBy("State")]
    [ControlledBy("RebootState")]
    [ControlledBy("ConnectionType")]
    [ControlledBy("PairingState")]
    public bool PairingEnabled => ((State == State.Ready) && !IsReboot && (IsUSBConnection || (PairingState != PairingType.Other) || !VocomInterface.Settings.Vocom2Registry.IsPairingCheckEnabled));

    /// <summary>Enabled edit 'Reboot' state button if a device is of the right state </summary>
    [ControlledBy("State")]
    [ControlledBy("CanExecute")]
    [ControlledBy("RebootState")]
    public bool EditRebootEnabled => ((State == State.Ready) && CanExecute && !IsReboot);

    /// <summary>True if a DoIP interface is available</summary>
    [ControlledBy("Variant")]
    public bool HasDoIPInterface => (((Variant == Variant.Vocom2BT) || (Variant == Variant.Vocom2S) || ((Variant == Variant.Vocom3WB) && !string.IsNullOrWhiteSpace(HardwareVersionProduct) && !HardwareVersionProduct.StartsWith("IR14945"))));

    /// <summary>True if a Wlan interface is available</summary>
    [ControlledBy("Variant")]
    public bool HasWlanInterface => ((Variant == Variant.Vocom2BT) || (Variant == Variant.Vocom3WB));
    
    /// <summary>True if currentlconnection type is wifi</summary>
    [ControlledBy("ConnectionType")]
    public bool IsWLANConnection { get => (((ConnectionType == ConnectionType.WLAN) || (ConnectionType == ConnectionType.WLANBlocked) || (ConnectionType == ConnectionType.WLANRed))); }

    /// <summary>True if a USB interface is available</summary>
    [ControlledBy("Variant")]
    public bool HasUsbInterface => ((Variant == Variant.Vocom2BT) || (Variant == Variant.Vocom2S));
    
    /// <summary>True if currentlconnection type is USB</summary>
    [ControlledBy("ConnectionType")]
    public bool IsUSBConnection => ConnectionType == ConnectionType.USB;

    /// <summary>Enable/Disable IPv4 connection for this device</summary>
    public bool IPv4Enable { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Enable/Disable IPv6 connection for this device</summary>
    public bool IPv6Enable { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>A IPv4 IP-Address (as string) the interface unit</summary>
    public string IPv4Address { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>A IPv4 Netmask (as string) the interface unit</summary>
    public string IPv4SubnetMask { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>True if a IPv4SubnetMask can be determined</summary>
    [ControlledBy("ContainsMulticast2")]
    [ControlledBy("IPv4Enable")]
    public bool IPv4SubnetMaskAvailable => (ContainsMulticast2 && IPv4Enable);

    /// <summary>A IPv6 IP-Address (as string) of the interface unit</summary>
    public string IPv6Address { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>IPv6 interface index (network interface) under which the VOCOM is executable</summary>
    public uint IPv6InterfaceIndex
    {
      get { return GetValue<uint>(); }
      set
      {
        // The GUID is recomputed only when the index changes, and every recomputation is a native
        // call. Any non-zero result from the conversion stores Guid.Empty, so a failed lookup
        // never leaves the GUID of a previous index.
        if (SetValue(value))
          IPv6InterfaceGuid = ConvertInterfaceIndexToGuid(value, out System.Guid guid) == ERROR_SUCCESS ? guid : System.Guid.Empty;
      }
    }

    /// <summary>IPv6 interface Guid (network interface) under which the VOCOM is executable (calculated by IPv6InterfaceIndex)</summary>
    public System.Guid IPv6InterfaceGuid { get { return GetValue<System.Guid>(); } private set { SetValue(value); } }

    /// <summary>Microsoft internal naming</summary>
    [ControlledBy("IPv6InterfaceIndex")]
    [Obsolete("Please use 'IPv6InterfaceIndex' instead")]
    public uint IPv6Index { get { return IPv6InterfaceIndex; } set { IPv6InterfaceIndex = value; } }

    /// <summary>The last signal quality of the WLAN connection (in % of 100)</summary>
    public string WlanSignalStrength { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>ID of the tester/user bounded to the VOCOM device the tester/user is currently working with</summary>
    public string TesterId { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Device is paired to Vocom3 only if state is 'Paired' and another hardware interface is available</summary>
    public PairingType PairingState { get { return GetValue<PairingType>(); } set { SetValue(value); } }

    /// <summary>Device is paired (but it is unknown if its a Vocom2 or Vocom3), or not</summary>
    [ControlledBy("PairingState")]
    public bool IsPaired => (PairingState == PairingType.Paired);

    /// <summary>TRUE while the device is paired, has a Wlan interface and is connected via WLAN</summary>
    [ControlledBy("PairingState")]
    [ControlledBy("Variant")]
    [ControlledBy("ConnectionType")]
    public bool IsPaired2 => (IsPaired && HasWlanInterface && IsWLANConnection);

    /// <summary>Enabled execution for the device if SerialNumber is available and if not pairing function is enabled or a paired status was given</summary>
    [ControlledBy("SerialNumber")]
    [ControlledBy("PairingState")]
    [ControlledBy("Variant")]
    [ControlledBy("ConnectionType")]
    public bool CanExecute { get => !string.IsNullOrEmpty(SerialNumber) && ( IsUSBConnection || IsPaired || !IsPairingCheckEnabled || (IsWLANConnection && (PairingState != PairingType.Other))); }

    /// <summary>Firmware(s) of the interface unit - state is broken (TRUE)</summary>
    public bool UpdateStatusBootIsBroken { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Firmware(s) of the interface unit - state is broken (TRUE)</summary>
    public bool UpdateStatusAppIsBroken { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Number of the currently installed image of the interface unit - boot</summary>
    public byte CurrentImageBoot { get { return GetValue<byte>(); } set { SetValue(value); } }

    /// <summary>Number of the currently installed image of the interface unit - app</summary>
    public byte CurrentImageApp { get { return GetValue<byte>(); } set { SetValue(value); } }

    /// <summary>Version of the update package</summary>
    public string PackageVersion { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Date of the update package release</summary>
    public string PackageDate { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Version of the boot image</summary>
    public string VersionBootImage { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Version of the app image</summary>
    public string VersionAppImage { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Obosoleted internal C-API typo</summary>
    [ControlledBy("PackageDate")]
    [Obsolete("Please use 'PackageDate' instead")]
    public string PackageData { get { return PackageDate; } set { PackageDate = value; } }

    /// <summary>Obosoleted internal C-API typo</summary>
    [ControlledBy("VersionBootImage")]
    [Obsolete("Please use 'VersionBootImage' instead")]
    public string VersionBootimage { get { return VersionBootImage; } set { VersionBootImage = value; } }

    /// <summary>Obosoleted internal C-API typo</summary>
    [ControlledBy("VersionAppImage")]
    [Obsolete("Please use 'VersionAppImage' instead")]
    public string VersionAppimage { get { return VersionAppImage; } set { VersionAppImage = value; } }

    /// <summary>Internal Use only - not for release</summary>
    public bool Kl15On { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Internal Use only - not for release</summary>
    public bool Kl30On { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Hardware revision of components of the vocom</summary>
    public string HardwareVersionCPU { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Hardware revision of the vocom itself</summary>
    public string HardwareVersionVehicle { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Hardware revision of the vocom itself</summary>
    public string HardwareVersionProduct { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>The last char of its (string) value</summary>
    [ControlledBy("HardwareVersionProduct")]
    public char HardwareRevisionProduct { get { string hardwareVersionProduct = HardwareVersionProduct; return (!string.IsNullOrWhiteSpace(hardwareVersionProduct) ? hardwareVersionProduct[hardwareVersionProduct.Length - 1] : '\0'); } }

    /// <summary>MAC address of the WLAN module of the vocom</summary>
    public string WlanMacAddress { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>KL30 in mV (fx 24700) of the vehicle the vocom is connected to</summary>
    public uint Kl30mV { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>KL30 in gui format (fx 24.7 V)</summary>
    [ControlledBy("Kl30mV")]
    public float Kl30V { get { return Kl30mV / 1000.0f; } }

    /// <summary>KL15 in mV of the vehicle the vocom is connected to</summary>
    public uint Kl15mV { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>KL15 in gui format (fx 24.7 V)</summary>
    [ControlledBy("Kl15mV")]
    public float Kl15V { get { return Kl15mV / 1000.0f; } }

    /// <summary>OBD8 in mV (fx 14900) of the vehicle the vocom is connected to</summary>
    public uint OBD8mV { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>OBD8 in gui format (fx 14.9 V)</summary>
    [ControlledBy("OBD8mV")]
    public float OBD8V { get { return OBD8mV / 1000.0f; } }

    /// <summary>DigIn3 in mV (fx 0) of the vehicle the vocom is connected to</summary>
    public uint DigIn3mV { get { return GetValue<uint>(); } set { SetValue(value); } }

    /// <summary>DigIn3 in gui format (fx 0 V)</summary>
    [ControlledBy("DigIn3mV")]
    public float DigIn3V { get { return DigIn3mV / 1000.0f; } }

    /// <summary>Temperature of the interface unit in degrees celcius (fx 56)</summary>
    public int Temperature { get { return GetValue<int>(); } set { SetValue(value); } }

    /// <summary>Key on/off from the 'KL15' tension</summary>
    public bool KeyOn { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Status if DigIn1 pin has high/low level </summary>
    public bool DigIn1 { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Status if DigIn2 pin has high/low level</summary>
    public bool DigIn2 { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Status if DigIn3 pin has high/low level</summary>
    public bool DigIn3 { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Status if EOL pin has high/low level</summary>
    public bool EOL { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Activation status of DoIP interface of the device</summary>
    public DoipStatus DoipState { get { return GetValue<DoipStatus>(); } set { SetValue(value); } }

    /// <summary>Last OutputStates update voltage and temperature</summary>
    public string LastUpdate { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Battery voltage</summary>
    [ControlledBy("Kl30mV")]
    public float BatteryVoltage => (Kl30mV >= 1000U ? Kl30V : 0.0f);

    /// <summary>Status if the smart cable is present</summary>
    public bool SmartCablePresent { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Software version of the current smart cable</summary>
    public string SmartCableSoftwareVersion { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Hardware version of the current smart cable</summary>
    public string SmartCableHardwareRevision { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Serial number of the current smart cable</summary>
    public string SmartCableSerialNumber { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Production date of the current smart cable</summary>
    public string SmartCableProductionDate { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Part number of the current smart cable</summary>
    public string SmartCablePartNumber { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Firmware version of the subprocessor along with a date (in hex)</summary>
    public string Sf2FirmwareVersion { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>FPGA version of the subprocessor along with a date (in hex)</summary>
    public string Sf2FpgaVersion { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Information about the Wifi SSID name the interface unit currently connected to</summary>
    public string CurrentSSID { get { return GetValue<string>(); } set { SetValue(value); } }

    /// <summary>Information about the Wifi authentication type the interface unit currently connected to</summary>
    public WlanAuthType CurrentWlanAuthType { get { return GetValue<WlanAuthType>(); } set { SetValue(value); } }

    /// <summary>Information about the Wifi encryption type the interface unit currently connected to</summary>
    public WlanEncryption CurrentWlanEncrType { get { return GetValue<WlanEncryption>(); } set { SetValue(value); } }

    /// <summary>Information about the Wifi signal quality the interface unit currently connected to (rssi level as status in text)</summary>
    public WlanQuality CurrentWlanQuality { get { return GetValue<WlanQuality>(); } set { SetValue(value); } }

    /// <summary>Not full implemented - shall return the quality of the power supply (KL30)</summary>
    public BatteryQuality CurrentVbatQuality { get { return GetValue<BatteryQuality>(); } set { SetValue(value); } }

    /// <summary>Internal use only</summary>
    public bool ErrorState { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Type of the firmware - standard or secure (standard secure means containing the source 'SECURE')</summary>
    public FirmwareType FirmwareType { get { return GetValue<FirmwareType>(); } set { SetValue(value); } }

    /// <summary>Type of test firmware 'secure', 'secure primesign' or 'standard'</summary>
    public FirmwareTest TestFirmwareType { get { return GetValue<FirmwareTest>(); } set { SetValue(value); } }

    /// <summary>True if the interface Unit has a trusted platform module</summary>
    public bool TpmPresent { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>Internal use only</summary>
    public bool IsStandard { get { return GetValue<bool>(); } set { SetValue(value); } }

    #endregion

    #region Properties Public

    /// <summary>True for logging individual device data states</summary>
    private bool Debug { get; } = false;

    /// <summary>True for logging each device operation</summary>
    private bool DebugAll { get; } = false;

    /// <summary>True only for the weird 'unknown' device which represents all paired but missing devices</summary>
    public bool IsUnknown { get; }

    /// <summary>True only for imaginary devices which were created by set_auto_pair or set_allowed_macs</summary>
    public bool IsShadow { get; }

    /// <summary>TRUE when the device has a valid serial number and does not represent an unknown or shadow device, that shall 'live' in list or a collection</summary>
    public bool IsLive => (!IsUnknown && !IsShadow && (NumericSerialNumber != 0));

    /// <summary>Shall be TRUE if the device appears (again) from a timeout, FALSE while no transient state is active (Indicator for a valid timeout calculation)</summary>
    public bool InUse { get; set; } = false;

    /// <summary>Indicator for a valid timeout calculation - will be set only by the status read operation</summary>
    public long ValidTime { get; set; }

    /// <summary>Indicator for a shutdown/reboot/reconnect situation</summary>
    public RebootTypeEnum RebootState { get; set; } = RebootTypeEnum.Unknown;

    /// <summary>Indicator for a shutdown/reboot/reconnect situation</summary>
    public bool IsReboot => ((RebootState == RebootTypeEnum.Instigation) || (RebootState == RebootTypeEnum.Reboot));

    /// <summary>Indicator for a shutdown/reboot/reconnect OR a transient situation</summary>
    public bool IsTransient => (IsReboot || ((State != VocomInterface.Data.State.Ready) && (State != VocomInterface.Data.State.Busy)));

    /// <summary>Internal use only - is not related to any other updates (specialized FWU)</summary>
    public bool IsUpdate { get; private set; }

    /// <summary>Call this to manually modify the 'IsUpdate' flag (inhibits communication to device during that time)</summary>
    /// <param name="isUpdating">The new #IsUpdate flag</param>
    public void SetUpdating(bool isUpdating) { IsUpdate = isUpdating; }

    /// <summary>True for newer devices that are that are able to connect to special WLAN networks that contains no Wpa2 attachment in the SSID name</summary>
    public bool IsRedOnlyWpa2Supported { get => ContainsMulticast2; }

    /// <summary>True when a device manager decided that this device is a slave device which has to connect to special WLAN networks on behalf of the PairingView</summary>
    public bool IsRedWpa2Checked { get => (isRedWpa2Checked || IsRedOnlyWpa2Supported); set => isRedWpa2Checked = value; }

    /// <summary>Prapare a virtual method and member for the extension</summary>
    public Task GetDeviceStatusTask { get; set; } = null;

    /// <summary>True if the two 'Sf2' elements are valid</summary>
    public bool ContainsDeviceStatus { get => (!string.IsNullOrWhiteSpace(Sf2FirmwareVersion) && !string.IsNullOrWhiteSpace(Sf2FpgaVersion)); }

    /// <summary>Internal use only - newer Vocom3 devices (short after Multicast2-Development was finished) keeps this to TRUE</summary>
    public bool ContainsMulticast2 { get { return GetValue<bool>(); } set { SetValue(value); } }

    /// <summary>TRUE if the newer secure firmware is installed</summary>
    public bool IsSF2SecureFirmwareInstalled { get => ((FirmwareType != FirmwareType.Unknown) ? (FirmwareType == FirmwareType.FirmwareSecure) : (ContainsDeviceStatus && VocomFirmwareDefines.IsSF2SecureFirmware(Sf2FirmwareVersion))); }

    #endregion

    /// <summary>Indicator for events, that shall be fired when the connection state has changed</summary>
    [ControlledBy("ConnectionType")]
    public string ConnectionToolTip { get { toolTip = LangResources.ToolTipDeviceConnection + " - " + ConnectionType.ToString(); return toolTip; } }

    /// <summary>Indicator for events, that shall be fired when the device state has changed</summary>
    [ControlledBy("State")]
    public string StateToolTip { get { toolTip = LangResources.ToolTipDeviceState + " - " + State.ToString(); return toolTip; } }

    /// <summary>Indicator for events, that shall be fired when the device pairing has changed</summary>
    [ControlledBy("IsPaired2")]
    [ControlledBy("PairingState")]
    [ControlledBy("Variant")]
    public string PairToolTip { get { toolTip = LangResources.PairingNotInfo; if (HasWlanInterface) toolTip = (IsPaired2 ? LangResources.Paired : ((PairingState == PairingType.Other) ? LangResources.PairingIsOtherInfo : toolTip)); return toolTip; } }

    /// <summary>Creates a duplicate of all internal elements of a presented device to escape lazy evaluations in the data submission tool</summary>
    /// <param name="presentDevice">The source device (typical from within the device manager)</param>
    public void DeepCopy(Device presentDevice)
    {
      // Copying a device onto itself returns at once and fires no notifications.
      if (this == presentDevice)
        return;
      // A source that is null or has no serial number is treated as no device, and this one is
      // reset instead of copied.
      if (presentDevice == null)
        Clear();
      else if (string.IsNullOrEmpty(presentDevice.SerialNumber))
        Clear();
      else
      {
        // EndPoint is assigned as is from the source. It is not a stored value, so Clear does not
        // reset it.
        EndPoint = presentDevice.EndPoint;
        // The serial number is set before State so that the state-change log line names the right
        // device. Setting it also derives NumericSerialNumber.
        SerialNumber = presentDevice.SerialNumber;
        UpdateFrequency = presentDevice.UpdateFrequency;
        IsPreferredDevice = presentDevice.IsPreferredDevice;
        Name = presentDevice.Name;
        Identifier = presentDevice.Identifier;
        Variant = presentDevice.Variant;
        DateTime = presentDevice.DateTime;
        // This assignment goes through the State setter. It can post a GUI requery and clear the
        // red-WPA2 mark, exactly like a live state change.
        State = presentDevice.State;
        ConnectionType = presentDevice.ConnectionType;
        IPv4Enable = presentDevice.IPv4Enable;
        IPv6Enable = presentDevice.IPv6Enable;
        IPv4Address = presentDevice.IPv4Address;
        IPv6Address = presentDevice.IPv6Address;
        WlanSignalStrength = presentDevice.WlanSignalStrength;
        TesterId = presentDevice.TesterId;
        // Only the index is copied, because IPv6InterfaceGuid has a private setter. The GUID is
        // recomputed here by the native lookup.
        IPv6InterfaceIndex = presentDevice.IPv6InterfaceIndex;
        PairingState = presentDevice.PairingState;
        UpdateStatusBootIsBroken = presentDevice.UpdateStatusBootIsBroken;
        UpdateStatusAppIsBroken = presentDevice.UpdateStatusAppIsBroken;
        CurrentImageBoot = presentDevice.CurrentImageBoot;
        CurrentImageApp = presentDevice.CurrentImageApp;
        PackageVersion = presentDevice.PackageVersion;
        PackageDate = presentDevice.PackageDate;
        VersionBootImage = presentDevice.VersionBootImage;
        VersionAppImage = presentDevice.VersionAppImage;
        HardwareVersionCPU = presentDevice.HardwareVersionCPU;
        HardwareVersionVehicle = presentDevice.HardwareVersionVehicle;
        HardwareVersionProduct = presentDevice.HardwareVersionProduct;
        WlanMacAddress = presentDevice.WlanMacAddress;
        Kl15On = presentDevice.Kl15On;
        Kl30On = presentDevice.Kl30On;
        HysteresisState = presentDevice.HysteresisState;
        HysteresisTime = presentDevice.HysteresisTime;
        Kl30mV = presentDevice.Kl30mV;
        Kl15mV = presentDevice.Kl15mV;
        OBD8mV = presentDevice.OBD8mV;
        DigIn3mV = presentDevice.DigIn3mV;
        Temperature = presentDevice.Temperature;
        KeyOn = presentDevice.KeyOn;
        DigIn1 = presentDevice.DigIn1;
        DigIn2 = presentDevice.DigIn2;
        DigIn3 = presentDevice.DigIn3;
        EOL = presentDevice.EOL;
        DoipState = presentDevice.DoipState;
        LastUpdate = presentDevice.LastUpdate;
        SmartCablePresent = presentDevice.SmartCablePresent;
        SmartCableSoftwareVersion = presentDevice.SmartCableSoftwareVersion;
        SmartCableHardwareRevision = presentDevice.SmartCableHardwareRevision;
        SmartCableSerialNumber = presentDevice.SmartCableSerialNumber;
        SmartCableProductionDate = presentDevice.SmartCableProductionDate;
        SmartCablePartNumber = presentDevice.SmartCablePartNumber;
        Sf2FirmwareVersion = presentDevice.Sf2FirmwareVersion;
        Sf2FpgaVersion = presentDevice.Sf2FpgaVersion;
        CurrentSSID = presentDevice.CurrentSSID;
        CurrentWlanAuthType = presentDevice.CurrentWlanAuthType;
        CurrentWlanEncrType = presentDevice.CurrentWlanEncrType;
        CurrentWlanQuality = presentDevice.CurrentWlanQuality;
        CurrentVbatQuality = presentDevice.CurrentVbatQuality;
        // ContainsMulticast2 also decides IsRedOnlyWpa2Supported, IPv4SubnetMaskAvailable and part
        // of IsRedWpa2Checked on the copy.
        ContainsMulticast2 = presentDevice.ContainsMulticast2;
        IPv4SubnetMask = presentDevice.IPv4SubnetMask;
        ErrorState = presentDevice.ErrorState;
        FirmwareType = presentDevice.FirmwareType;
        TestFirmwareType = presentDevice.TestFirmwareType;
        TpmPresent = presentDevice.TpmPresent;
        LastTimeSync = presentDevice.LastTimeSync;
        IsStandard = presentDevice.IsStandard;
      }
    }

    /// <summary>Resets all internal values to a default e.g. to an unkonwn device</summary>
    public void Clear()
    {
      // Setting the serial number to empty also drives NumericSerialNumber to 0, so a cleared
      // device is never live.
      SerialNumber = string.Empty;
      UpdateFrequency = 0U;
      IsPreferredDevice = false;
      Name = string.Empty;
      Identifier = string.Empty;
      Variant = Variant.Unknown;
      DateTime = 0U;
      // Unknown counts as transient, so when this changes the state it also clears the manual
      // red-WPA2 mark and posts a GUI requery.
      State = State.Unknown;
      ConnectionType = ConnectionType.Unknown;
      IPv4Enable = false;
      IPv6Enable = false;
      IPv4Address = string.Empty;
      IPv6Address = string.Empty;
      WlanSignalStrength = string.Empty;
      TesterId = string.Empty;
      // Index 0 goes through the same setter, so the GUID is recomputed whenever the previous
      // index was non-zero.
      IPv6InterfaceIndex = 0U;
      PairingState = PairingType.Unknown;
      UpdateStatusBootIsBroken = false;
      UpdateStatusAppIsBroken = false;
      CurrentImageBoot = 0;
      CurrentImageApp = 0;
      PackageVersion = string.Empty;
      PackageDate = string.Empty;
      VersionBootImage = string.Empty;
      VersionAppImage = string.Empty;
      HardwareVersionCPU = string.Empty;
      HardwareVersionVehicle = string.Empty;
      HardwareVersionProduct = string.Empty;
      WlanMacAddress = string.Empty;
      Kl15On = false;
      Kl30On = false;
      HysteresisState = State.Unknown;
      HysteresisTime = 0L;
      ContainsMulticast2 = false;
      IPv4SubnetMask = string.Empty;
      ErrorState = false;
      FirmwareType = FirmwareType.Unknown;
      TestFirmwareType = FirmwareTest.Unknown;
      TpmPresent = false;
      // MinValue marks a device that has never been time-synced.
      LastTimeSync = System.DateTime.MinValue;
      // These two qualities are reset here and not in ClearDeviceStatus, so a status-only reset
      // keeps them.
      CurrentWlanQuality = WlanQuality.Unknown;
      CurrentVbatQuality = BatteryQuality.Unknown;
      IsStandard = false;
      // The vehicle status is reset last, so a full Clear always includes everything
      // ClearDeviceStatus resets.
      ClearDeviceStatus();
    }

    /// <summary>Resets only the vehicle status to default values e.g. to outdated state</summary>
    public void ClearDeviceStatus()
    {
      // With zero millivolts, Kl30V, Kl15V, OBD8V and DigIn3V read 0.0, and BatteryVoltage reads 0
      // because it requires at least 1000 mV.
      Kl30mV = 0U;
      Kl15mV = 0U;
      OBD8mV = 0U;
      DigIn3mV = 0U;
      // -273 lies below any real reading in degrees Celsius, so it marks "no reading". The first
      // real temperature then always counts as a change.
      Temperature = -273;
      KeyOn = false;
      DigIn1 = false;
      DigIn2 = false;
      DigIn3 = false;
      EOL = false;
      // The DoIP state is reset to NotActive rather than to an unknown value.
      DoipState = DoipStatus.NotActive;
      LastUpdate = string.Empty;
      SmartCablePresent = false;
      SmartCableSoftwareVersion = string.Empty;
      SmartCableHardwareRevision = string.Empty;
      SmartCableSerialNumber = string.Empty;
      SmartCableProductionDate = string.Empty;
      SmartCablePartNumber = string.Empty;
      Sf2FirmwareVersion = string.Empty;
      Sf2FpgaVersion = string.Empty;
      CurrentSSID = string.Empty;
      CurrentWlanAuthType = WlanAuthType.Unknown;
      CurrentWlanEncrType = WlanEncryption.Unknown;
    }

    /// <summary>Determination of all device information that are relevant for any view of the application</summary>
    /// <param name="presentDevice">Target device to determine properties from</param>
    /// <returns>NULL if SerialNumber is different, TRUE if specific value is different and FALSE if no significant changes exist</returns>
    public bool? HasChanged(Device presentDevice)
    {
      // A different serial number means a different device, so the answer is null before any value
      // is compared. presentDevice must not be null.
      if (!SerialNumber.Equals(presentDevice.SerialNumber))
        return null;
      // Only values shown in views are compared, and the first difference returns true.
      // UpdateFrequency, DateTime, WlanSignalStrength, the hysteresis values, LastTimeSync,
      // ErrorState, IsStandard, the two quality values and the voltage readings are not compared
      // here, so differences only in those give false.
      if (!IsPreferredDevice.Equals(presentDevice.IsPreferredDevice))
        return true;
      if (!Name.Equals(presentDevice.Name))
        return true;
      if (!Identifier.Equals(presentDevice.Identifier))
        return true;
      if (Variant != presentDevice.Variant)
        return true;
      if (State != presentDevice.State)
        return true;
      if (ConnectionType != presentDevice.ConnectionType)
        return true;
      if (IPv4Enable != presentDevice.IPv4Enable)
        return true;
      if (IPv6Enable != presentDevice.IPv6Enable)
        return true;
      // These string comparisons call Equals on this device's values. They rely on Clear and the
      // serial-number constructor storing empty strings instead of null.
      if (!IPv4Address.Equals(presentDevice.IPv4Address))
        return true;
      if (!IPv6Address.Equals(presentDevice.IPv6Address))
        return true;
      if (!TesterId.Equals(presentDevice.TesterId))
        return true;
      if (IPv6InterfaceIndex != presentDevice.IPv6InterfaceIndex)
        return true;
      if (PairingState != presentDevice.PairingState)
        return true;
      if (UpdateStatusBootIsBroken != presentDevice.UpdateStatusBootIsBroken)
        return true;
      if (UpdateStatusAppIsBroken != presentDevice.UpdateStatusAppIsBroken)
        return true;
      if (CurrentImageBoot != presentDevice.CurrentImageBoot)
        return true;
      if (CurrentImageApp != presentDevice.CurrentImageApp)
        return true;
      if (!PackageVersion.Equals(presentDevice.PackageVersion))
        return true;
      if (!PackageDate.Equals(presentDevice.PackageDate))
        return true;
      if (!VersionBootImage.Equals(presentDevice.VersionBootImage))
        return true;
      if (!VersionAppImage.Equals(presentDevice.VersionAppImage))
        return true;
      if (!HardwareVersionCPU.Equals(presentDevice.HardwareVersionCPU))
        return true;
      if (!HardwareVersionVehicle.Equals(presentDevice.HardwareVersionVehicle))
        return true;
      if (!HardwareVersionProduct.Equals(presentDevice.HardwareVersionProduct))
        return true;
      if (!WlanMacAddress.Equals(presentDevice.WlanMacAddress))
        return true;
      if (Kl15On != presentDevice.Kl15On)
        return true;
      if (Kl30On != presentDevice.Kl30On)
        return true;
      if (SmartCablePresent != presentDevice.SmartCablePresent)
        return true;
      // From here on, strings are compared with != instead of Equals.
      if (SmartCableSoftwareVersion != presentDevice.SmartCableSoftwareVersion)
        return true;
      if (SmartCableHardwareRevision != presentDevice.SmartCableHardwareRevision)
        return true;
      if (SmartCableSerialNumber != presentDevice.SmartCableSerialNumber)
        return true;
      if (SmartCableProductionDate != presentDevice.SmartCableProductionDate)
        return true;
      if (SmartCablePartNumber != presentDevice.SmartCablePartNumber)
        return true;
      if (Sf2FirmwareVersion != presentDevice.Sf2FirmwareVersion)
        return true;
      if (Sf2FpgaVersion != presentDevice.Sf2FpgaVersion)
        return true;
      if (CurrentSSID != presentDevice.CurrentSSID)
        return true;
      if (CurrentWlanAuthType != presentDevice.CurrentWlanAuthType)
        return true;
      if (CurrentWlanEncrType != presentDevice.CurrentWlanEncrType)
        return true;
      if (ContainsMulticast2 != presentDevice.ContainsMulticast2)
        return true;
      if (IPv4SubnetMask != presentDevice.IPv4SubnetMask)
        return true;
      if (FirmwareType != presentDevice.FirmwareType)
        return true;
      if (TestFirmwareType != presentDevice.TestFirmwareType)
        return true;
      if (TpmPresent != presentDevice.TpmPresent)
        return true;
      return false;
    }

    /// <summary>Determination of all device status information that are relevant for any view of the application</summary>
    /// <param name="presentDevice">Target device to determine properties from</param>
    /// <returns>NULL if SerialNumber is different, TRUE if specific value is different and FALSE if no significant changes exist</returns>
    public bool? HasDynamicDataChanged(Device presentDevice)
    {
      // The serial-number check comes first so that another device yields null, not true from a
      // voltage difference.
      if (!SerialNumber.Equals(presentDevice.SerialNumber))
        return null;
      // The polled status values are compared before the static ones, because they change most
      // often.
      if (Kl30mV != presentDevice.Kl30mV)
        return true;
      if (Kl15mV != presentDevice.Kl15mV)
        return true;
      if (OBD8mV != presentDevice.OBD8mV)
        return true;
      if (DigIn3mV != presentDevice.DigIn3mV)
        return true;
      if (Temperature != presentDevice.Temperature)
        return true;
      if (KeyOn != presentDevice.KeyOn)
        return true;
      if (DigIn1 != presentDevice.DigIn1)
        return true;
      if (DigIn2 != presentDevice.DigIn2)
        return true;
      if (DigIn3 != presentDevice.DigIn3)
        return true;
      if (EOL != presentDevice.EOL)
        return true;
      if (DoipState != presentDevice.DoipState)
        return true;
      // ErrorState is compared only here, not in HasChanged.
      if (ErrorState != presentDevice.ErrorState)
        return true;
      // With no status difference, the static device data decides. HasChanged repeats the serial
      // check, which always passes at this point.
      return HasChanged(presentDevice);
    }

    /// <summary>Method to fire event '[PropertyName]Changed' in controller based on view(s) relevant properties</summary>
    /// <param name="propName">Any additional element name the general sub system dub system has no information about</param>
    public void ForceNotifyPropertyChanged(string propName) { NotifyPropertyChanged(propName); }

    /// <summary>Semi-Private method to fire event 'PropertyChanged' in all interested parties - used only us you know what you do :)</summary>
    /// <param name="args">The new event argument that shall be sent</param>
    protected override void NotifyPropertyChanged(PropertyChangedEventArgs args)
    {
      // DebugAll logs every notification, with old and new values when the event args carry them.
      // Nothing is logged while notifications are suspended.
      if (DebugAll && !IsSuspendedPropertyChanged)
      {
        if (args is PropertyChangedEventArgsEx argsEx)
          Logger.Debug(string.Format("{0} {1} changed: <{2}> -> <{3}>", SerialNumber, args.PropertyName, argsEx.OldValue, argsEx.NewValue), nameof(NotifyPropertyChanged));
        else
          Logger.Debug(SerialNumber + " " + args.PropertyName + " changed.", nameof(NotifyPropertyChanged));
      }
      else if (Debug && !IsSuspendedPropertyChanged)
      {
        // At plain Debug level only events with old and new values are logged, and the frequently
        // polled values in logFilterList are skipped.
        if (args is PropertyChangedEventArgsEx argsEx)
          if (!logFilterList.Any(filter => args.PropertyName == filter))
            Logger.Debug(string.Format("{0} {1} changed: <{2}> -> <{3}>", SerialNumber, args.PropertyName, argsEx.OldValue, argsEx.NewValue), nameof(NotifyPropertyChanged));
      }
      // The event is always passed on to the base class, whether or not anything was logged.
      base.NotifyPropertyChanged(args);
    }

    /// <summary>
    /// Read once when the type is initialised, so CanExecute does not see later changes to this
    /// setting. PairingEnabled reads the setting on every evaluation instead.
    /// </summary>
    private static readonly bool IsPairingCheckEnabled = VocomInterface.Settings.Vocom2Registry.IsPairingCheckEnabled;

    /// <summary>
    /// These values change with almost every status read. Logging them at Debug level would flood
    /// the log.
    /// </summary>
    private static string[] logFilterList = { nameof(DateTime), nameof(LastUpdate), nameof(LastTimeSync), nameof(HysteresisState), nameof(HysteresisTime), nameof(BatteryVoltage), nameof(Kl15mV), nameof(Kl30mV), nameof(OBD8mV), nameof(DigIn3mV) };

    /// <summary>
    /// Only Instigation and Reboot make IsReboot true. Unknown and Timeout count as not rebooting
    /// for PairingEnabled, EditRebootEnabled and IsTransient.
    /// </summary>
    public enum RebootTypeEnum { Unknown = 0, Instigation = 1, Reboot = 2, Timeout = 3 }

    /// <summary>Overriden method for debugging purposes</summary>
    /// <returns>Combination of all elements of the object in one long string</returns>
    public override string ToString()
    {
      // Lists every stored value for logging. Strings are wrapped in angle brackets, so an empty
      // value shows up as "<>" and is not lost in the line.
      return "SerialNumber: " + SerialNumber + ", " +
             string.Format("UpdateFrequency: {0}, ", UpdateFrequency) +
             string.Format("IsPreferredDevice: {0}, ", IsPreferredDevice) +
             "Name: <" + Name + ">, Identifier: <" + Identifier + ">, " +
             string.Format("Variant: {0}, ", Variant) +
             string.Format("DateTime: {0}, ", DateTime) +
             string.Format("State: {0}, ", State) +
             string.Format("ErrorState: {0}, ", ErrorState) +
             string.Format("ConnectionType: {0}, ", ConnectionType) +
             string.Format("IPv4Enable: {0}, ", IPv4Enable) +
             string.Format("IPv6Enable: {0}, ", IPv6Enable) +
             "IPv4Address: <" + IPv4Address + ">, IPv4SubnetMask: <" + IPv4SubnetMask + ">, IPv6Address: <" + IPv6Address + ">, WlanSignalStrength: <" + WlanSignalStrength + ">, TesterId: <" + TesterId + ">, " +
             string.Format("IPv6InterfaceIndex: {0}, ", IPv6InterfaceIndex) +
             string.Format("PairingState: {0}, ", PairingState) +
             string.Format("TpmPresent: {0}, ", TpmPresent) +
             string.Format("FirmwareType: {0}, ", FirmwareType) +
             string.Format("TestFirmwareType: {0}, ", TestFirmwareType) +
             string.Format("UpdateStatusBootIsBroken: {0}, ", UpdateStatusBootIsBroken) +
             string.Format("UpdateStatusAppIsBroken: {0}, ", UpdateStatusAppIsBroken) +
             string.Format("CurrentImageBoot: {0}, ", CurrentImageBoot) +
             string.Format("CurrentImageApp: {0}, ", CurrentImageApp) +
             "PackageVersion: <" + PackageVersion + ">, PackageDate: <" + PackageDate + ">, VersionBootImage: <" + VersionBootImage + ">, VersionAppImage: <" + VersionAppImage + ">, HardwareVersionCPU: <" + HardwareVersionCPU + ">, HardwareVersionVehicle: <" + HardwareVersionVehicle + ">, HardwareVersionProduct: <" + HardwareVersionProduct + ">, WlanMacAddress: <" + WlanMacAddress + ">, " +
             string.Format("Kl15On: {0}, ", Kl15On) +
             string.Format("Kl30On: {0}, ", Kl30On) +
             string.Format("Kl30mV: {0}, ", Kl30mV) +
             string.Format("Kl15mV: {0}, ", Kl15mV) +
             string.Format("OBD8mV: {0}, ", OBD8mV) +
             string.Format("DigIn3mV: {0}, ", DigIn3mV) +
             string.Format("Temperature: {0}, ", Temperature) +
             string.Format("KeyOn: {0}, ", KeyOn) +
             string.Format("DigIn1: {0}, ", DigIn1) +
             string.Format("DigIn2: {0}, ", DigIn2) +
             string.Format("DigIn3: {0}, ", DigIn3) +
             string.Format("EOL: {0}, ", EOL) +
             string.Format("DoipState: {0}, ", DoipState) +
             "LastUpdate: <" + LastUpdate + ">, " +
             string.Format("SmartCablePresent: {0}, ", SmartCablePresent) +
             "SmartCableSoftwareVersion: <" + SmartCableSoftwareVersion + ">, SmartCableHardwareRevision: <" + SmartCableHardwareRevision + ">, SmartCableSerialNumber: <" + SmartCableSerialNumber + ">, SmartCableProductionDate: <" + SmartCableProductionDate + ">, SmartCablePartNumber: <" + SmartCablePartNumber + ">, Sf2FirmwareVersion: <" + Sf2FirmwareVersion + ">, Sf2FpgaVersion: <" + Sf2FpgaVersion + ">, CurrentSSID: <" + CurrentSSID + ">, " +
             string.Format("CurrentWlanAuthType: {0}, ", CurrentWlanAuthType) +
             string.Format("CurrentWlanEncrType: {0}, ", CurrentWlanEncrType) +
             string.Format("CurrentWlanQuality: {0}, ", CurrentWlanQuality) +
             string.Format("CurrentVbatQuality: {0}", CurrentVbatQuality);
    }
  }
}
