/*
 * Runs one pass over the Vocom2 units: it installs a console log, points both registry DLL paths
 * at a library beside the executable, and names a units file through an environment variable. It
 * then starts the device gate, waits for the first completed list cycle, and prints every unit
 * found. The first listed unit is selected, its status and configuration are read, and it is
 * paired to this machine. The list is read again before the pairing state is printed and the gate
 * stopped.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using VocomInterface.Logging;
using VocomInterface.Settings;

namespace VocomDevices.Example
{
    /// <summary>
    /// Finds the units of the stand-in, selects one, reads its status and configuration, and pairs it.
    /// Usage: VocomDevices.Example.exe [units file]
    /// </summary>
    public static class Program
    {
        private class ConsoleLog : ILog
        {
            /// <summary>
            /// Only warning and error pass, since LogLevel counts up from trace; debug and info
            /// calls print nothing and return false.
            /// </summary>
            public bool IsActive(LogLevel logLevel) => logLevel >= LogLevel.warning;

            public bool Print(LogLevel logLevel, string message, string callerName)
            {
                if (IsActive(logLevel))
                    Console.WriteLine($"[{logLevel}] {callerName}: {message}");

                return IsActive(logLevel);
            }

            public bool Debug(string message, string callerName) => Print(LogLevel.debug, message, callerName);

            public bool Info(string message, string callerName) => Print(LogLevel.info, message, callerName);

            public bool Warning(string message, string callerName) => Print(LogLevel.warning, message, callerName);

            public bool Error(string message, string callerName) => Print(LogLevel.error, message, callerName);

            /// <summary>
            /// Exceptions are logged at error level, with the exception's message appended to the
            /// text.
            /// </summary>
            public bool Exception(string message, Exception ex, string callerName) => Print(LogLevel.error, message + " " + ex.Message, callerName);
        }

        private class LangResources : IDeviceLangResources
        {
            public string Variant1Naming => "Vocom2-BT";

            public string Variant2Naming => "Vocom2-S";

            public string Variant3Naming => "Vocom3-WB";

            public string ToolTipDeviceConnection => "Connection";

            public string ToolTipDeviceState => "State";

            public string PairingNotInfo => "Not paired";

            public string Paired => "Paired";

            public string PairingIsOtherInfo => "Paired to another tester";

            public string MsgNoDeviceAvailable => "No device available";
        }

        public static void Main(string[] args)
        {
            Logger.SetInstance(new ConsoleLog());

            var stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libvocomsim.so");
            // Both registry values name the same library, so Vocom2Registry.LocateDll and
            // ConfigDll return it instead of their defaults; they are set before the gate exists.
            Registry.SetValue(Vocom2Registry.KeyName, "LocateDll", stub);
            Registry.SetValue(Vocom2Registry.KeyName, "ConfigDll", stub);
            // The units file is the first argument, or stubs/units.txt relative to the working
            // directory, made absolute.
            Environment.SetEnvironmentVariable("VOCOM_STUB_UNITS", Path.GetFullPath(args.Length > 0 ? args[0] : "stubs/units.txt"));

            var gate = new Vocom2DeviceGate(new LangResources());
            var found = new ManualResetEvent(false);
            gate.DeviceListUpdateCycleComplete += (sender, e) => found.Set();
            gate.Start();
            // Waits at most 10 seconds; on timeout it goes on with whatever list the gate has,
            // then allows 500 ms more.
            found.WaitOne(10000);
            Thread.Sleep(500);

            var devices = gate.GetDevices();
            foreach (var device in devices)
                Console.WriteLine($"{device.SerialNumber} {device.VariantName} <{device.Name}> {device.ConnectionType} {device.State} {device.PairingState}: KL30 {device.BatteryVoltage} V, {device.Temperature} °C, SF2 {device.Sf2FirmwareVersion}");

            if (devices.Count == 0)
            {
                Console.WriteLine("No units found");
                // With no units the gate is still stopped before returning.
                gate.Stop();
                return;
            }

            var serialNumber = devices[0].SerialNumber;
            gate.SelectDevice(serialNumber);
            Console.WriteLine($"Selected: {gate.CurrentDevice.SerialNumber} <{gate.CurrentDevice.Name}>");
            Console.WriteLine($"Status: {gate.GetDeviceStatus(gate.GetDevice(serialNumber))}, KL15 {gate.GetDevice(serialNumber).Kl15V} V");
            // The configuration comes back through the out value and is printed after the call's
            // result.
            Console.WriteLine($"Configuration: {gate.GetDeviceConfiguration(serialNumber, out var config)} <{config}>");
            Console.WriteLine($"Pairing: {gate.PairDevice(serialNumber, Environment.MachineName)}");

            // Reads the unit list again, so the pairing state printed next comes from a read after
            // PairDevice.
            gate.UdateDeviceList();
            Console.WriteLine($"Paired: {gate.CurrentDevice.PairingState} to {gate.CurrentDevice.TesterId}");
            gate.Stop();
        }
    }
}
