/*
 * Tests the Device view model and DeviceConfigurationItem on objects built directly from the
 * statically imported serial numbers. Device notifications carry old and new values and name their
 * dependent properties. Held notifications can be suspended, resumed and cleared. Copies are
 * compared by static and dynamic data, flags are derived from variant, connection, pairing, reboot
 * and firmware fields, and configuration items are cloned and compared. Each assertion traces from
 * the fields set in an initialiser or assignment to the value computed from them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VocomInterface.Data;
using VocomViewModel;
using VocomViewModel.Classes;
using Xunit;
using static VocomDevices.Tests.TestSupport;

namespace VocomDevices.Tests
{
    /// <summary>
    /// The <see cref="Device"/> model and <see cref="DeviceConfigurationItem"/>.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each fact, so NewGate runs before every
        /// test below.
        /// </summary>
        public DeviceTests()
        {
            NewGate();
        }

        [Fact]
        public void ChangesAreRaisedWithOldAndNewValuesAndTheirDependents()
        {
            var device = new Device(UsbUnit);
            var raised = new List<PropertyChangedEventArgs>();
            // The handler collects every raised args object in order, so both the type of the
            // first one and the set of names can be checked.
            device.PropertyChanged += (sender, e) => raised.Add(e);

            // Setting 24700 on a fresh device, which starts at 0, raises the extended args with
            // old value 0 and new value 24700, plus notifications for the two properties computed
            // from it; the names are sorted ordinally because only their set, not their order, is
            // asserted.
            device.Kl30mV = 24700U;
            var change = Assert.IsType<PropertyChangedEventArgsEx>(raised[0]);
            Assert.Equal("Kl30mV", change.PropertyName);
            Assert.Equal(0U, change.OldValue);
            Assert.Equal(24700U, change.NewValue);
            Assert.Equal(new[] { "BatteryVoltage", "Kl30V", "Kl30mV" }, raised.Select(e => e.PropertyName).OrderBy(name => name, System.StringComparer.Ordinal).ToArray());

            raised.Clear();
            // Assigning the value the property already holds raises nothing.
            device.Kl30mV = 24700U;
            Assert.Empty(raised);

            var notifier = (INotifyPropertyChangedImpl)device;
            // While suspended, changes are held instead of raised; resuming delivers the held
            // ones, here exactly one for Temperature.
            notifier.SuspendPropertyChanged();
            device.Temperature = 50;
            Assert.Empty(raised);
            notifier.ResumePropertyChanged();
            Assert.Equal("Temperature", raised.Single().PropertyName);

            raised.Clear();
            notifier.SuspendPropertyChanged();
            device.Temperature = 51;
            // Clearing drops the held notifications before the resume, yet the property keeps its
            // new value 51.
            notifier.ClearPropertyChanged();
            notifier.ResumePropertyChanged();
            Assert.Empty(raised);
            Assert.Equal(51, device.Temperature);

            // A null name is passed through unchanged, the usual signal to bindings that all
            // properties may have changed.
            device.ForceNotifyPropertyChanged(null);
            Assert.Null(raised.Single().PropertyName);
        }

        [Fact]
        public void CopiesCompareByStaticAndDynamicData()
        {
            // The copy constructor takes both the static fields set here and the dynamic voltage,
            // so the copy starts equal and carries 500.
            var device = new Device(UsbUnit) { Name = "Tough", Variant = Variant.Vocom2BT, State = State.Ready, Kl30mV = 500U };
            var copy = new Device(device);
            Assert.False(copy.HasChanged(device));
            Assert.Equal(500U, copy.Kl30mV);

            copy.Name = "Other";
            Assert.True(copy.HasChanged(device));
            // DeepCopy brings the renamed copy back to the source's static data.
            copy.DeepCopy(device);
            Assert.False(copy.HasChanged(device));

            // Changing only the voltage leaves HasChanged false, while HasDynamicDataChanged
            // reports it.
            copy.Kl30mV = 600U;
            Assert.False(copy.HasChanged(device));
            Assert.True(copy.HasDynamicDataChanged(device));
            // Clearing the status resets the voltage to 0 and the temperature to -273.
            copy.ClearDeviceStatus();
            Assert.Equal(0U, copy.Kl30mV);
            Assert.Equal(-273, copy.Temperature);
            // Devices with different serial numbers are not compared: HasChanged yields null
            // rather than true or false.
            Assert.Null(new Device(WlanUnit).HasChanged(device));

            // ToString lists properties as name: value pairs, with the name in angle brackets.
            Assert.StartsWith("SerialNumber: 7100001, UpdateFrequency: 0, IsPreferredDevice: False, Name: <Tough>", device.ToString());
            // Copying from null resets the serial number to empty and its numeric form to 0.
            copy.DeepCopy(null);
            Assert.Equal(string.Empty, copy.SerialNumber);
            Assert.Equal(0, copy.NumericSerialNumber);
        }

        [Fact]
        public void DerivedFlagsFollowTheirSources()
        {
            // With the first product string the device reports no DoIP interface; the second
            // string turns the flag on, and the product revision is the string's last character,
            // B.
            var device = new Device(WlanUnit) { Variant = Variant.Vocom3WB, ConnectionType = ConnectionType.WLAN, State = State.Ready, HardwareVersionProduct = "IR14945A", PairingState = PairingType.Paired };
            Assert.False(device.HasDoIPInterface);
            device.HardwareVersionProduct = "IR14950B";
            Assert.True(device.HasDoIPInterface);
            Assert.Equal('B', device.HardwareRevisionProduct);
            Assert.Equal("Vocom3-WB", device.VariantName);
            // A ready, paired WLAN unit of this variant allows execution, pairing and reboot
            // editing.
            Assert.True(device.IsPaired2 && device.CanExecute && device.PairingEnabled && device.EditRebootEnabled);
            Assert.Equal("Paired", device.PairToolTip);
            Assert.Equal("State - Ready", device.StateToolTip);
            Assert.Equal("Connection - WLAN", device.ConnectionToolTip);

            // Pairing held by another tester blocks execution and pairing while the connection is
            // WLAN.
            device.PairingState = PairingType.Other;
            Assert.False(device.CanExecute || device.PairingEnabled);
            Assert.Equal("Other tester", device.PairToolTip);

            // Switching the same unit to USB enables both again although the pairing state is
            // still Other.
            device.ConnectionType = ConnectionType.USB;
            Assert.True(device.CanExecute && device.PairingEnabled);
            // A reboot being instigated disables both pairing and reboot editing.
            device.RebootState = Device.RebootTypeEnum.Instigation;
            Assert.False(device.PairingEnabled || device.EditRebootEnabled);

            device.Sf2FirmwareVersion = "31.00.66";
            device.Sf2FpgaVersion = "2.1";
            // Firmware and FPGA versions alone mark SF2 secure firmware as installed; setting the
            // firmware type to standard clears the flag.
            Assert.True(device.IsSF2SecureFirmwareInstalled);
            device.FirmwareType = FirmwareType.FirmwareStandard;
            Assert.False(device.IsSF2SecureFirmwareInstalled);

            // Kl15V is the millivolts divided by 1000, so 12345 gives 12.345; battery voltage
            // reads 0 at 999 mV but 1.0 at 1000 mV.
            device.Kl15mV = 12345U;
            device.Kl30mV = 999U;
            Assert.Equal(12.345f, device.Kl15V);
            Assert.Equal(0.0f, device.BatteryVoltage);
            device.Kl30mV = 1000U;
            Assert.Equal(1.0f, device.BatteryVoltage);
        }

        [Fact]
        public void ConfigurationItemClonesAndComparesItsConfiguration()
        {
            // Clone must copy the DeviceConfig as a new object, so a later change to the clone's
            // configuration does not reach the original.
            var item = new DeviceConfigurationItem { SerialNumber = UsbUnit, CanExecute = true, WLANCountryCode = "DE", DeviceConfig = new DeviceConfig { DeviceName = "Tough", UpdateFrequency = 250U } };
            var clone = (DeviceConfigurationItem)item.Clone();
            Assert.Equal(item, clone);
            Assert.Equal(item.GetHashCode(), clone.GetHashCode());
            Assert.NotSame(item.DeviceConfig, clone.DeviceConfig);

            // Changing the clone's update frequency makes the items unequal, so equality looks
            // into the configuration's values.
            clone.DeviceConfig.UpdateFrequency = 500U;
            Assert.NotEqual(item, clone);
            Assert.False(item.Equals(null));

            // This item differs in pairing state, HasDevice and CanExecute yet is equal with the
            // same hash, so those fields are outside equality and hashing; it shares the
            // original's DeviceConfig instance.
            var otherState = new DeviceConfigurationItem { SerialNumber = UsbUnit, PairingState = PairingType.Paired, HasDevice = true, WLANCountryCode = "DE", DeviceConfig = item.DeviceConfig };
            Assert.Equal(item, otherState);
            Assert.Equal(item.GetHashCode(), otherState.GetHashCode());
            // Cloning an item with no configuration leaves DeviceConfig null instead of creating
            // one.
            Assert.Null(((DeviceConfigurationItem)new DeviceConfigurationItem().Clone()).DeviceConfig);
        }
    }
}
