namespace VocomInterface
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using VocomInterface.Builder.Config;
    using VocomInterface.Data;

    /// <summary>
    /// Wrapper of the native locate DLL. Its exports (cdecl, ANSI text, each returning a <see cref="LocateApiResult"/>):
    /// <list type="bullet">
    /// <item>int LocateGetDeviceList(char* buffer, int size): the units, a record of <see cref="Multicast2"/> Name=Value lines each, records split by an empty line</item>
    /// <item>int LocateGetDeviceNumbers(char* buffer, int size): the channel-mapping section IDs, comma separated</item>
    /// <item>int LocateGetDeviceInformation(unsigned sectionID, char* buffer, int size): the section's SectionID, Mode, Object and Name lines</item>
    /// <item>int LocateSetDeviceInformation(unsigned sectionID, const char* mode, const char* object, const char* name)</item>
    /// <item>int LocateGetLogLevel(const char* module, char* buffer, int size)</item>
    /// <item>int LocateSetLogLevel(const char* module, const char* level)</item>
    /// </list>
    /// </summary>
    public class LocateApi : ILocateApi
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int SectionTextOut(uint sectionID, StringBuilder buffer, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int SectionSet(uint sectionID, string mode, string obj, string name);

        private readonly NativeLibrary library;

        private readonly TextOut getDeviceList;

        private readonly TextOut getDeviceNumbers;

        private readonly SectionTextOut getDeviceInformation;

        private readonly SectionSet setDeviceInformation;

        private readonly NameTextOut getLogLevel;

        private readonly NameValueCall setLogLevel;

        public bool DllLoaded => library.Loaded;

        /// <summary>
        /// Loads the locate DLL at that path.
        /// </summary>
        public LocateApi(string dll)
        {
            library = new NativeLibrary(dll);
            getDeviceList = library.Bind<TextOut>("LocateGetDeviceList");
            getDeviceNumbers = library.Bind<TextOut>("LocateGetDeviceNumbers");
            getDeviceInformation = library.Bind<SectionTextOut>("LocateGetDeviceInformation");
            setDeviceInformation = library.Bind<SectionSet>("LocateSetDeviceInformation");
            getLogLevel = library.Bind<NameTextOut>("LocateGetLogLevel");
            setLogLevel = library.Bind<NameValueCall>("LocateSetLogLevel");
        }

        public bool GetDeviceList2Ex(out List<Multicast2> deviceList)
        {
            var buffer = NativeLibrary.NewBuffer();
            deviceList = null;

            if (Call(() => getDeviceList(buffer, buffer.Capacity)) != LocateApiResult.Success)
                return false;

            try
            {
                deviceList = NativeText.Records(buffer.ToString()).Select(NativeText.Parse<Multicast2>).ToList();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public LocateApiResult GetDeviceNumbers(out List<uint> deviceNumbers)
        {
            var buffer = NativeLibrary.NewBuffer();
            var result = Call(() => getDeviceNumbers(buffer, buffer.Capacity));

            deviceNumbers = result == LocateApiResult.Success ? buffer.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToList() : null;

            return result;
        }

        public LocateApiResult GetDeviceInformation(uint sectionID, out InitInformationItem infoItem)
        {
            var buffer = NativeLibrary.NewBuffer();
            var result = Call(() => getDeviceInformation(sectionID, buffer, buffer.Capacity));

            infoItem = result == LocateApiResult.Success ? NativeText.Parse<InitInformationItem>(buffer.ToString()) : null;

            return result;
        }

        public LocateApiResult SetDeviceInformation(InitInformationItem infoItem)
        {
            return Call(() => setDeviceInformation(infoItem.SectionID, infoItem.Mode, infoItem.Object, infoItem.Name));
        }

        public LocateApiResult GetLogLevel(string logModule, out string logLevel)
        {
            var buffer = NativeLibrary.NewBuffer();
            var result = Call(() => getLogLevel(logModule, buffer, buffer.Capacity));

            logLevel = result == LocateApiResult.Success ? buffer.ToString() : null;

            return result;
        }

        public LocateApiResult SetLogLevel(string logModule, string logLevel)
        {
            return Call(() => setLogLevel(logModule, logLevel));
        }

        private LocateApiResult Call(Func<int> call)
        {
            return DllLoaded ? (LocateApiResult)call() : LocateApiResult.Error;
        }
    }
}
