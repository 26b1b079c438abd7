/*
 * Provides shared fixtures for the tests: a logger that records every message, fixed language
 * strings, a text description of three units, two mapping sections and a log module, and helpers
 * that build a Vocom2DeviceGate. NewGate sets the logger, writes the units text to a temporary
 * file named by an environment variable, writes gate settings to the registry and only then
 * constructs the gate, so all of them are in place at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using VocomInterface.Logging;
using VocomInterface.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VocomDevices.Tests
{
    /// <summary>
    /// The caller's log: keeps every message.
    /// </summary>
    public class TestLog : ILog
    {
        /// <summary>
        /// Read by tests after the code under test has logged; Print guards it with a lock on the
        /// list itself.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Every level is reported active, so callers that check the level first still log
        /// everything.
        /// </summary>
        public bool IsActive(LogLevel logLevel) => true;

        /// <summary>
        /// Stores each entry as level, caller and text, for example Info from Start with "ready"
        /// becomes "info Start: ready"; it always returns true.
        /// </summary>
        public bool Print(LogLevel logLevel, string message, string callerName)
        {
            lock (Messages)
                Messages.Add($"{logLevel} {callerName}: {message}");

            return true;
        }

        public bool Debug(string message, string callerName) => Print(LogLevel.debug, message, callerName);

        public bool Info(string message, string callerName) => Print(LogLevel.info, message, callerName);

        public bool Warning(string message, string callerName) => Print(LogLevel.warning, message, callerName);

        public bool Error(string message, string callerName) => Print(LogLevel.error, message, callerName);

        public bool Exception(string message, Exception ex, string callerName) => Print(LogLevel.error, message, callerName);
    }

    public class LangResources : IDeviceLangResources
    {
        public string Variant1Naming => "Vocom2-BT";

        public string Variant2Naming => "Vocom2-S";

        public string Variant3Naming => "Vocom3-WB";

        public string ToolTipDeviceConnection => "Connection";

        public string ToolTipDeviceState => "State";

        public string PairingNotInfo => "Not paired";

        public string Paired => "Paired";

        public string PairingIsOtherInfo => "Other tester";

        public string MsgNoDeviceAvailable => "No device";
    }

    /// <summary>
    /// Sets the log, the registry and the units of the stand-in, and creates gates on them.
    /// </summary>
    public static class TestSupport
    {
        /// <summary>
        /// Serial numbers of the three units in Units, without the SN prefix that
        /// NormalizeSerialNumber adds.
        /// </summary>
        public const string UsbUnit = "7100001", WlanUnit = "7200002", OtherUnit = "7300003";

        public static readonly TestLog Log = new TestLog();

        public static readonly LangResources Lang = new LangResources();

        /// <summary>
        /// A USB Vocom2-BT whose status is read with GetDeviceStatus, a WLAN Vocom3-WB that lists its status,
        /// a WLAN Vocom3-WB paired to another tester, two mapping sections and two log modules.
        /// </summary>
        public const string Units =
            "SerialNumber=7100001\nDeviceName=Tough\nDeviceVariant=Vocom2BT\nDeviceStatus=Ready\nConnectionType=USB\nIsPaired=NotPaired\n" +
            "PackageVersion=3.2.0\nErrorState=1\nDateTime=0\ndwKL30=24700\nTemp=41\nSmartCablePresent=1\nSf2FwVersion=31.00.66\nSf2FpgaVersion=2.1\n" +
            "Config.DeviceName=Tough\nConfig.UpdateFrequency=0\nSim.RebootTime=1500\n\n" +
            "SerialNumber=7200002\nDeviceName=Bay\nDeviceVariant=Vocom3WB\nDeviceStatus=Ready\nConnectionType=WLAN\nIsPaired=NotPaired\n" +
            "PackageVersion=4.0.20\nIsMulticast2=1\ndwKL30=800\nSf2FwVersion=1.00.62\nSf2FpgaVersion=3.0\nWlanSSID=Shop\nWlanQuality=High\n" +
            "Config.DeviceName=Bay\nConfig.UpdateFrequency=250\nSim.WiFi=Shop,Office\n\n" +
            "SerialNumber=7300003\nDeviceName=Away\nDeviceVariant=Vocom3WB\nDeviceStatus=Ready\nConnectionType=WLAN\nIsPaired=Other\n" +
            "PackageVersion=4.0.20\nIsMulticast2=1\nSf2FwVersion=1.0\nSf2FpgaVersion=1.0\n\n" +
            "SectionID=1\nMode=AUTO\nObject=SN7100001\nName=VOCOM II\n\n" +
            "SectionID=2\nMode=USB\nObject=DONGLE\nName=VOCOM II DONGLE\n\n" +
            "Module=VocomLocate\nLevel=INFO\n";

        public static void SetLogger()
        {
            Logger.SetInstance(Log);
        }

        /// <summary>
        /// Points the stand-in at a new file with those units.
        /// </summary>
        public static void SetUnits(string units)
        {
            // Each call makes a fresh temp file, so files from earlier gates are left unchanged;
            // the environment variable is set for this whole process.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, units);
            Environment.SetEnvironmentVariable("VOCOM_STUB_UNITS", path);
        }

        /// <summary>
        /// A gate on those units, with short times; further registry values as name/value pairs.
        /// </summary>
        public static Vocom2DeviceGate NewGate(string units = Units, params object[] settings)
        {
            SetLogger();
            SetUnits(units);

            // LocateDll and ConfigDll both point at the same libvocomsim.so in the test output
            // directory.
            var stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libvocomsim.so");
            // Defaults come first and caller settings are appended, so a repeated name is written
            // later and wins.
            var values = new List<object> { "LocateDll", stub, "ConfigDll", stub, "PreferredDevice", "0", "DeviceListUpdateTime", 50,
                "USBResponseValidTime", 60000, "WLANResponseValidTime", 60000, "IdleHysteresisTime", 300, "TimeAfterReboot", 60000 };
            values.AddRange(settings);

            // Settings must come as pairs with a string name: an odd count makes values[i + 1] out
            // of range and a non-string name fails the cast. Registry.SetValue stores int values
            // as DWORD and strings as REG_SZ, so PreferredDevice is written as the text "0".
            for (var i = 0; i < values.Count; i += 2)
                Registry.SetValue(Vocom2Registry.KeyName, (string)values[i], values[i + 1]);

            // Created last, after the logger, units file and registry values are in place.
            return new Vocom2DeviceGate(Lang);
        }

        /// <summary>
        /// Polls the condition for up to ten seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();

            // The condition is checked before each sleep, so an already true condition returns at
            // once; otherwise it polls every 20 ms and gives up once more than 10000 ms have
            // passed, roughly 500 polls.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                    return false;

                Thread.Sleep(20);
            }

            return true;
        }
    }
}
