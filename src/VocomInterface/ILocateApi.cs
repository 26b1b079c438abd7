/*
 * Declares the locate DLL's operations, so callers can depend on LocateApi or a substitute.
 * GetDeviceList2Ex reports success as a bool, and the others return a LocateApiResult with their
 * data in out parameters.
 */
namespace VocomInterface
{
    using System.Collections.Generic;
    using VocomInterface.Builder.Config;
    using VocomInterface.Data;

    /// <summary>
    /// The locate DLL: unit list, channel mapping and module log levels.
    /// </summary>
    public interface ILocateApi
    {
        bool DllLoaded { get; }

        bool GetDeviceList2Ex(out List<Multicast2> deviceList);

        LocateApiResult GetDeviceNumbers(out List<uint> deviceNumbers);

        LocateApiResult GetDeviceInformation(uint sectionID, out InitInformationItem infoItem);

        LocateApiResult SetDeviceInformation(InitInformationItem infoItem);

        LocateApiResult GetLogLevel(string logModule, out string logLevel);

        LocateApiResult SetLogLevel(string logModule, string logLevel);
    }
}
