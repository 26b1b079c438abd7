/*
 * Keeps a live table of attached devices, keyed by serial number, and forwards per-device
 * configuration, update, reboot and status calls to a native config library. A background worker
 * repeatedly calls UdateDeviceList. Under managedDeviceListLock that method merges the native
 * locate list into mDevices, expires stale entries, applies a busy-state hysteresis and marks the
 * preferred device. It then starts status queries on pool threads, reconciles the selected device,
 * and raises the change events after the lock is released. Per-serial config calls turn the serial
 * into an endpoint through mDevices, and each result passes through LogResult, which picks a log
 * level from the result code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using VocomDevices.LocateDllApi.Constants;

using VocomDevices.Configuration.Helpers;

using VocomInterface;
using VocomInterface.Common;
using VocomInterface.Data;
using VocomInterface.Builder.Config;
using VocomInterface.Logging;
using VocomInterface.Settings;

using VocomViewModel;


namespace VocomDevices
{
    /// <summary>
    /// One instance owns both native libraries, the device table and the current selection; the
    /// worker thread runs only between Start and Stop.
    /// </summary>
    public class Vocom2DeviceGate
    {
        #region variables
        /// <summary>
        /// Raised after an update cycle in which a device was added, removed or reported as changed
        /// by the converter, or in which the device count differed.
        /// </summary>
        public event EventHandler DeviceListChanged;

        /// <summary>
        /// Raised by the public SelectDevice on every call, and by an update cycle when the
        /// selection vanished or its live entry changed.
        /// </summary>
        public event EventHandler DeviceChanged;

        /// <summary>
        /// Raised on the worker thread after each cycle, unless termination was requested during
        /// it; handlers run before the cycle's sleep starts.
        /// </summary>
        public event EventHandler DeviceListUpdateCycleComplete;

        private void NotifyDeviceListChanged()
        {
            DeviceListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyDeviceChanged()
        {
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyDeviceListUpdateCycleComplete()
        {
            DeviceListUpdateCycleComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Guards mDevices, CurrentDevice and the mSelectedDevice copy. Monitor locks are
        /// reentrant, so methods holding it may call SelectDevice or GetDevice.
        /// </summary>
        private readonly object managedDeviceListLock = new object();

        /// <summary>
        /// Guards the native snapshot in deviceList while UpdateDeviceList merges it.
        /// </summary>
        private readonly object nativeDeviceListLock = new object();

        private readonly ILocateApi locateApi;

        /// <summary>
        /// Last list the locate library returned successfully. NativeMulticastToDevice indexes into
        /// it with the loop index from UpdateDeviceList, so both must read the same list.
        /// </summary>
        private List<Multicast2> deviceList = new List<Multicast2>();

        /// <summary>
        /// Mapping entry for the first device number. NativeMulticastToDevice uses it to decide
        /// which device is the default connection, and SetDeviceMappingItem refreshes it when that
        /// section is rewritten.
        /// </summary>
        private InitInformationItem mDefaultItem;

        private readonly IConfigApi configApi;

        private Thread mUpdateDeviceListThread;

        /// <summary>
        /// Checked between the phases of UdateDeviceList and by the worker loop, so a Stop request
        /// ends the cycle early and returns 0.
        /// </summary>
        private bool mUpdateDeviceListTerminate;

        /// <summary>
        /// Single progress tracker shared by every RunDeviceUpdate call; GetDeviceUpdateProgress
        /// reads it.
        /// </summary>
        private readonly UpdateItem updateProgress = new UpdateItem();

        /// <summary>
        /// Static sentinel shared by all instances and compared by reference in IsUnknownDevice;
        /// each constructor overwrites its Name.
        /// </summary>
        private static readonly Device mUnknownDevice = new Device(isUnknown: true, isShadow: false);

        /// <summary>
        /// Holds either the sentinel or mSelectedDevice, never a dictionary entry. The reference
        /// therefore stays stable while its content is refreshed by DeepCopy.
        /// </summary>
        public Device CurrentDevice { get; private set; } = mUnknownDevice;

        public bool IsUnknownDevice => CurrentDevice == mUnknownDevice;

        public Device UnknownDevice => mUnknownDevice;

        /// <summary>
        /// Fixed by the first Start call; a later Start while the worker runs leaves it unchanged.
        /// </summary>
        public bool AutoGetStatus { get; private set; } = true;

        /// <summary>
        /// Sets the static Device.LangResources, which affects every Device. The default item is
        /// resolved through the locate library before configApi is created. If the lookup fails,
        /// the fallback item carries only the SectionID, so its Mode and Object do not mark any
        /// device as default.
        /// </summary>
        public Vocom2DeviceGate(IDeviceLangResources deviceLangResources)
        {
            Device.LangResources = deviceLangResources;

            mUnknownDevice.Name = deviceLangResources.MsgNoDeviceAvailable;

            locateApi = new LocateApi(Vocom2Registry.LocateDll);

            var defaultDeviceNumber = GetDefaultDeviceNumber();
            mDefaultItem = GetDeviceMappingItem(defaultDeviceNumber, out var defaultItem) == LocateApiResult.Success ? defaultItem : new InitInformationItem { SectionID = defaultDeviceNumber };

            Logger.Info($"DefaultItem: {mDefaultItem}", "Vocom2DeviceGate::.ctor");

            configApi = new ConfigApi(Vocom2Registry.ConfigDll);
        }

        #endregion

        #region thread handling

        /// <summary>
        /// Does nothing while a worker thread exists, including its autoGetStatus argument.
        /// </summary>
        public void Start(bool autoGetStatus = true)
        {
            Logger.Debug($"{nameof(Vocom2DeviceGate)}.Start(autoGetStatus: {autoGetStatus})");

            if (mUpdateDeviceListThread == null)
            {
                AutoGetStatus = autoGetStatus;

                mUpdateDeviceListThread = new Thread(UpdateDeviceListThreadWorkHorse);
                // The flag is cleared before the thread starts, so a flag left set by an earlier
                // Stop does not end the new loop at once.
                mUpdateDeviceListTerminate = false;
                mUpdateDeviceListThread.Start();
            }
        }

        /// <summary>
        /// Blocks until the worker finishes its current cycle and its sleep, which can take up to
        /// mDeviceListUpdateTime milliseconds plus the work. The thread field is cleared afterwards
        /// so that Start can create a new worker.
        /// </summary>
        public void Stop()
        {
            Logger.Debug($"{nameof(Vocom2DeviceGate)}.Stop()");

            mUpdateDeviceListTerminate = true;
            mUpdateDeviceListThread?.Join();
            mUpdateDeviceListThread = null;
        }

        /// <summary>
        /// Returns whether the key was found. A missing, null or empty key switches the selection
        /// to the unknown sentinel, and DeviceChanged is still raised.
        /// </summary>
        public bool SelectDevice(string DictionaryKey)
        {
            return SelectDevice(DictionaryKey, notifyDeviceChanged: true);
        }

        private bool SelectDevice(string DictionaryKey, bool notifyDeviceChanged)
        {
            Logger.Debug(DictionaryKey);

            Device device = null;

            lock (managedDeviceListLock)
            {
                if (!string.IsNullOrEmpty(DictionaryKey))
                    mDevices.TryGetValue(DictionaryKey, out device);

                if (device != null)
                {
                    if (CurrentDevice.NumericSerialNumber != device.NumericSerialNumber)
                        Logger.Info(CurrentDevice.SerialNumber + " -> " + device.SerialNumber);

                    // The found entry is copied into the shadow object rather than referenced, so
                    // later cycles change the live entry and only a DeepCopy in UdateDeviceList
                    // carries those changes over.
                    mSelectedDevice.DeepCopy(device);

                    CurrentDevice = mSelectedDevice;
                }
                else
                {
                    Logger.Warning(DictionaryKey + " not found");

                    CurrentDevice = mUnknownDevice;
                }
            }

            // Raised after the lock is released, so handlers may call back into the locking
            // methods.
            if (notifyDeviceChanged)
                NotifyDeviceChanged();

            return device != null;
        }

        #endregion

        #region mDevices implementation

        /// <summary>
        /// Keyed by the serial number taken from the multicast data; entries are added and removed
        /// only inside UpdateDeviceList.
        /// </summary>
        private readonly Dictionary<string, Device> mDevices = new Dictionary<string, Device>();

        private readonly Device mSelectedDevice = new Device(isUnknown: false, isShadow: true);

        /// <summary>
        /// Copies the list, but the Device objects are the live entries that the worker and status
        /// tasks keep mutating.
        /// </summary>
        public List<Device> GetDevices()
        {
            lock (managedDeviceListLock)
            {
                return mDevices.Values.ToList();
            }
        }

        public Device GetPreferredDevice()
        {
            lock (managedDeviceListLock)
            {
                // Returns null when no entry has IsPreferredDevice set, which makes
                // IsPreferredDevicePresent false.
                return mDevices.Values.FirstOrDefault(device => device.IsPreferredDevice);
            }
        }

        public bool IsPreferredDevicePresent => GetPreferredDevice() != null;

        /// <summary>
        /// Runs one full refresh and returns the device count after the merge. It returns 0 when
        /// the locate library is not loaded or when termination is requested at any checkpoint.
        /// </summary>
        public int UdateDeviceList()
        {
            if (!locateApi.DllLoaded)
                return 0;

            var oldCount = 0;
            var deviceListChanged = false;
            var deviceChanged = false;

            lock (managedDeviceListLock)
            {
                oldCount = mDevices.Count;

                deviceChanged = false;
                deviceListChanged = UpdateDeviceList(mDevices);

                // The flag is recomputed from the registry on every cycle, so a change to the
                // preferred device takes effect on the next cycle. When preferredDevice.IsSet is
                // false, every flag is cleared.
                var preferredDevice = Vocom2Registry.PreferredDevice;

                foreach (var device in mDevices.Values)
                    device.IsPreferredDevice = preferredDevice.IsSet && device.NumericSerialNumber == preferredDevice.SerialNumber;
            }

            if (mUpdateDeviceListTerminate)
                return 0;

            var devices = GetDevices();

            // Status is queried when auto status is on, devices exist and more than 1 second has
            // passed, or when any device still lacks status. Example: 3 devices with the last
            // query 1.5 s ago means all are queried. Math.Abs also lets a clock moved backwards
            // pass. The MinValue start makes the first cycle qualify.
            if ((AutoGetStatus && devices.Count > 0 && Math.Abs(DateTime.Now.Subtract(mLastStatusUpdateTime).TotalSeconds) > 1) || devices.Any(device => !device.ContainsDeviceStatus))
            {
                foreach (var device in devices)
                {
                    try
                    {
                        // Devices with ContainsMulticast2 or IsTransient set are skipped, and so
                        // is every device once termination is requested.
                        if (!device.ContainsMulticast2 && !mUpdateDeviceListTerminate && !device.IsTransient)
                        {
                            // Only a task whose Status is Running blocks a new query, so each
                            // device normally has at most one query in progress.
                            if (device.GetDeviceStatusTask?.Status != TaskStatus.Running)
                                device.GetDeviceStatusTask = Task.Run(() => GetDeviceStatus(device));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Stamped even if every device was skipped, so the next timed query waits another
                // second.
                mLastStatusUpdateTime = DateTime.Now;
            }

            if (mUpdateDeviceListTerminate)
                return 0;

            lock (managedDeviceListLock)
            {
                // Finds the live entry matching the current selection, so that the shadow copy can
                // be checked against it.
                mDevices.TryGetValue(CurrentDevice.SerialNumber, out var currentDevice);

                // The selected device left the table, so the selection falls back to the sentinel.
                // Notification is postponed through deviceChanged until the lock is released.
                if (!IsUnknownDevice && currentDevice == null)
                {
                    SelectDevice(null, notifyDeviceChanged: false);
                    deviceChanged = true;
                }
                else
                {
                    // The shadow copy is refreshed only when HasChanged reports a difference,
                    // which avoids redundant DeviceChanged events.
                    if (currentDevice != null && CurrentDevice.HasChanged(currentDevice) == true)
                    {
                        mSelectedDevice.DeepCopy(currentDevice);
                        deviceChanged = true;
                    }

                    // A count that differs from the one taken before the merge also counts as a
                    // list change.
                    if (oldCount != mDevices.Count)
                        deviceListChanged = true;
                }

                oldCount = mDevices.Count;
            }

            if (mUpdateDeviceListTerminate)
                return 0;

            // The list event is raised before the device event, both after the lock is released.
            if (deviceListChanged)
                NotifyDeviceListChanged();

            if (deviceChanged)
                NotifyDeviceChanged();

            return oldCount;
        }

        private DateTime mLastStatusUpdateTime = DateTime.MinValue;

        /// <summary>
        /// Read once when the instance is created; it is the sleep in milliseconds between cycles.
        /// </summary>
        private readonly int mDeviceListUpdateTime = Vocom2Registry.DeviceListUpdateTime;

        /// <summary>
        /// Each cycle lasts its work time plus the fixed sleep, so the effective period exceeds
        /// mDeviceListUpdateTime.
        /// </summary>
        private void UpdateDeviceListThreadWorkHorse()
        {
            while (!mUpdateDeviceListTerminate)
            {
                UdateDeviceList();

                if (!mUpdateDeviceListTerminate)
                    NotifyDeviceListUpdateCycleComplete();

                Thread.Sleep(mDeviceListUpdateTime);
            }
        }

        #endregion

        #region native methods

        /// <summary>
        /// Get default device number.
        /// </summary>
        public uint GetDefaultDeviceNumber()
        {
            var result = GetDeviceNumbers(out var deviceNumbers);

            // Falls back to 1 when the query fails or returns no numbers. Example: numbers {3,5}
            // give 3, and an empty list gives 1.
            return result == LocateApiResult.Success && deviceNumbers.Count > 0 ? deviceNumbers[0] : 1;
        }

        /// <summary>
        /// Get available device numbers.
        /// </summary>
        public LocateApiResult GetDeviceNumbers(out List<uint> deviceNumbers)
        {
            // ConvertList renders the numbers as "3,5", or as "null" when the list was not
            // produced.
            return LogResult(locateApi.GetDeviceNumbers(out deviceNumbers), $"DeviceNumbers: <{ConvertList(deviceNumbers)}>", debug: true);
        }

        /// <summary>
        /// Get device mapping item for specified section ID.
        /// </summary>
        public LocateApiResult GetDeviceMappingItem(uint sectionID, out InitInformationItem infoItem)
        {
            return LogResult(locateApi.GetDeviceInformation(sectionID, out infoItem), $"SectionID: {sectionID}, DeviceInformation: <{ConvertNull(infoItem)}>", debug: true);
        }

        /// <summary>
        /// Set device mapping item for specified item->sectionID.
        /// </summary>
        public LocateApiResult SetDeviceMappingItem(InitInformationItem infoItem)
        {
            // Writes are logged at info level on success, unlike the debug-level reads.
            var result = LogResult(locateApi.SetDeviceInformation(infoItem), $"DefaultItem: <{infoItem}>; Old DefaultItem: <{mDefaultItem}>");

            // When the default section is rewritten, mDefaultItem is reread from the library
            // instead of taking infoItem. If the reread fails, the old value stays.
            if (result == LocateApiResult.Success && infoItem.SectionID == mDefaultItem.SectionID)
                if (locateApi.GetDeviceInformation(mDefaultItem.SectionID, out var defaultItem) == LocateApiResult.Success)
                    mDefaultItem = defaultItem;

            return result;
        }

        /// <summary>
        /// Set the device mapping name for the given device.
        /// </summary>
        public LocateApiResult UpdateDeviceMappingName(string serialNumber, string name)
        {
            // Error is returned for blank inputs, a failed number query or no matching item.
            // Otherwise the result of the last write is returned.
            var result = LocateApiResult.Error;

            if (string.IsNullOrWhiteSpace(serialNumber))
                return result;

            if (string.IsNullOrEmpty(name))
                return result;

            // The serial is normalized so that it compares equal to the form stored in each item's
            // Object.
            serialNumber = VocomDefines.NormalizeSerialNumber(serialNumber);

            if (GetDeviceNumbers(out var deviceNumbers) == LocateApiResult.Success)
            {
                foreach (var deviceNumber in deviceNumbers)
                {
                    // Every mapping item bound to this serial is renamed, not only the first.
                    if (GetDeviceMappingItem(deviceNumber, out var initInformationItem) == LocateApiResult.Success && initInformationItem.Object == serialNumber)
                    {
                        initInformationItem.Name = name;

                        result = SetDeviceMappingItem(initInformationItem);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get log level.
        /// </summary>
        public LocateApiResult GetLogLevel(string logModule, out string logLevel)
        {
            return LogResult(locateApi.GetLogLevel(logModule, out logLevel), $"LogModule: {logModule}, LogLevel: {logLevel}", debug: true);
        }

        /// <summary>
        /// Set log level.
        /// </summary>
        public LocateApiResult SetLogLevel(string logModule, string logLevel)
        {
            return LogResult(locateApi.SetLogLevel(logModule, logLevel), $"LogModule: {logModule}, LogLevel: {logLevel}");
        }

        /// <summary>
        /// Get device configuration.
        /// </summary>
        public ConfigApiResult GetDeviceConfiguration(string SerialNumber, out DeviceConfig deviceConfig)
        {
            // SerialNumberToEndPoint yields null for a serial that is not in the table, and that
            // null is passed on to the config library.
            return LogResult(configApi.GetConfiguration(SerialNumberToEndPoint(SerialNumber), out deviceConfig), $"SerialNumber: {SerialNumber}, DeviceConfig: <{ConvertNull(deviceConfig)}>", debug: true);
        }

        /// <summary>
        /// Set device configuration.
        /// </summary>
        public ConfigApiResult SetDeviceConfiguration(string SerialNumber, DeviceConfig deviceConfig)
        {
            return LogResult(configApi.SetConfiguration(SerialNumberToEndPoint(SerialNumber), deviceConfig, out var sharedErrorString), $"SerialNumber: {SerialNumber}, DeviceConfig: <{deviceConfig}>, ErrorString: <{ConvertNull(sharedErrorString)}>");
        }

        /// <summary>
        /// Returns Success without any call when IsSetConfigDefaultsRequired is false for the
        /// device's PackageVersion; an unknown serial passes a null version. The config is written
        /// back only when the read succeeded, returned a value and SetConfigDefaults reported a
        /// change.
        /// </summary>
        private ConfigApiResult SetConfigDefaults(string SerialNumber)
        {
            var result = ConfigApiResult.Success;

            if (Vocom2ConfigDefaults.IsSetConfigDefaultsRequired(GetDevice(SerialNumber)?.PackageVersion))
            {
                result = GetDeviceConfiguration(SerialNumber, out var deviceConfig);

                if (result == ConfigApiResult.Success && deviceConfig != null && Vocom2ConfigDefaults.SetConfigDefaults(deviceConfig))
                    result = SetDeviceConfiguration(SerialNumber, deviceConfig);
            }

            return result;
        }

        /// <summary>
        /// Get backup device configuration.
        /// </summary>
        public ConfigApiResult GetBackupConfiguration(string SerialNumber, out DeviceConfig deviceConfig)
        {
            return LogResult(configApi.GetBackupConfiguration(SerialNumberToEndPoint(SerialNumber), out deviceConfig), $"SerialNumber: {SerialNumber}, DeviceConfig: <{ConvertNull(deviceConfig)}>", debug: true);
        }

        /// <summary>
        /// Set device certificate.
        /// </summary>
        public ConfigApiResult SetCertificate(string SerialNumber, string CertificateFile, string CertificatePassword)
        {
            return LogResult(configApi.SetCertificate(SerialNumberToEndPoint(SerialNumber), CertificateFile, CertificatePassword), $"SerialNumber: {SerialNumber}, CertificateFile: <{CertificateFile}>", debug: true);
        }

        /// <summary>
        /// Get device certificate.
        /// </summary>
        public ConfigApiResult GetCertificateInformation(string SerialNumber, out string Certificate)
        {
            var result = LogResult(configApi.GetCertificateInformation(SerialNumberToEndPoint(SerialNumber), out Certificate), $"SerialNumber: {SerialNumber}, Certificate: <{ConvertNull(Certificate)}>", debug: true);

            // A missing certificate is reported as Success, so callers cannot tell it from a read
            // that returned a certificate.
            if (result == ConfigApiResult.NoCertificate)
                result = ConfigApiResult.Success;

            return result;
        }

        /// <summary>
        /// Set device factory defaults.
        /// </summary>
        public ConfigApiResult SetFactoryDefaults(string SerialNumber)
        {
            return LogResult(configApi.SetFactoryDefaults(SerialNumberToEndPoint(SerialNumber)), $"SerialNumber: {SerialNumber}");
        }

        /// <summary>
        /// Pair device.
        /// </summary>
        public ConfigApiResult PairDevice(string SerialNumber, string HostName)
        {
            return LogResult(configApi.PairDevice(SerialNumberToEndPoint(SerialNumber), HostName), $"SerialNumber: {SerialNumber}, HostName: <{HostName}>");
        }

        /// <summary>
        /// Unpair device.
        /// </summary>
        public ConfigApiResult UnpairDevice(string SerialNumber)
        {
            return LogResult(configApi.UnpairDevice(SerialNumberToEndPoint(SerialNumber)), $"SerialNumber: {SerialNumber}");
        }

        /// <summary>
        /// Run device update.
        /// </summary>
        public ConfigApiResult RunDeviceUpdate(string SerialNumber, string Package)
        {
            // The update starts only after the default-config preparation succeeds; otherwise the
            // preparation result is returned.
            var prepareResult = SetConfigDefaults(SerialNumber);

            if (prepareResult == ConfigApiResult.Success)
            {
                Logger.Info($"SerialNumber: {SerialNumber}, Package: <{Package}>, Starting device update...");
                // The shared tracker is attached to this serial before RunUpdate, so that the
                // callback and GetDeviceUpdateProgress refer to it.
                updateProgress.Attach(SerialNumber);
                return LogResult(configApi.RunUpdate(SerialNumberToEndPoint(SerialNumber), Package, updateProgress.UpdateCallback), $"SerialNumber: {SerialNumber}, Package: <{Package}>");
            }

            return prepareResult;
        }

        /// <summary>
        /// Run device update2.
        /// </summary>
        public ConfigApiResult RunDeviceUpdate2(string SerialNumber, string Package, UpdateItem2 updateProgress2)
        {
            var prepareResult = SetConfigDefaults(SerialNumber);

            if (prepareResult == ConfigApiResult.Success)
            {
                Logger.Info($"SerialNumber: {SerialNumber}, Package: <{Package}>, Starting device update...");
                // Each SetUpdating call looks the device up again; if the device has left the
                // table at that point, the flag change is skipped.
                GetDevice(SerialNumber)?.SetUpdating(true);
                updateProgress2.Attach(SerialNumber);
                var result = LogResult(configApi.RunUpdate2(SerialNumberToEndPoint(SerialNumber), Package, updateProgress2.UpdateCallback), $"SerialNumber: {SerialNumber}, Package: <{Package}>");
                GetDevice(SerialNumber)?.SetUpdating(false);
                return result;
            }

            return prepareResult;
        }

        /// <summary>
        /// Reads the shared tracker used by RunDeviceUpdate, not the UpdateItem2 passed to
        /// RunDeviceUpdate2.
        /// </summary>
        public ConfigApiResult GetDeviceUpdateProgress(string SerialNumber, out UpdateState State, out int Progress)
        {
            return updateProgress.GetValues(SerialNumber, out State, out Progress);
        }

        /// <summary>
        /// Reboot device.
        /// </summary>
        public ConfigApiResult Reboot(string SerialNumber, bool fireAndForget = false)
        {
            // An empty serial or an unknown device yields PublicDiscoveryItemInvalidClient without
            // any native call.
            if (string.IsNullOrEmpty(SerialNumber))
                return ConfigApiResult.PublicDiscoveryItemInvalidClient;

            lock (managedDeviceListLock)
            {
                mDevices.TryGetValue(SerialNumber, out var device);

                if (device == null)
                    return ConfigApiResult.PublicDiscoveryItemInvalidClient;

                // Instigation tells UpdateDeviceList to keep the entry through the silent period
                // after it expires. With fireAndForget the state is left alone, so the entry is
                // removed when it goes stale.
                if (!fireAndForget)
                    device.RebootState = Device.RebootTypeEnum.Instigation;

                // The native reboot call runs while managedDeviceListLock is held, so the worker's
                // merge waits until the call returns.
                var result = LogResult(configApi.Reboot(device.EndPoint), $"SerialNumber: {SerialNumber}");

                // When the reboot fails, the state goes back to Unknown, so the entry can expire
                // normally.
                if (result != ConfigApiResult.Success)
                {
                    mDevices.TryGetValue(SerialNumber, out device);

                    if (device != null)
                        device.RebootState = Device.RebootTypeEnum.Unknown;
                }

                return result;
            }
        }

        /// <summary>
        /// Is in reboot.
        /// </summary>
        public bool IsReboot(string SerialNumber)
        {
            if (string.IsNullOrEmpty(SerialNumber))
                return false;

            lock (managedDeviceListLock)
            {
                return mDevices.TryGetValue(SerialNumber, out var device) && device.IsReboot;
            }
        }

        /// <summary>
        /// Get device.
        /// </summary>
        public Device GetDevice(string SerialNumber)
        {
            if (string.IsNullOrEmpty(SerialNumber))
                return null;

            lock (managedDeviceListLock)
            {
                mDevices.TryGetValue(SerialNumber, out var device);

                return device;
            }
        }

        /// <summary>
        /// Is device present.
        /// </summary>
        public bool IsDevicePresent(string SerialNumber)
        {
            return GetDevice(SerialNumber) != null;
        }

        public int GetDeviceCount()
        {
            lock (managedDeviceListLock)
            {
                return mDevices.Count;
            }
        }

        /// <summary>
        /// Get device status.
        /// </summary>
        public ConfigApiResult GetDeviceStatus(Device presentDevice)
        {
            // Runs on a pool thread when started by UdateDeviceList. Only failures are logged,
            // unless trace logging was active at construction. On success the native status is
            // converted into the live Device.
            var result = configApi.GetDeviceStatus(presentDevice.EndPoint, out var deviceStatus);

            if (debugAll || result != ConfigApiResult.Success)
                LogResult(result, $"SerialNumber: {presentDevice.SerialNumber}, DeviceStatus: <{ConvertNull(deviceStatus)}>", debug: true);

            if (result == ConfigApiResult.Success)
                NativeDataConverter.NativeDeviceStatusToDevice(deviceStatus, presentDevice);

            return result;
        }

        public ConfigApiResult ClearErrorMemory(string SerialNumber)
        {
            return LogResult(configApi.ClearErrorMemory(SerialNumberToEndPoint(SerialNumber)), $"SerialNumber: {SerialNumber}");
        }

        public ConfigApiResult SetCountryCode(string SerialNumber, string CountryCode)
        {
            return LogResult(configApi.SetCountryCode(SerialNumberToEndPoint(SerialNumber), CountryCode), $"SerialNumber: {SerialNumber}, CountryCode: <{CountryCode}>");
        }

        public ConfigApiResult GetCountryCode(string SerialNumber, out string CountryCode)
        {
            return LogResult(configApi.GetCountryCode(SerialNumberToEndPoint(SerialNumber), out CountryCode), $"SerialNumber: {SerialNumber}, CountryCode: <{ConvertNull(CountryCode)}>", debug: true);
        }

        public ConfigApiResult SetDeviceTime(string SerialNumber, DateTime timestamp)
        {
            return LogResult(configApi.SetDeviceTime(SerialNumberToEndPoint(SerialNumber), timestamp), $"SerialNumber: {SerialNumber}, Timestamp: <{timestamp}>", debug: true);
        }

        public ConfigApiResult GetAvailableWiFi(string SerialNumber, out string wifiName)
        {
            return LogResult(configApi.GetAvailableWiFi(SerialNumberToEndPoint(SerialNumber), out wifiName), $"SerialNumber: {SerialNumber}, WifiName: <{ConvertNull(wifiName)}>", debug: true);
        }

        /// <summary>
        /// Passed straight through without logging.
        /// </summary>
        public bool SetPairingCheckDisable(bool disabled, out int errorCode)
        {
            return configApi.SetPairingCheckDisable(disabled, out errorCode);
        }
       
        #region makeConfigApiCall

        /// <summary>
        /// Make temp file ConfigApi call.
        /// </summary>
        private ConfigApiStreamReader MakeTempFileConfigApiCall(string SerialNumber, ConfigApiStreamReader.ConfigApiDelegate configApiCall, bool allowEmpty = false, [CallerMemberName]string callerName = null)
        {
            // The reader is returned undisposed, so the caller owns it. At debug level a
            // successful result is dumped with ReadToEnd, any error in the dump is swallowed, and
            // Reset runs in finally before the reader is handed back.
            var reader = new ConfigApiStreamReader(SerialNumberToEndPoint(SerialNumber), configApiCall, allowEmpty: allowEmpty);
            LogResult(reader.Result, $"SerialNumber: {SerialNumber}, FileName: <{reader.FileName}>", reader.LastException, callerName: callerName);

            if (reader.Result == ConfigApiResult.Success && Logger.IsActive(LogLevel.debug))
            {
                try
                {
                    Logger.Debug(reader.ReadToEnd(), callerName);
                }
                catch { }
                finally { reader.Reset(); }
            }

            return reader;
        }

        /// <summary>
        /// Make persistent file ConfigApi call.
        /// </summary>
        private ConfigApiResult MakePersistentFileConfigApiCall(string SerialNumber, string FileName, ConfigApiStreamReader.ConfigApiDelegate configApiCall, bool allowEmpty = false, [CallerMemberName] string callerName = null)
        {
            // Disposes the reader before returning, so only the logged result reaches the caller.
            using (var reader = new ConfigApiStreamReader(SerialNumberToEndPoint(SerialNumber), configApiCall, fileName: FileName, allowEmpty: allowEmpty))
            {
                return LogResult(reader.Result, $"SerialNumber: {SerialNumber}, FileName: <{FileName}>", reader.LastException, callerName: callerName);
            }
        }

        #endregion

        #endregion

        #region helpers

        /// <summary>
        /// Returns null for an empty serial or for one not currently in the table.
        /// </summary>
        private ConnectionItem SerialNumberToEndPoint(string SerialNumber)
        {
            if (string.IsNullOrEmpty(SerialNumber))
                return null;

            lock(managedDeviceListLock)
            {
                return mDevices.TryGetValue(SerialNumber, out var device) ? device.EndPoint : null;
            }
        }

        /// <summary>
        /// Merges the native list into Devices in two passes: it adds and refreshes the listed
        /// devices, then sweeps every entry for expiry and busy hysteresis. Returns true when a
        /// device was added or removed, or when the converter reported a change.
        /// </summary>
        private bool UpdateDeviceList(Dictionary<string, Device> Devices)
        {
            var result = false;

            lock (nativeDeviceListLock)
            {
                // When the fetch fails, the previous snapshot is applied again, so its devices get
                // a new ValidTime and do not expire while fetches keep failing.
                if (locateApi.GetDeviceList2Ex(out var deviceList))
                    this.deviceList = deviceList;

                // One timestamp serves the whole pass, so the expiry checks and the new ValidTime
                // values are consistent.
                var time = DateTime.Now.Ticks;
                // These registry values are reread on every cycle and are in milliseconds.
                var usbValidTime = Vocom2Registry.USBResponseValidTime;
                var wlanValidTime = Vocom2Registry.WLANResponseValidTime;
                var idleHysteresisTime = Vocom2Registry.IdleHysteresisTime;
                var timeAfterReboot = Vocom2Registry.TimeAfterReboot;

                for (var i = 0; i < this.deviceList.Count; i++)
                {
                    var serialNumber = this.deviceList[i]?.Multicast?.SerialNumber;

                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        var isNewDevice = !Devices.TryGetValue(serialNumber, out var presentDevice);

                        if (isNewDevice)
                        {
                            // Notifications stay suspended while the new device is first filled
                            // in. Clearing and resuming afterwards keeps that initial population
                            // from reaching subscribers as changes.
                            presentDevice = new Device(serialNumber);

                            presentDevice.SuspendPropertyChanged();

                            Devices[serialNumber] = presentDevice;

                            result = true;
                        }

                        // Records the state from before this cycle's conversion, so the hysteresis
                        // pass can compare the old and new states.
                        presentDevice.HysteresisState = presentDevice.State;

                        if (NativeMulticastToDevice(i, presentDevice))
                            result = true;

                        // A device that appears again after a reboot returns to the normal state.
                        if (presentDevice.RebootState == Device.RebootTypeEnum.Reboot)
                            presentDevice.RebootState = Device.RebootTypeEnum.Unknown;

                        // Example: usbValidTime 3000 adds 3000 × 10000 = 30,000,000 ticks, so a
                        // USB device missing from lists for 3 s is dropped.
                        presentDevice.ValidTime = presentDevice.IsUSBConnection ? time + TimeSpan.TicksPerMillisecond * usbValidTime : time + TimeSpan.TicksPerMillisecond * wlanValidTime;

                        if (isNewDevice)
                        {
                            Logger.Debug($"{presentDevice.SerialNumber} ADDED <{presentDevice}>");

                            presentDevice.ClearPropertyChanged();
                            presentDevice.ResumePropertyChanged();
                        }
                    }
                }

                // The keys are copied because removing entries while enumerating the dictionary
                // would throw.
                var devices = new string[Devices.Count];
                Devices.Keys.CopyTo(devices, 0);

                foreach (var serialNumber in devices)
                {
                    var presentDevice = Devices[serialNumber];

                    if (presentDevice.ValidTime < time)
                    {
                        // An expired device with a requested reboot is kept as Idle for
                        // timeAfterReboot, doubled when IsUpdate is set. Example: 60000 ms during
                        // an update keeps it for 120 s.
                        if (presentDevice.RebootState == Device.RebootTypeEnum.Instigation)
                        {
                            presentDevice.RebootState = Device.RebootTypeEnum.Reboot;
                            presentDevice.State = State.Idle;

                            presentDevice.ValidTime = DateTime.Now.Ticks + TimeSpan.TicksPerMillisecond * (timeAfterReboot + (presentDevice.IsUpdate ? timeAfterReboot : 0));

                            presentDevice.HysteresisState = presentDevice.State;
                            presentDevice.HysteresisTime = 0L;
                        }
                        else
                        {
                            Devices.Remove(serialNumber);

                            result = true;

                            Logger.Debug($"{presentDevice.SerialNumber} REMOVED <{presentDevice}>");
                        }
                    }
                    else
                    {
                        // Without an active hysteresis, only the move from UpdatePending to Busy
                        // starts one: UpdatePending is held for idleHysteresisTime. Every other
                        // previous state lets Busy show at once.
                        if (presentDevice.HysteresisTime == 0L)
                        {
                            if (presentDevice.State != State.Busy)
                                continue;

                            switch (presentDevice.HysteresisState)
                            {
                                case State.NoDevice      : continue;
                                case State.Idle          : continue;
                                case State.Busy          : continue;
                                case State.Error         : continue;
                                case State.PreConfigOn   : continue;
                                case State.UploadPackage : continue;
                                case State.UpdatePending:
                                    presentDevice.State = presentDevice.HysteresisState;
                                    presentDevice.HysteresisTime = DateTime.Now.Ticks + TimeSpan.TicksPerMillisecond * idleHysteresisTime;
                                    continue;
                                default                  : continue;
                            }
                        }

                        // An active hysteresis ends when the state is no longer Busy or its time
                        // has passed; otherwise Busy is masked. Example: with idleHysteresisTime
                        // 5000, the device shows UpdatePending for up to 5 s while it is natively
                        // Busy.
                        if (presentDevice.HysteresisTime > 0L)
                        {
                            if (presentDevice.State != State.Busy || presentDevice.HysteresisTime < time)
                            {
                                presentDevice.HysteresisState = presentDevice.State;
                                presentDevice.HysteresisTime = 0L;
                            }
                            else
                            {
                                presentDevice.State = presentDevice.HysteresisState;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false for an index outside the current snapshot or for a null device. A device
        /// counts as default only in AUTO mode when Object equals "SN" plus its serial; for
        /// example, serial 12345 matches "SN12345".
        /// </summary>
        private bool NativeMulticastToDevice(int index, Device presentDevice)
        {
            var result = false;

            if (index < 0 || index >= deviceList.Count)
                return result;

            if (presentDevice == null)
                return result;

            result = NativeDataConverter.NativeMulticast2ToDevice(deviceList[index], presentDevice, serialNumber => mDefaultItem.Mode == ChannelMappingDefines.DeviceConnectionModeAUTO && mDefaultItem.Object == "SN" + serialNumber);

            return result;
        }

        /// <summary>
        /// Missing is always debug, Success is info unless debug is set, the internal locate states
        /// are warnings, and everything else is an error.
        /// </summary>
        public static LogLevel GetLogLevel(LocateApiResult result, bool debug = false)
        {
            switch (result)
            {
                case LocateApiResult.Missing: return LogLevel.debug;
                case LocateApiResult.Success: return debug ? LogLevel.debug : LogLevel.info;
                case LocateApiResult.InternalLocateBusyState:
                case LocateApiResult.InternalLocateErrorState:
                case LocateApiResult.InternalLocateFinishState:
                case LocateApiResult.InternalLocateUnknownState:
                    return LogLevel.warning;
                default: return LogLevel.error;
            }
        }

        /// <summary>
        /// Missmatch, NoCertificate and NoPackagesInformation are logged like Success, at info or
        /// at debug.
        /// </summary>
        public static LogLevel GetLogLevel(ConfigApiResult result, bool debug = false)
        {
            switch (result)
            {
                case ConfigApiResult.Missing: return LogLevel.debug;
                case ConfigApiResult.Missmatch:
                case ConfigApiResult.NoCertificate:
                case ConfigApiResult.NoPackagesInformation:
                    return debug ? LogLevel.debug : LogLevel.info;
                case ConfigApiResult.Unknown: return LogLevel.error;
                case ConfigApiResult.Success: return debug ? LogLevel.debug : LogLevel.info;
                case ConfigApiResult.PublicDiscoveryItemInvalidClient:
                case ConfigApiResult.InternalLocateBusyState:
                case ConfigApiResult.InternalLocateErrorState:
                case ConfigApiResult.InternalLocateFinishState:
                case ConfigApiResult.InternalLocateUnknownState:
                    return LogLevel.warning;
                default: return LogLevel.error;
            }
        }

        /// <summary>
        /// Returns the result unchanged, so calls can be wrapped inline around a native call.
        /// </summary>
        private static LocateApiResult LogResult(LocateApiResult result, string message, bool debug = false, [CallerMemberName] string callerName = null)
        {
            return LogResult(result, message, null, debug, callerName);
        }

        /// <summary>
        /// When an exception is supplied, it is logged through Logger.Exception and the level
        /// mapping is not used.
        /// </summary>
        private static LocateApiResult LogResult(LocateApiResult result, string message, Exception ex, bool debug = false, [CallerMemberName] string callerName = null)
        {
            if (ex != null)
                Logger.Exception($"[{result}] {message}", ex, callerName: callerName);
            else
                Logger.Log(GetLogLevel(result, debug), $"[{result}] {message}", callerName: callerName);

            return result;
        }

        private static ConfigApiResult LogResult(ConfigApiResult result, string message, bool debug = false, [CallerMemberName] string callerName = null)
        {
            return LogResult(result, message, null, debug, callerName);
        }

        private static ConfigApiResult LogResult(ConfigApiResult result, string message, Exception ex, bool debug = false, [CallerMemberName] string callerName = null)
        {
            if (ex != null)
                Logger.Exception($"[{result}] {message}", ex, callerName: callerName);
            else
                Logger.Log(GetLogLevel(result, debug), $"[{result}] {message}", callerName: callerName);

            return result;
        }

        private static string ConvertList<T>(IEnumerable<T> list)
        {
            // A null sequence renders as "null" rather than throwing.
            return list != null ? string.Join(",", list) : "null";
        }

        private static string ConvertNull<T>(T obj)
        {
            return obj != null ? obj.ToString() : "null";
        }

        #endregion

        /// <summary>
        /// Evaluated once during construction, so enabling trace logging later does not turn on
        /// full status logging.
        /// </summary>
        private readonly bool debugAll = Logger.IsActive(LogLevel.trace);
    }
}
