/*
 * Mirrors the return codes of the two native DLLs. LocateApi and ConfigApi cast each native int
 * straight to these enums, so every value must equal the code its DLL returns.
 */
namespace VocomInterface
{
    /// <summary>
    /// Result codes of the locate DLL.
    /// </summary>
    public enum LocateApiResult
    {
        Success = 0,
        Error = 1,
        Missing = 2,
        InternalLocateBusyState = 3,
        InternalLocateErrorState = 4,
        InternalLocateFinishState = 5,
        InternalLocateUnknownState = 6,
    }

    /// <summary>
    /// Result codes of the config DLL.
    /// </summary>
    public enum ConfigApiResult
    {
        /// <summary>
        /// The internal locate states appear here under other numbers than in LocateApiResult, so a
        /// value of one enum can't be cast to the other.
        /// </summary>
        Success = 0,
        Unknown = 1,
        NullPointer = 2,
        Missing = 3,
        Missmatch = 4,
        NoCertificate = 5,
        NoPackagesInformation = 6,
        PublicDiscoveryItemInvalidClient = 7,
        InternalLocateBusyState = 8,
        InternalLocateErrorState = 9,
        InternalLocateFinishState = 10,
        InternalLocateUnknownState = 11,
        CompleteReceived = 12,
    }
}
