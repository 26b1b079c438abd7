/*
 * Copies data decoded from device broadcasts onto an existing Device object, so one Device stays
 * current across repeated updates. NativeMulticast2ToDevice applies the basic multicast fields
 * through NativeMulticastToDevice. Only when the data is flagged as the extended kind does it then
 * apply the status block through NativeDeviceStatusToDevice, which hands its sub-structures to
 * five private helpers. The boolean passed back up reports whether name, identifier, state,
 * connection type or pairing differs from what the Device held.
 */
using System;
using VocomInterface;
using VocomInterface.Data;

namespace VocomDevices
{
    internal static class NativeDataConverter
    {
        /// <summary>
        /// Returns only the change flag from the basic multicast step; the status block and the
        /// extended fields copied afterwards never affect it. IsMulticast2 both gates the status
        /// copy and is stored on the device.
        /// </summary>
        public static bool NativeMulticast2ToDevice(Multicast2 deviceData, Device presentDevice, Func<string, bool> getIsStandard = null)
        {
            bool result = NativeMulticastToDevice(deviceData?.Multicast, presentDevice, getIsStandard);

            if (deviceData?.IsMulticast2 == true)
            {
                NativeDeviceStatusToDevice(deviceData, presentDevice);
            }

            // These extended fields are copied on every call, whether or not IsMulticast2 is set.
            presentDevice.ContainsMulticast2 = deviceData.IsMulticast2;
            presentDevice.IPv4SubnetMask = deviceData.IPv4SubnetMask;
            presentDevice.ErrorState = deviceData.ErrorState;
            presentDevice.FirmwareType = deviceData.FirmwareType;
            presentDevice.TestFirmwareType = deviceData.FirmwareTest;
            presentDevice.TpmPresent = deviceData.TpmPresent;

            return result;
        }

        /// <summary>
        /// Add Native device data to the Device class.
        /// </summary>
        /// <param name="deviceData">The device (Native).</param>
        /// <param name="presentDevice">The device which should be updated.</param>
        /// <param name="getIsStandard">A function which checks whether a device is standard.</param>
        public static bool NativeMulticastToDevice(Multicast deviceData, Device presentDevice, Func<string, bool> getIsStandard = null)
        {
            // Raised by any of the five tracked comparisons below; other fields are overwritten
            // without touching it, so a new IP address alone still returns false.
            bool bUpdateLastSeen = false;

            // The endpoint is rebuilt when the device has none, has no serial yet, or reports a
            // different serial; only for the same serial is the existing ConnectionItem updated in
            // place. This test reads the old SerialNumber, so it must stay before the assignment
            // below.
            if (presentDevice.EndPoint == null || string.IsNullOrEmpty(presentDevice.SerialNumber) || presentDevice.SerialNumber != deviceData.SerialNumber)
            {
                presentDevice.EndPoint = new ConnectionItem(deviceData);
            }
            else
            {
                presentDevice.EndPoint.Update(deviceData);
            }

            presentDevice.SerialNumber = deviceData.SerialNumber;
            presentDevice.UpdateFrequency = deviceData.UpdateFrequency;

            var newName = deviceData.DeviceName;
            // Each tracked value is compared with the stored one before being overwritten; a
            // stored name that differs, including an unset one on a first update, raises the flag.
            if (!newName.Equals(presentDevice.Name))
            {
                bUpdateLastSeen = true;
            }
            presentDevice.Name = newName;

            presentDevice.Variant = deviceData.DeviceVariant;
            presentDevice.DateTime = deviceData.DateTime;

            var deviceId = deviceData.DeviceID;
            if (!deviceId.Equals(presentDevice.Identifier))
            {
                bUpdateLastSeen = true;
            }
            presentDevice.Identifier = deviceId;

            if (presentDevice.State != deviceData.DeviceStatus)
            {
                bUpdateLastSeen = true;
            }
            presentDevice.State = deviceData.DeviceStatus;

            if (presentDevice.ConnectionType != deviceData.ConnectionType)
            {
                bUpdateLastSeen = true;
            }
            presentDevice.ConnectionType = deviceData.ConnectionType;

            presentDevice.IPv4Enable = deviceData.IPv4Enable;
            presentDevice.IPv6Enable = deviceData.IPv6Enable;

            presentDevice.IPv4Address = deviceData.IPv4Address;
            presentDevice.IPv6Address = deviceData.IPv6Address;

            // A zero or negative index keeps the previously known index, e.g. stored 7 and
            // incoming 0 leave 7.
            if (deviceData.IPv6InterfaceIndex > 0)
            {
                presentDevice.IPv6InterfaceIndex = deviceData.IPv6InterfaceIndex;
            }

            if (presentDevice.PairingState != deviceData.IsPaired)
            {
                bUpdateLastSeen = true;
            }
            presentDevice.PairingState = deviceData.IsPaired;

            presentDevice.TesterId = deviceData.PairedTester;

            presentDevice.UpdateStatusBootIsBroken = deviceData.UpdateStatusBootIsBroken;
            presentDevice.UpdateStatusAppIsBroken = deviceData.UpdateStatusAppIsBroken;

            presentDevice.CurrentImageBoot = deviceData.CurrentImageBoot;
            presentDevice.CurrentImageApp = deviceData.CurrentImageApp;

            presentDevice.Kl15On = deviceData.Kl15On;
            presentDevice.Kl30On = deviceData.Kl30On;

            presentDevice.PackageVersion = deviceData.PackageVersion;
            presentDevice.PackageDate = deviceData.PackageDate;

            // Keep only actual version for display
            presentDevice.VersionBootImage = deviceData.VersionBootImage;
            presentDevice.VersionAppImage = deviceData.VersionAppImage;

            // Only update when present
            if (!string.IsNullOrWhiteSpace(deviceData.WlanSignalStrength))
            {
                presentDevice.WlanSignalStrength = deviceData.WlanSignalStrength;
            }

            // Only update when present
            if (!string.IsNullOrWhiteSpace(deviceData.HardwareVersionCPU))
            {
                presentDevice.HardwareVersionCPU = deviceData.HardwareVersionCPU;
            }

            // Only update when present
            if (!string.IsNullOrWhiteSpace(deviceData.HardwareVersionVehicle))
            {
                presentDevice.HardwareVersionVehicle = deviceData.HardwareVersionVehicle;
            }

            // Unlike the optional strings above, product version and WLAN MAC are overwritten even
            // when empty.
            presentDevice.HardwareVersionProduct = deviceData.HardwareVersionProduct;
            presentDevice.WlanMacAddress = deviceData.WlanMacAddress;

            // IsStandard is computed from the serial just stored; without a callback the previous
            // IsStandard value is kept.
            if (getIsStandard != null)
            {
                presentDevice.IsStandard = getIsStandard(presentDevice.SerialNumber);
            }

            return bUpdateLastSeen;
        }

        /// <summary>
        /// The interface index and the three optional strings follow the same
        /// keep-previous-when-missing rules as NativeMulticastToDevice. The five sub-structures are
        /// copied unconditionally and overwrite every property they map.
        /// </summary>
        public static void NativeDeviceStatusToDevice(DeviceStatus deviceStatus, Device presentDevice)
        {
            if (deviceStatus.Multicast.IPv6InterfaceIndex > 0)
            {
                presentDevice.IPv6InterfaceIndex = deviceStatus.Multicast.IPv6InterfaceIndex;
            }

            if (!string.IsNullOrWhiteSpace(deviceStatus.Multicast.WlanSignalStrength))
            {
                presentDevice.WlanSignalStrength = deviceStatus.Multicast.WlanSignalStrength;
            }

            if (!string.IsNullOrWhiteSpace(deviceStatus.Multicast.HardwareVersionCPU))
            {
                presentDevice.HardwareVersionCPU = deviceStatus.Multicast.HardwareVersionCPU;
            }

            if (!string.IsNullOrWhiteSpace(deviceStatus.Multicast.HardwareVersionVehicle))
            {
                presentDevice.HardwareVersionVehicle = deviceStatus.Multicast.HardwareVersionVehicle;
            }

            // The five helpers assign disjoint sets of Device properties, none of them set earlier
            // in this method.
            NativeStatusInfoToDevice(deviceStatus.StatusInformation, presentDevice);
            NativeStaticInfoToDevice(deviceStatus.StaticInformation, presentDevice);
            NativeFirmwareInfoToDevice(deviceStatus.FirmwareInformation, presentDevice);
            NativeWlanConnectionParamsToDevice(deviceStatus.WlanConnectionParams, presentDevice);
            NativeVbatAndWlanQStatusToDevice(deviceStatus.VbatAndWlanQStatus, presentDevice);
        }

        /// <summary>
        /// Readings and flags are copied one-to-one with no check or conversion.
        /// </summary>
        private static void NativeStatusInfoToDevice(SF2Status statusData, Device presentDevice)
        {
            presentDevice.Kl30mV = statusData.dwKL30;
            presentDevice.Kl15mV = statusData.dwKL15;
            presentDevice.OBD8mV = statusData.OBD8;
            presentDevice.DigIn3mV = statusData.DIGIN3;
            presentDevice.Temperature = statusData.Temp;

            presentDevice.KeyOn = statusData.KeyOn;
            presentDevice.DigIn1 = statusData.DigIn1;
            presentDevice.DigIn2 = statusData.DigIn2;
            presentDevice.DigIn3 = statusData.DigIn3;
            presentDevice.EOL = statusData.EOL;
            presentDevice.DoipState = statusData.DoipState;
            presentDevice.LastUpdate = statusData.LastUpdate;
        }

        /// <summary>
        /// All six smart-cable properties are replaced on every call, with no skip for empty
        /// values.
        /// </summary>
        private static void NativeStaticInfoToDevice(SF2Static staticData, Device presentDevice)
        {
            presentDevice.SmartCablePresent = staticData.SmartCablePresent;
            presentDevice.SmartCableSoftwareVersion = staticData.SmartCableSoftwareVersion;
            presentDevice.SmartCableHardwareRevision = staticData.SmartCableHardwareRevision;
            presentDevice.SmartCableSerialNumber = staticData.SmartCableSerialNumber;
            presentDevice.SmartCableProductionDate = staticData.SmartCableProductionDate;
            presentDevice.SmartCablePartNumber = staticData.SmartCablePartNumber;
        }

        private static void NativeFirmwareInfoToDevice(SF2Firmware firmwareData, Device presentDevice)
        {
            presentDevice.Sf2FirmwareVersion = firmwareData.Sf2FwVersion;
            presentDevice.Sf2FpgaVersion = firmwareData.Sf2FpgaVersion;
        }

        /// <summary>
        /// WLAN connection parameters go to the Current-prefixed properties, replacing any earlier
        /// values.
        /// </summary>
        private static void NativeWlanConnectionParamsToDevice(WlanConParams wlanconparamsData, Device presentDevice)
        {
            presentDevice.CurrentSSID = wlanconparamsData.WlanSSID;
            presentDevice.CurrentWlanAuthType = wlanconparamsData.WlanAuthType;
            presentDevice.CurrentWlanEncrType = wlanconparamsData.WlanEncrType;
        }

        /// <summary>
        /// The same unconditional copy applies to the two quality values.
        /// </summary>
        private static void NativeVbatAndWlanQStatusToDevice(VBatAndWlanQStatus vbatAndWlanQStatusData, Device presentDevice)
        {
            presentDevice.CurrentWlanQuality = vbatAndWlanQStatusData.WlanQuality;
            presentDevice.CurrentVbatQuality = vbatAndWlanQStatusData.VBatQuality;
        }
    }
}
