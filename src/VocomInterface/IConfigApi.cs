/*
 * Declares the operations the config DLL offers on one unit, so callers can work against ConfigApi
 * or another implementation. Each unit operation takes the ConnectionItem that addresses the unit
 * and returns a ConfigApiResult, with any data handed out through out parameters.
 * SetPairingCheckDisable takes no unit and returns a bool plus an error code.
 */
namespace VocomInterface
{
    using System;
    using VocomInterface.Data;

    /// <summary>
    /// The config DLL: drives one interface unit.
    /// </summary>
    public interface IConfigApi
    {
        /// <summary>
        /// Tells whether the native library is loaded; in ConfigApi every call fails while it is
        /// false.
        /// </summary>
        bool DllLoaded { get; }

        ConfigApiResult GetConfiguration(ConnectionItem endPoint, out DeviceConfig deviceConfig);

        /// <summary>
        /// sharedErrorString carries the error text the DLL wrote for the attempted configuration.
        /// </summary>
        ConfigApiResult SetConfiguration(ConnectionItem endPoint, DeviceConfig deviceConfig, out string sharedErrorString);

        ConfigApiResult GetBackupConfiguration(ConnectionItem endPoint, out DeviceConfig deviceConfig);

        ConfigApiResult SetCertificate(ConnectionItem endPoint, string certificateFile, string certificatePassword);

        ConfigApiResult GetCertificateInformation(ConnectionItem endPoint, out string certificate);

        ConfigApiResult SetFactoryDefaults(ConnectionItem endPoint);

        ConfigApiResult PairDevice(ConnectionItem endPoint, string hostName);

        ConfigApiResult UnpairDevice(ConnectionItem endPoint);

        ConfigApiResult RunUpdate(ConnectionItem endPoint, string package, UpdateProgressCallback callback);

        ConfigApiResult RunUpdate2(ConnectionItem endPoint, string package, UpdateProgressCallback callback);

        ConfigApiResult Reboot(ConnectionItem endPoint);

        ConfigApiResult GetDeviceStatus(ConnectionItem endPoint, out DeviceStatus deviceStatus);

        ConfigApiResult ClearErrorMemory(ConnectionItem endPoint);

        ConfigApiResult SetCountryCode(ConnectionItem endPoint, string countryCode);

        ConfigApiResult GetCountryCode(ConnectionItem endPoint, out string countryCode);

        ConfigApiResult SetDeviceTime(ConnectionItem endPoint, DateTime timestamp);

        ConfigApiResult GetAvailableWiFi(ConnectionItem endPoint, out string wifiName);

        bool SetPairingCheckDisable(bool disabled, out int errorCode);
    }
}
