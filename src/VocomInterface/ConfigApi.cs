/*
 * Wraps the native config DLL behind IConfigApi. The constructor loads the library and binds one
 * delegate per export, and each unit method passes the unit's serial number, or null when no end
 * point is given, to its delegate. Every call except SetPairingCheckDisable goes through Call,
 * which returns Unknown without calling when the library is not loaded and otherwise casts the
 * native int. Getters share one path: GetText fills a fresh buffer and hands its text out only on
 * Success, and GetParsed turns that text into a Data object through NativeText.Parse.
 */
namespace VocomInterface
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using VocomInterface.Data;

    /// <summary>
    /// Wrapper of the native config DLL, which addresses a unit by its serial number. Its exports (cdecl, ANSI text,
    /// each returning a <see cref="ConfigApiResult"/>, configurations and status as Name=Value lines named like the Data fields):
    /// <list type="bullet">
    /// <item>int ConfigGetConfiguration / ConfigGetBackupConfiguration / ConfigGetCertificateInformation / ConfigGetDeviceStatus /
    /// ConfigGetCountryCode / ConfigGetAvailableWiFi(const char* serialNumber, char* buffer, int size)</item>
    /// <item>int ConfigSetConfiguration(const char* serialNumber, const char* config, char* errorBuffer, int size)</item>
    /// <item>int ConfigSetCertificate(const char* serialNumber, const char* file, const char* password)</item>
    /// <item>int ConfigPairDevice(const char* serialNumber, const char* hostName), ConfigSetCountryCode(const char* serialNumber, const char* countryCode)</item>
    /// <item>int ConfigSetFactoryDefaults / ConfigUnpairDevice / ConfigReboot / ConfigClearErrorMemory(const char* serialNumber)</item>
    /// <item>int ConfigRunUpdate / ConfigRunUpdate2(const char* serialNumber, const char* package, int (*progress)(const char* text))</item>
    /// <item>int ConfigSetDeviceTime(const char* serialNumber, long long secondsSince1984)</item>
    /// <item>int ConfigSetPairingCheckDisable(int disabled, int* errorCode): 1 on success</item>
    /// </list>
    /// </summary>
    public class ConfigApi : IConfigApi
    {
        /// <summary>
        /// Used for ConfigSetCertificate; the file path and the password are both marshalled as
        /// ANSI strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int CertificateCall(string serialNumber, string file, string password);

        /// <summary>
        /// The return value goes back to the DLL: Update maps the caller's bool answer to 1 for
        /// true and 0 for false.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ProgressCallback(string text);

        /// <summary>
        /// ConfigRunUpdate and ConfigRunUpdate2 share this signature, so one Update helper can
        /// drive either export.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int UpdateCall(string serialNumber, string package, ProgressCallback progress);

        /// <summary>
        /// The seconds are a 64-bit count since Epoch; SetDeviceTime does the conversion.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int TimeCall(string serialNumber, long seconds);

        /// <summary>
        /// No CharSet, because no text crosses this call; the error code comes back through the out
        /// parameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PairingCheckCall(int disabled, out int errorCode);

        /// <summary>
        /// The units count their time in seconds since this epoch.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1984, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Holds the loaded DLL; its Loaded state is checked before every native call in this
        /// class.
        /// </summary>
        private readonly NativeLibrary library;

        /// <summary>
        /// These exports take a serial number and fill a caller-supplied text buffer, whose
        /// capacity is passed as the size.
        /// </summary>
        private readonly NameTextOut getConfiguration, getBackupConfiguration, getCertificateInformation, getDeviceStatus, getCountryCode, getAvailableWiFi;

        /// <summary>
        /// ConfigSetConfiguration takes the serial number and the formatted configuration, and
        /// writes any error text into the buffer.
        /// </summary>
        private readonly NameValueTextOut setConfiguration;

        private readonly CertificateCall setCertificate;

        /// <summary>
        /// These exports take the serial number plus one more string: the host name or the country
        /// code.
        /// </summary>
        private readonly NameValueCall pairDevice, setCountryCode;

        /// <summary>
        /// These exports take only the serial number.
        /// </summary>
        private readonly NameCall setFactoryDefaults, unpairDevice, reboot, clearErrorMemory;

        private readonly UpdateCall runUpdate, runUpdate2;

        private readonly TimeCall setDeviceTime;

        private readonly PairingCheckCall setPairingCheckDisable;

        public bool DllLoaded => library.Loaded;

        /// <summary>
        /// Loads the config DLL at that path.
        /// </summary>
        public ConfigApi(string dll)
        {
            library = new NativeLibrary(dll);
            getConfiguration = library.Bind<NameTextOut>("ConfigGetConfiguration");
            getBackupConfiguration = library.Bind<NameTextOut>("ConfigGetBackupConfiguration");
            getCertificateInformation = library.Bind<NameTextOut>("ConfigGetCertificateInformation");
            getDeviceStatus = library.Bind<NameTextOut>("ConfigGetDeviceStatus");
            getCountryCode = library.Bind<NameTextOut>("ConfigGetCountryCode");
            getAvailableWiFi = library.Bind<NameTextOut>("ConfigGetAvailableWiFi");
            setConfiguration = library.Bind<NameValueTextOut>("ConfigSetConfiguration");
            setCertificate = library.Bind<CertificateCall>("ConfigSetCertificate");
            pairDevice = library.Bind<NameValueCall>("ConfigPairDevice");
            setCountryCode = library.Bind<NameValueCall>("ConfigSetCountryCode");
            setFactoryDefaults = library.Bind<NameCall>("ConfigSetFactoryDefaults");
            unpairDevice = library.Bind<NameCall>("ConfigUnpairDevice");
            reboot = library.Bind<NameCall>("ConfigReboot");
            clearErrorMemory = library.Bind<NameCall>("ConfigClearErrorMemory");
            runUpdate = library.Bind<UpdateCall>("ConfigRunUpdate");
            runUpdate2 = library.Bind<UpdateCall>("ConfigRunUpdate2");
            setDeviceTime = library.Bind<TimeCall>("ConfigSetDeviceTime");
            setPairingCheckDisable = library.Bind<PairingCheckCall>("ConfigSetPairingCheckDisable");
        }

        public ConfigApiResult GetConfiguration(ConnectionItem endPoint, out DeviceConfig deviceConfig)
        {
            return GetParsed(getConfiguration, endPoint, out deviceConfig);
        }

        public ConfigApiResult SetConfiguration(ConnectionItem endPoint, DeviceConfig deviceConfig, out string sharedErrorString)
        {
            // A fresh buffer per call, so error text from an earlier call can't carry over.
            var buffer = NativeLibrary.NewBuffer();
            // A null configuration reaches the DLL as a null pointer; otherwise NativeText.Format
            // turns it into the Name=Value text the DLL reads.
            var result = Call(() => setConfiguration(endPoint?.SerialNumber, deviceConfig == null ? null : NativeText.Format(deviceConfig), buffer, buffer.Capacity));
            // Read back whatever the result, so the DLL's error text is available even when the
            // call failed.
            sharedErrorString = buffer.ToString();
            return result;
        }

        public ConfigApiResult GetBackupConfiguration(ConnectionItem endPoint, out DeviceConfig deviceConfig)
        {
            // Parsed exactly like GetConfiguration; only the export differs.
            return GetParsed(getBackupConfiguration, endPoint, out deviceConfig);
        }

        public ConfigApiResult SetCertificate(ConnectionItem endPoint, string certificateFile, string certificatePassword)
        {
            return Call(() => setCertificate(endPoint?.SerialNumber, certificateFile, certificatePassword));
        }

        public ConfigApiResult GetCertificateInformation(ConnectionItem endPoint, out string certificate)
        {
            return GetText(getCertificateInformation, endPoint, out certificate);
        }

        public ConfigApiResult SetFactoryDefaults(ConnectionItem endPoint)
        {
            return Call(() => setFactoryDefaults(endPoint?.SerialNumber));
        }

        public ConfigApiResult PairDevice(ConnectionItem endPoint, string hostName)
        {
            return Call(() => pairDevice(endPoint?.SerialNumber, hostName));
        }

        public ConfigApiResult UnpairDevice(ConnectionItem endPoint)
        {
            return Call(() => unpairDevice(endPoint?.SerialNumber));
        }

        /// <summary>
        /// RunUpdate and RunUpdate2 both go through Update and differ only in the export they call.
        /// </summary>
        public ConfigApiResult RunUpdate(ConnectionItem endPoint, string package, UpdateProgressCallback callback)
        {
            return Update(runUpdate, endPoint, package, callback);
        }

        public ConfigApiResult RunUpdate2(ConnectionItem endPoint, string package, UpdateProgressCallback callback)
        {
            return Update(runUpdate2, endPoint, package, callback);
        }

        public ConfigApiResult Reboot(ConnectionItem endPoint)
        {
            return Call(() => reboot(endPoint?.SerialNumber));
        }

        public ConfigApiResult GetDeviceStatus(ConnectionItem endPoint, out DeviceStatus deviceStatus)
        {
            // The status text is parsed into a DeviceStatus through the same GetParsed path as the
            // configurations.
            return GetParsed(getDeviceStatus, endPoint, out deviceStatus);
        }

        public ConfigApiResult ClearErrorMemory(ConnectionItem endPoint)
        {
            return Call(() => clearErrorMemory(endPoint?.SerialNumber));
        }

        public ConfigApiResult SetCountryCode(ConnectionItem endPoint, string countryCode)
        {
            return Call(() => setCountryCode(endPoint?.SerialNumber, countryCode));
        }

        public ConfigApiResult GetCountryCode(ConnectionItem endPoint, out string countryCode)
        {
            return GetText(getCountryCode, endPoint, out countryCode);
        }

        public ConfigApiResult SetDeviceTime(ConnectionItem endPoint, DateTime timestamp)
        {
            // Converting to UTC before subtracting the UTC Epoch keeps local times from being
            // shifted by the zone offset. The cast drops fractional seconds: a timestamp one day
            // and 30.7 seconds after Epoch gives 86430, and times before Epoch give negative
            // counts.
            return Call(() => setDeviceTime(endPoint?.SerialNumber, (long)(timestamp.ToUniversalTime() - Epoch).TotalSeconds));
        }

        public ConfigApiResult GetAvailableWiFi(ConnectionItem endPoint, out string wifiName)
        {
            return GetText(getAvailableWiFi, endPoint, out wifiName);
        }

        public bool SetPairingCheckDisable(bool disabled, out int errorCode)
        {
            // Preset so errorCode is defined even when the DLL is not loaded and the export is
            // never called.
            errorCode = -1;
            // The && short-circuits the not-loaded case to false without touching the native
            // function; any non-zero native return counts as success.
            return DllLoaded && setPairingCheckDisable(disabled ? 1 : 0, out errorCode) != 0;
        }

        private ConfigApiResult Update(UpdateCall call, ConnectionItem endPoint, string package, UpdateProgressCallback callback)
        {
            // Adapts the managed bool callback to the native int-returning one: true becomes 1 and
            // false becomes 0.
            ProgressCallback progress = text => callback(text) ? 1 : 0;
            var result = Call(() => call(endPoint?.SerialNumber, package, progress));
            // Keeps the delegate reachable until the native call returns. The DLL holds only a
            // function pointer to it, and without this the garbage collector could reclaim the
            // delegate while the update is still calling back.
            GC.KeepAlive(progress);
            return result;
        }

        private ConfigApiResult GetParsed<T>(NameTextOut call, ConnectionItem endPoint, out T value) where T : class, new()
        {
            var result = GetText(call, endPoint, out var text);
            // Parsing runs only on Success; on any other result value is null, so callers must
            // check the result before using it.
            value = result == ConfigApiResult.Success ? NativeText.Parse<T>(text) : null;
            return result;
        }

        private ConfigApiResult GetText(NameTextOut call, ConnectionItem endPoint, out string text)
        {
            var buffer = NativeLibrary.NewBuffer();
            // A null end point passes a null serial number to the DLL.
            var result = Call(() => call(endPoint?.SerialNumber, buffer, buffer.Capacity));
            // Text is null unless the call succeeded, so partial buffer content from a failed call
            // never reaches the caller.
            text = result == ConfigApiResult.Success ? buffer.ToString() : null;
            return result;
        }

        private ConfigApiResult Call(Func<int> call)
        {
            // When the library is not loaded, the export is never invoked and Unknown comes back.
            // Otherwise the cast is unchecked, so a code outside ConfigApiResult comes through as
            // an unnamed enum value.
            return DllLoaded ? (ConfigApiResult)call() : ConfigApiResult.Unknown;
        }
    }
}
