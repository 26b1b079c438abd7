/*
 * Runs Vocom2DeviceGate jobs against the unit list held in the Units text. The jobs are discovery
 * and removal, state hysteresis, device selection, preferred device, status, channel mapping, log
 * levels, configuration, certificates, pairing, firmware updates, reboot, and the mapping of
 * results to log levels. Most tests build the gate with ListedGate, which runs one list update so
 * GetDevice finds the units at once. Settings are passed as name/value pairs such as
 * "USBResponseValidTime", 200. Changes made through SetUnits or gate calls show only after another
 * UdateDeviceList or a running Start loop. Timed behaviour is awaited with WaitFor, whose result
 * each test asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using VocomDevices.LocateDllApi.Constants;
using VocomInterface;
using VocomInterface.Data;
using VocomInterface.Logging;
using VocomInterface.Settings;
using Xunit;
using static VocomDevices.Tests.TestSupport;

namespace VocomDevices.Tests
{
    /// <summary>
    /// The jobs of <see cref="Vocom2DeviceGate"/> on the units of the stand-in.
    /// </summary>
    public class GateTests
    {
        /// <summary>
        /// Units comes first so the standard unit list is used with any settings appended; the
        /// single UdateDeviceList call fills the device list before the test reads it.
        /// </summary>
        private static Vocom2DeviceGate ListedGate(params object[] settings)
        {
            var gate = NewGate(Units, settings);
            gate.UdateDeviceList();
            return gate;
        }

        [Fact]
        public void DiscoveryFindsTheSampleUnitsAndDropsThoseThatStopAnswering()
        {
            // The unit list is read from units.txt in the test output directory, and the lowered
            // USB response valid time lets the USB unit's later removal come within the wait.
            var gate = NewGate(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "units.txt")), "USBResponseValidTime", 300);
            var listChanges = 0;
            var cycles = 0;
            gate.DeviceListChanged += (sender, e) => listChanges++;
            gate.DeviceListUpdateCycleComplete += (sender, e) => cycles++;

            // Start runs update cycles in the background; waiting for more than one cycle shows
            // that a cycle finding the same three units does not raise DeviceListChanged again, so
            // it stays at 1.
            gate.Start();
            Assert.True(WaitFor(() => gate.GetDeviceCount() == 3 && cycles > 1));
            Assert.Equal(1, listChanges);
            // Devices come back in list order, and the USB unit carries a non-empty IPv6 interface
            // GUID.
            Assert.Equal(new[] { UsbUnit, WlanUnit, OtherUnit }, gate.GetDevices().Select(device => device.SerialNumber));
            Assert.Equal(Variant.Vocom3WB, gate.GetDevice(WlanUnit).Variant);
            Assert.NotEqual(Guid.Empty, gate.GetDevice(UsbUnit).IPv6InterfaceGuid);
            // An empty serial number finds no device and yields null.
            Assert.Null(gate.GetDevice(string.Empty));

            // With no units answering, only the USB unit drops out; the WLAN unit is still
            // present, and the removal is the second list change.
            SetUnits(string.Empty);
            Assert.True(WaitFor(() => !gate.IsDevicePresent(UsbUnit)));
            Assert.True(gate.IsDevicePresent(WlanUnit));
            Assert.Equal(2, listChanges);

            // After Stop no further cycles complete, checked by the counter staying still over 200
            // ms.
            gate.Stop();
            var stoppedAt = cycles;
            Thread.Sleep(200);
            Assert.Equal(stoppedAt, cycles);

            // Pointing LocateDll at a file that does not exist makes a list update find 0 devices,
            // while the default device number still reads 1.
            var missing = NewGate(Units, "LocateDll", "/nonexistent/libvocomsim.so");
            Assert.Equal(0, missing.UdateDeviceList());
            Assert.Equal(1U, missing.GetDefaultDeviceNumber());
        }

        [Fact]
        public void BusyAfterPendingUpdateIsHeldForTheHysteresisTime()
        {
            // Replacing the state line just before the USB connection line changes only the USB
            // unit, which is first listed as UpdatePending.
            var gate = NewGate(Units.Replace("Ready\nConnectionType=USB", "UpdatePending\nConnectionType=USB"));
            gate.UdateDeviceList();

            // When the unit next reports Busy, the gate keeps UpdatePending for the hysteresis
            // time; only a later update shows Busy, so the check is repeated inside WaitFor.
            SetUnits(Units.Replace("Ready\nConnectionType=USB", "Busy\nConnectionType=USB"));
            gate.UdateDeviceList();
            Assert.Equal(State.UpdatePending, gate.GetDevice(UsbUnit).State);

            Assert.True(WaitFor(() => gate.UdateDeviceList() > 0 && gate.GetDevice(UsbUnit).State == State.Busy));
        }

        [Fact]
        public void SelectedDeviceFollowsItsUnitAndFallsBackToUnknown()
        {
            // The USB unit's status arrives after listing, so the test waits for it before
            // counting DeviceChanged events.
            var gate = ListedGate("USBResponseValidTime", 200);
            Assert.True(WaitFor(() => gate.GetDevice(UsbUnit).ContainsDeviceStatus));
            var changes = 0;
            gate.DeviceChanged += (sender, e) => changes++;

            // Selecting an unknown serial fails and makes the gate's placeholder device, named No
            // device, current.
            Assert.False(gate.SelectDevice("7999999"));
            Assert.True(gate.IsUnknownDevice);
            Assert.Equal("No device", gate.CurrentDevice.Name);

            // Selecting the listed USB unit makes a separate copy current rather than the listed
            // object; both selections raised DeviceChanged, giving 2.
            Assert.True(gate.SelectDevice(UsbUnit));
            Assert.False(gate.IsUnknownDevice);
            Assert.Equal("Tough", gate.CurrentDevice.Name);
            Assert.NotSame(gate.GetDevice(UsbUnit), gate.CurrentDevice);
            Assert.Equal(2, changes);

            // The current copy sees the pairing only after the next list update, which raises
            // DeviceChanged a third time.
            gate.PairDevice(UsbUnit, "tester-1");
            gate.UdateDeviceList();
            Assert.Equal(PairingType.Paired, gate.CurrentDevice.PairingState);
            Assert.Equal(3, changes);

            // Once the unit is gone the current device falls back to the same UnknownDevice
            // instance, the fourth change; the >= 0 test keeps the update call inside the wait
            // condition whatever count it returns.
            SetUnits(string.Empty);
            Assert.True(WaitFor(() => gate.UdateDeviceList() >= 0 && gate.IsUnknownDevice));
            Assert.Same(gate.UnknownDevice, gate.CurrentDevice);
            Assert.Equal(4, changes);
        }

        [Fact]
        public void PreferredDeviceComesFromTheRegistry()
        {
            // The preferred serial number is a registry setting; before any list update no device
            // is listed, so it is not present.
            var gate = NewGate(Units, "PreferredDevice", WlanUnit);
            Assert.False(gate.IsPreferredDevicePresent);

            // After listing, the WLAN unit is the preferred device and the USB unit does not carry
            // the flag.
            gate.UdateDeviceList();
            Assert.Equal(WlanUnit, gate.GetPreferredDevice().SerialNumber);
            Assert.False(gate.GetDevice(UsbUnit).IsPreferredDevice);

            // Writing "0" into the registry value and updating again leaves no preferred device
            // present.
            Registry.SetValue(Vocom2Registry.KeyName, "PreferredDevice", "0");
            gate.UdateDeviceList();
            Assert.False(gate.IsPreferredDevicePresent);
        }

        [Fact]
        public void StatusComesFromTheListEntryOrIsReadForTheUnit()
        {
            // WLAN status comes with the list entry and is there at once: 0.0 battery voltage, its
            // SSID and link quality, and no SF2 secure firmware.
            var gate = ListedGate();
            var usb = gate.GetDevice(UsbUnit);
            var wlan = gate.GetDevice(WlanUnit);

            Assert.True(wlan.ContainsDeviceStatus);
            Assert.Equal(0.0f, wlan.BatteryVoltage);
            Assert.Equal("Shop", wlan.CurrentSSID);
            Assert.Equal(WlanQuality.High, wlan.CurrentWlanQuality);
            Assert.False(wlan.IsSF2SecureFirmwareInstalled);

            // The USB unit's status is read separately after listing, so the test waits for
            // ContainsDeviceStatus; it then shows 24.7 V from 24700 mV, temperature 41, a smart
            // cable and SF2 secure firmware.
            Assert.True(WaitFor(() => usb.ContainsDeviceStatus));
            Assert.Equal(24.7f, usb.BatteryVoltage);
            Assert.Equal(41, usb.Temperature);
            Assert.True(usb.SmartCablePresent);
            Assert.True(usb.IsSF2SecureFirmwareInstalled);

            // After clearing, GetDeviceStatus reads the status again on demand; a device not in
            // the list gives NullPointer.
            usb.ClearDeviceStatus();
            Assert.Equal(ConfigApiResult.Success, gate.GetDeviceStatus(usb));
            Assert.Equal(24700U, usb.Kl30mV);
            Assert.Equal(ConfigApiResult.NullPointer, gate.GetDeviceStatus(new Device("7999999")));
        }

        [Fact]
        public void ChannelMappingIsReadAndRenamedBySerialNumber()
        {
            var gate = ListedGate();
            // The listed channels are 1 and 2; the USB unit's channel counts as standard and the
            // WLAN unit's does not.
            Assert.Equal(1U, gate.GetDefaultDeviceNumber());
            Assert.Equal(LocateApiResult.Success, gate.GetDeviceNumbers(out var numbers));
            Assert.Equal(new[] { 1U, 2U }, numbers);
            Assert.True(gate.GetDevice(UsbUnit).IsStandard);
            Assert.False(gate.GetDevice(WlanUnit).IsStandard);

            // Renaming by "SN-" plus the USB unit's serial succeeds, and channel 1 then carries
            // the new name.
            Assert.Equal(LocateApiResult.Success, gate.UpdateDeviceMappingName("SN-7100001", "Bench"));
            Assert.Equal(LocateApiResult.Success, gate.GetDeviceMappingItem(1, out var item));
            Assert.Equal("Bench", item.Name);
            // A blank serial or an empty name is an Error; a channel number with no mapping is
            // Missing.
            Assert.Equal(LocateApiResult.Error, gate.UpdateDeviceMappingName(" ", "Bench"));
            Assert.Equal(LocateApiResult.Error, gate.UpdateDeviceMappingName(UsbUnit, string.Empty));
            Assert.Equal(LocateApiResult.Missing, gate.GetDeviceMappingItem(9, out _));

            // Setting the mapping's mode to the USB constant takes the USB unit out of the
            // standard set on the next update; an unknown mode string is refused with Error.
            item.Mode = ChannelMappingDefines.DeviceConnectionModeUSB;
            Assert.Equal(LocateApiResult.Success, gate.SetDeviceMappingItem(item));
            gate.UdateDeviceList();
            Assert.False(gate.GetDevice(UsbUnit).IsStandard);
            item.Mode = "SERIAL";
            Assert.Equal(LocateApiResult.Error, gate.SetDeviceMappingItem(item));
        }

        [Fact]
        public void ModuleLogLevelsAreReadAndSet()
        {
            var gate = NewGate();
            // The VocomLocate module starts at INFO; setting DEBUG by the enum's name is read back
            // as DEBUG.
            Assert.Equal(LocateApiResult.Success, gate.GetLogLevel(VocomLoggingDefines.Modul_VocomLocate, out var level));
            Assert.Equal("INFO", level);

            Assert.Equal(LocateApiResult.Success, gate.SetLogLevel(VocomLoggingDefines.Modul_VocomLocate, VocomLoggingDefines.VocomLoggingLevelEnum.DEBUG.ToString()));
            gate.GetLogLevel(VocomLoggingDefines.Modul_VocomLocate, out level);
            Assert.Equal("DEBUG", level);

            // The J2534 module has no level entry and gives Missing; a level name outside the enum
            // gives Error.
            Assert.Equal(LocateApiResult.Missing, gate.GetLogLevel(VocomLoggingDefines.Modul_J2534, out _));
            Assert.Equal(LocateApiResult.Error, gate.SetLogLevel(VocomLoggingDefines.Modul_VocomLocate, "LOUD"));
        }

        [Fact]
        public void ConfigurationIsSetWithABackupAndNamesTheUnit()
        {
            var gate = ListedGate();
            // No backup exists before the first set; setting a configuration keeps the previous
            // one as backup, equal to the configuration read first.
            Assert.Equal(ConfigApiResult.Missing, gate.GetBackupConfiguration(WlanUnit, out _));
            Assert.Equal(ConfigApiResult.Success, gate.GetDeviceConfiguration(WlanUnit, out var config));
            Assert.Equal("Bay", config.DeviceName);
            Assert.Equal(250U, config.UpdateFrequency);

            // A clone is changed so the value read earlier stays intact to compare against the
            // backup.
            var changed = (DeviceConfig)config.Clone();
            changed.DeviceName = "Bay 7";
            Assert.Equal(ConfigApiResult.Success, gate.SetDeviceConfiguration(WlanUnit, changed));
            Assert.Equal(ConfigApiResult.Success, gate.GetBackupConfiguration(WlanUnit, out var backup));
            Assert.Equal(config, backup);
            gate.GetDeviceConfiguration(WlanUnit, out var current);
            Assert.Equal(changed, current);

            // The new device name reaches the listed device on the next update; a serial not in
            // the list gives NullPointer.
            gate.UdateDeviceList();
            Assert.Equal("Bay 7", gate.GetDevice(WlanUnit).Name);
            Assert.Equal(ConfigApiResult.NullPointer, gate.SetDeviceConfiguration("7999999", changed));
        }

        [Fact]
        public void CertificateIsSetAndReadAndNoneIsNoError()
        {
            var gate = ListedGate();
            // A unit with no certificate answers Success with a null certificate, not an error.
            Assert.Equal(ConfigApiResult.Success, gate.GetCertificateInformation(UsbUnit, out var certificate));
            Assert.Null(certificate);

            var file = Path.GetTempFileName();
            // After setting, the certificate information read back is the file's CN= line; a
            // missing file gives Missing and an empty password NullPointer.
            File.WriteAllText(file, "CN=Bench tester\nMIIBkTCB+wIJAK\n");
            Assert.Equal(ConfigApiResult.Success, gate.SetCertificate(UsbUnit, file, "secret"));
            gate.GetCertificateInformation(UsbUnit, out certificate);
            Assert.Equal("CN=Bench tester", certificate);

            Assert.Equal(ConfigApiResult.Missing, gate.SetCertificate(UsbUnit, file + ".none", "secret"));
            Assert.Equal(ConfigApiResult.NullPointer, gate.SetCertificate(UsbUnit, file, string.Empty));
        }

        [Fact]
        public void FactoryDefaultsRestoreTheFirstConfiguration()
        {
            var gate = ListedGate();
            // The configuration read first is kept; after changing the name and IPv4Enable,
            // factory defaults must bring back exactly that configuration, and an empty serial
            // gives NullPointer.
            gate.GetDeviceConfiguration(UsbUnit, out var original);
            var changed = (DeviceConfig)original.Clone();
            changed.DeviceName = "Renamed";
            changed.IPv4Enable = true;
            gate.SetDeviceConfiguration(UsbUnit, changed);

            Assert.Equal(ConfigApiResult.Success, gate.SetFactoryDefaults(UsbUnit));
            gate.GetDeviceConfiguration(UsbUnit, out var restored);
            Assert.Equal(original, restored);
            Assert.Equal(ConfigApiResult.NullPointer, gate.SetFactoryDefaults(string.Empty));
        }

        [Fact]
        public void PairingChangesTheUnitAndItsDerivedFlags()
        {
            var gate = ListedGate();
            var wlan = gate.GetDevice(WlanUnit);
            var raised = new List<string>();
            // The names of every notification the WLAN device raises are collected to check its
            // derived properties later.
            wlan.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // Before pairing, the WLAN unit is not paired and can execute.
            Assert.Equal("Not paired", wlan.PairToolTip);
            Assert.True(wlan.CanExecute);

            // Pairing takes effect on the existing device object at the next update; Superset
            // requires the state and its three derived properties to be among the raised names.
            Assert.Equal(ConfigApiResult.Success, gate.PairDevice(WlanUnit, "tester-1"));
            gate.UdateDeviceList();
            Assert.True(wlan.IsPaired2);
            Assert.Equal("tester-1", wlan.TesterId);
            Assert.Equal("Paired", wlan.PairToolTip);
            Assert.Superset(new HashSet<string> { "PairingState", "CanExecute", "PairingEnabled", "PairToolTip" }, new HashSet<string>(raised));

            // Unpairing likewise shows as NotPaired after the next update.
            Assert.Equal(ConfigApiResult.Success, gate.UnpairDevice(WlanUnit));
            gate.UdateDeviceList();
            Assert.Equal(PairingType.NotPaired, wlan.PairingState);

            // The third unit is paired to another tester, so it cannot execute or pair and
            // PairDevice refuses it as an invalid client.
            var other = gate.GetDevice(OtherUnit);
            Assert.False(other.CanExecute);
            Assert.False(other.PairingEnabled);
            Assert.Equal("Other tester", other.PairToolTip);
            Assert.Equal(ConfigApiResult.PublicDiscoveryItemInvalidClient, gate.PairDevice(OtherUnit, "tester-1"));
            // With the pairing check disabled the pair succeeds and error code 0 is reported;
            // finally turns the check back on even when an assertion fails.
            try
            {
                Assert.True(gate.SetPairingCheckDisable(true, out var errorCode));
                Assert.Equal(0, errorCode);
                Assert.Equal(ConfigApiResult.Success, gate.PairDevice(OtherUnit, "tester-1"));
            }
            finally
            {
                gate.SetPairingCheckDisable(false, out _);
            }
        }

        [Fact]
        public void FirmwareUpdateSetsConfigDefaultsFirstAndReportsProgress()
        {
            var gate = ListedGate();
            // The package holds a VERSION_INFO with BOOT and APP lines and an app archive
            // containing an sf2 firmware file, built with the PackageTests helpers.
            var app = PackageTests.GZip(PackageTests.TarOf(("diag/Firmware/sf2-31.00.66.bin", "sf2")));
            var package = PackageTests.ZipOf("BOOT=2016.03:u-boot.bin\nAPP=4.1.0:app.tar.gz\n", app);

            // RunDeviceUpdate returns when done: progress reads CompleteReceived in the Update
            // state at 100, the update frequency is 250 afterwards, and the APP version shows as
            // PackageVersion after the next list update.
            Assert.Equal(ConfigApiResult.Success, gate.RunDeviceUpdate(UsbUnit, package));
            Assert.Equal(ConfigApiResult.CompleteReceived, gate.GetDeviceUpdateProgress(UsbUnit, out var state, out var progress));
            Assert.Equal(UpdateState.Update, state);
            Assert.Equal(100, progress);
            gate.GetDeviceConfiguration(UsbUnit, out var config);
            Assert.Equal(250U, config.UpdateFrequency);
            gate.UdateDeviceList();
            Assert.Equal("4.1.0", gate.GetDevice(UsbUnit).PackageVersion);

            // RunDeviceUpdate2 reports through the item's Updated event; Distinct keeps states in
            // first-seen order, so upload, update, second update, reboot and done are checked in
            // sequence.
            var item = new UpdateItem2();
            var states = new List<UpdateState>();
            var updating = false;
            // Each event also records whether the unit's IsUpdate flag was set at that moment; it
            // must have been set at some point and be cleared afterwards.
            item.Updated += (sender, e) => { states.Add(item.State); updating |= gate.GetDevice(WlanUnit).IsUpdate; };
            Assert.Equal(ConfigApiResult.Success, gate.RunDeviceUpdate2(WlanUnit, package, item));
            Assert.Equal(new[] { UpdateState.Upload, UpdateState.Update, UpdateState.Update2, UpdateState.Reboot, UpdateState.Done }, states.Distinct().ToArray());
            Assert.True(updating);
            Assert.False(gate.GetDevice(WlanUnit).IsUpdate);

            // A missing file gives Missing; a plain text file and a zip without VERSION_INFO both
            // give NoPackagesInformation.
            Assert.Equal(ConfigApiResult.Missing, gate.RunDeviceUpdate(WlanUnit, package + ".none"));
            var text = Path.GetTempFileName();
            File.WriteAllText(text, "APP=4.2.0:app.tar.gz\n");
            Assert.Equal(ConfigApiResult.NoPackagesInformation, gate.RunDeviceUpdate(WlanUnit, text));
            Assert.Equal(ConfigApiResult.NoPackagesInformation, gate.RunDeviceUpdate(WlanUnit, PackageTests.ZipOf(null, app)));
        }

        [Fact]
        public void RebootKeepsTheUnitWhileItIsAway()
        {
            // TimeAfterReboot of 5000 keeps the rebooting unit listed while it is away, and the
            // shorter USB response time lets the gate notice its absence within the wait.
            var gate = ListedGate("USBResponseValidTime", 200, "TimeAfterReboot", 5000);
            var device = gate.GetDevice(UsbUnit);
            // An empty serial is refused as an invalid client.
            Assert.Equal(ConfigApiResult.PublicDiscoveryItemInvalidClient, gate.Reboot(string.Empty));

            Assert.Equal(ConfigApiResult.Success, gate.Reboot(UsbUnit));
            Assert.True(gate.IsReboot(UsbUnit));
            // During the reboot the gate keeps the same device object, marked Reboot with state
            // Idle, instead of dropping it.
            Assert.True(WaitFor(() => gate.UdateDeviceList() > 0 && device.RebootState == Device.RebootTypeEnum.Reboot));
            Assert.Equal(State.Idle, device.State);
            Assert.Same(device, gate.GetDevice(UsbUnit));

            // When the reboot period ends the unit reads Ready again.
            Assert.True(WaitFor(() => gate.UdateDeviceList() > 0 && !gate.IsReboot(UsbUnit)));
            Assert.Equal(State.Ready, device.State);

            // A fire-and-forget reboot is not tracked, so IsReboot stays false.
            Assert.Equal(ConfigApiResult.Success, gate.Reboot(WlanUnit, fireAndForget: true));
            Assert.False(gate.IsReboot(WlanUnit));
        }

        [Fact]
        public void ClearErrorMemoryClearsTheErrorState()
        {
            var gate = ListedGate();
            // The USB unit is listed with an error state; clearing error memory removes it after
            // the next update.
            Assert.True(gate.GetDevice(UsbUnit).ErrorState);

            Assert.Equal(ConfigApiResult.Success, gate.ClearErrorMemory(UsbUnit));
            gate.UdateDeviceList();
            Assert.False(gate.GetDevice(UsbUnit).ErrorState);
        }

        [Fact]
        public void CountryCodeIsSetAndRead()
        {
            var gate = ListedGate();
            // No country code is set at first; a two-letter code is accepted and read back, while
            // a country name is rejected as Missmatch.
            Assert.Equal(ConfigApiResult.Missing, gate.GetCountryCode(WlanUnit, out _));

            Assert.Equal(ConfigApiResult.Success, gate.SetCountryCode(WlanUnit, "DE"));
            Assert.Equal(ConfigApiResult.Success, gate.GetCountryCode(WlanUnit, out var countryCode));
            Assert.Equal("DE", countryCode);
            Assert.Equal(ConfigApiResult.Missmatch, gate.SetCountryCode(WlanUnit, "Germany"));
        }

        [Fact]
        public void DeviceTimeIsSetInSecondsSince1984()
        {
            var gate = ListedGate();
            // The expected DateTime value counts the seconds from the epoch named in the test to
            // this UTC time; a time before that epoch gives Missmatch.
            var time = new DateTime(2026, 12, 10, 12, 0, 0, DateTimeKind.Utc);

            Assert.Equal(ConfigApiResult.Success, gate.SetDeviceTime(UsbUnit, time));
            gate.UdateDeviceList();
            Assert.Equal(1355140800U, gate.GetDevice(UsbUnit).DateTime);
            Assert.Equal(ConfigApiResult.Missmatch, gate.SetDeviceTime(UsbUnit, new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void AvailableWiFiNetworksAreListed()
        {
            var gate = ListedGate();
            // Networks come back as one comma-separated string; the unit paired to another tester
            // is refused.
            Assert.Equal(ConfigApiResult.Success, gate.GetAvailableWiFi(WlanUnit, out var networks));
            Assert.Equal("Shop,Office", networks);
            Assert.Equal(ConfigApiResult.PublicDiscoveryItemInvalidClient, gate.GetAvailableWiFi(OtherUnit, out _));
        }

        [Fact]
        public void ResultsAreLoggedAtTheirLevelToTheCallersLog()
        {
            // Locate results map to levels: Success is info, or debug when debug is set; Missing
            // is debug, the busy state warning and Error error; for config results no certificate
            // is info, invalid client warning, and Unknown and NullPointer error.
            Assert.Equal(LogLevel.debug, Vocom2DeviceGate.GetLogLevel(LocateApiResult.Success, debug: true));
            Assert.Equal(LogLevel.info, Vocom2DeviceGate.GetLogLevel(LocateApiResult.Success));
            Assert.Equal(LogLevel.debug, Vocom2DeviceGate.GetLogLevel(LocateApiResult.Missing));
            Assert.Equal(LogLevel.warning, Vocom2DeviceGate.GetLogLevel(LocateApiResult.InternalLocateBusyState));
            Assert.Equal(LogLevel.error, Vocom2DeviceGate.GetLogLevel(LocateApiResult.Error));
            Assert.Equal(LogLevel.info, Vocom2DeviceGate.GetLogLevel(ConfigApiResult.NoCertificate));
            Assert.Equal(LogLevel.warning, Vocom2DeviceGate.GetLogLevel(ConfigApiResult.PublicDiscoveryItemInvalidClient));
            Assert.Equal(LogLevel.error, Vocom2DeviceGate.GetLogLevel(ConfigApiResult.Unknown));
            Assert.Equal(LogLevel.error, Vocom2DeviceGate.GetLogLevel(ConfigApiResult.NullPointer));

            var gate = ListedGate();
            // The message list is locked for clearing and searching; clearing first ensures the
            // match comes from this call, whose message holds level, method, bracketed result and
            // serial number.
            lock (Log.Messages)
                Log.Messages.Clear();
            gate.SetCountryCode("7999999", "DE");
            lock (Log.Messages)
                Assert.Contains(Log.Messages, message => message.StartsWith("error SetCountryCode: [NullPointer] SerialNumber: 7999999"));
        }
    }
}
