/*
 * Checks the static rules used for Vocom devices: serial-number normalisation and classification,
 * the serial-number comparer on Device, the channel-mapping name and mode checks, and how
 * UpdateItem and UpdateItem2 turn progress text into a result, state and percentage for one
 * attached unit. Each test builds its own objects and shares only the logger and the unit serial
 * constants from TestSupport.
 */
using System.Linq;
using VocomDevices.LocateDllApi.Constants;
using VocomInterface;
using VocomInterface.Data;
using Xunit;
using static VocomDevices.Tests.TestSupport;

namespace VocomDevices.Tests
{
    /// <summary>
    /// Serial numbers, channel-mapping rules and the parsing of update progress.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the logger is set again before every test
        /// runs.
        /// </summary>
        public RuleTests()
        {
            SetLogger();
        }

        [Fact]
        public void SerialNumbersAreNormalisedAndChecked()
        {
            Assert.Equal("SN7100001", VocomDefines.NormalizeSerialNumber("7100001"));
            Assert.Equal("SN7200002", VocomDefines.NormalizeSerialNumber("SN7200002"));
            Assert.Equal("SN7300003", VocomDefines.NormalizeSerialNumber("SN-7300003"));
            // The remaining inputs, including null, are expected to give an empty string rather
            // than an exception.
            Assert.Equal(string.Empty, VocomDefines.NormalizeSerialNumber("7400001"));
            Assert.Equal(string.Empty, VocomDefines.NormalizeSerialNumber("SN71000A1"));
            Assert.Equal(string.Empty, VocomDefines.NormalizeSerialNumber("12345678"));
            Assert.Equal(string.Empty, VocomDefines.NormalizeSerialNumber(null));

            Assert.True(VocomDefines.IsDeviceSerialNumber("7100001"));
            Assert.True(VocomDefines.IsDongleDeviceSerialNumber("7300003"));
            Assert.False(VocomDefines.IsDongleDeviceSerialNumber("7100001"));
            Assert.True(VocomDefines.IsNullOrEmpty(null));
            Assert.True(new Device(UsbUnit).IsDevice());
            Assert.False(new Device("123").IsDevice());

            var comparer = new DeviceSerialNumberComparer();
            Assert.True(comparer.Equals(new Device(UsbUnit), new Device(UsbUnit)));
            Assert.False(comparer.Equals(new Device(UsbUnit), new Device(WlanUnit)));
            // Two empty serial numbers are not equal, so devices without a serial never collapse
            // into one; the Distinct call below keeps 2 of the 3 devices because the repeated USB
            // unit is dropped.
            Assert.False(comparer.Equals(new Device(string.Empty), new Device(string.Empty)));
            Assert.Equal(2, new[] { new Device(UsbUnit), new Device(WlanUnit), new Device(UsbUnit) }.Distinct(comparer).Count());
        }

        [Fact]
        public void ChannelMappingNamesAndModesAreRecognised()
        {
            Assert.True(ChannelMappingDefines.IsDeviceConnectionMode("WIRELESS"));
            // The mode check is case-sensitive: upper-case WIRELESS passes, lower-case fails.
            Assert.False(ChannelMappingDefines.IsDeviceConnectionMode("wireless"));
            Assert.True(ChannelMappingDefines.IsSpecialDeviceParams("DONGLE"));
            Assert.True(ChannelMappingDefines.IsSpecialDeviceName("UNMAPPED"));
            Assert.False(ChannelMappingDefines.IsSpecialDeviceName("VOCOM II"));
            // TOUGHLIGHT paired with its default name passes, while DONGLE with the same default
            // name and a plain serial number with VOCOM II both fail.
            Assert.True(ChannelMappingDefines.IsSpecialDefaultDeviceName("TOUGHLIGHT", "VOCOM II TOUGH AND LIGHT"));
            Assert.False(ChannelMappingDefines.IsSpecialDefaultDeviceName("DONGLE", "VOCOM II TOUGH AND LIGHT"));
            Assert.False(ChannelMappingDefines.IsSpecialDefaultDeviceName("SN7100001", "VOCOM II"));
        }

        /// <summary>
        /// Folds the out parameters of GetValues into one tuple so a single Assert.Equal compares
        /// result, state and progress together.
        /// </summary>
        private static (ConfigApiResult, UpdateState, int) Values(UpdateItem item)
        {
            var result = item.GetValues(UsbUnit, out var state, out var progress);
            return (result, state, progress);
        }

        [Fact]
        public void UpdateProgressIsParsedInBothFormats()
        {
            var item = new UpdateItem();
            var updates = 0;
            item.Updated += (sender, e) => updates++;
            item.Attach(UsbUnit);

            // Old format is a leading status number, a state word and a percentage; "0 upload 40%"
            // gives Success, Upload, 40.
            Assert.True(item.UpdateProgressHandler("0 upload 40%"));
            Assert.Equal((ConfigApiResult.Success, UpdateState.Upload, 40), Values(item));
            // progress=150 is expected to map to the Update state with progress capped at 100; the
            // identical second message is expected not to raise Updated, so three accepted
            // messages give two updates.
            item.UpdateProgressHandler("0 progress=150");
            item.UpdateProgressHandler("0 progress=150");
            Assert.Equal((ConfigApiResult.Success, UpdateState.Update, 100), Values(item));
            Assert.Equal(2, updates);
            // A non-zero leading status gives Missmatch, while state and progress keep the
            // previous Update and 100.
            item.UpdateProgressHandler("4 reboot 5");
            Assert.Equal((ConfigApiResult.Missmatch, UpdateState.Update, 100), Values(item));
            // A blank message is rejected and returns false.
            Assert.False(item.UpdateProgressHandler(" "));
            // Asking for a unit other than the attached one, or asking after Detach, returns
            // NullPointer.
            Assert.Equal(ConfigApiResult.NullPointer, item.GetValues(WlanUnit, out _, out _));
            item.Detach();
            Assert.Equal(ConfigApiResult.NullPointer, Values(item).Item1);

            var item2 = new UpdateItem2();
            item2.Attach(UsbUnit);
            // UpdateItem2 reads key=value pairs; UPDATE2 with status 0 and 30% gives Success,
            // Update2, 30.
            item2.UpdateProgressHandler("UpdateTask=1 UpdateState=UPDATE2 UpdateStatus=0 UpdateProgress=30%");
            Assert.Equal((ConfigApiResult.Success, UpdateState.Update2, 30), Values(item2));
            item2.UpdateProgressHandler("UpdateTask=1 UpdateState=ERROR UpdateStatus=4 UpdateProgress=30%");
            // The old-format line is expected to be ignored by UpdateItem2, so the ERROR values
            // with status 4 (Missmatch, Error, 30) remain.
            item2.UpdateProgressHandler("0 upload 40%");
            Assert.Equal((ConfigApiResult.Missmatch, UpdateState.Error, 30), Values(item2));
            // WAIT with status 0 brings back Success and takes the new 50%, but the state stays
            // Error.
            item2.UpdateProgressHandler("UpdateTask=1 UpdateState=WAIT UpdateStatus=0 UpdateProgress=50%");
            Assert.Equal((ConfigApiResult.Success, UpdateState.Error, 50), Values(item2));
        }
    }
}
