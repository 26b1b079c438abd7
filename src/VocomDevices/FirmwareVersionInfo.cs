using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using VocomDevices.Compression;
using VocomDevices.LocateDllApi.Constants;

namespace VocomDevices
{
    /// <summary>
    /// This class allows the reading of the VERSION_INFO file inside the firmware zip file.
    /// </summary>
    public class FirmwareVersionInfo
    {
        /// <summary>
        /// Name of the file inside the firmware zip containing the version information.
        /// </summary>
        private const string VERSION_INFO = "VERSION_INFO";

        /// <summary>
        /// Keyword BOOT inside VERSION_INFO with version and path to boot firmware file.
        /// </summary>
        private const string BOOT = "BOOT";

        /// <summary>
        /// Keyword APP inside VERSION_INFO with version and path to application firmware file.
        /// </summary>
        private const string APP = "APP";

        /// <summary>
        /// Start of the path for the SF2 firmware inside the application firmware file.
        /// </summary>
        private const string SF2_FIRMWARE_PATH = "diag/Firmware/";

        /// <summary>
        /// Start of the file name for the SF2 firmware inside the application firmware file.
        /// </summary>
        private const string SF2_FIRMWARE_PREFIX = "sf2-";

        /// <summary>
        /// Version boot firmware file.
        /// </summary>
        public string BootFirmwareVersion { get; }

        /// <summary>
        /// Boot firmware file path.
        /// </summary>
        public string BootFirmwareFile { get; }

        /// <summary>
        /// Version application firmware file.
        /// </summary>
        public string AppFirmwareVersion { get; }

        /// <summary>
        /// Application firmware file path.
        /// </summary>
        public string AppFirmwareFile { get; }

        /// <summary>
        /// Version SF2 firmware file.
        /// </summary>
        public string SF2FirmwareVersion { get; private set; }

        /// <summary>
        /// Indicate that we have a SF2 secure firmware version (released version)
        ///
        /// SF2 Secure firmware version has no other characters than number between Major & Minor & Patch 
        ///     e.g.: sf2-fw-1.00.66.bin have 00 and 66 
        /// SF2 Unsecure firmware version has additional characters between Major & Minor & Patch 
        ///     e.g.: sf2-fw-1.00.62-501-01main.bin has 00 and 62-501-01main
        /// </summary>
        public bool IsSF2SecureFirmware
        {
            // SF2FirmwareVersion is set only by ExtractFirmwareVersionInfoFromZip. An instance
            // built directly with the constructor passes null here.
            get
            {
                return VocomFirmwareDefines.IsSF2SecureFirmware(this.SF2FirmwareVersion);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="firmwareVersionStream">Stream containing the content of the VERSION_INFO file from the firmware zip.</param>
        public FirmwareVersionInfo(Stream firmwareVersionStream)
        {
            // Disposing the reader also disposes the stream passed in.
            using (StreamReader reader = new StreamReader(firmwareVersionStream, Encoding.UTF8))
            {
                while (!reader.EndOfStream)
                {
                    // A line like "BOOT=1.2:boot.bin" becomes ["BOOT", "1.2", "boot.bin"]. '=' and
                    // ':' are treated the same, so their order does not matter.
                    string[] entry = reader.ReadLine().Split('=', ':');
                    // Lines with any other number of parts are skipped, such as a path that itself
                    // contains ':'. A repeated keyword overwrites the earlier values.
                    if (entry.Length == 3)
                    {
                        switch (entry[0])
                        {
                            case BOOT:
                                BootFirmwareVersion = entry[1];
                                BootFirmwareFile = entry[2];
                                break;

                            case APP:
                                AppFirmwareVersion = entry[1];
                                AppFirmwareFile = entry[2];
                                break;

                            default:
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts the VERSION_INFO file from the zip archive
        /// </summary>
        /// <param name="path">Path to the firmware zip file.</param>
        /// <returns>FirmwareVersionInfo object containing the version and path to boot and firmware files.</returns>
        public static FirmwareVersionInfo ExtractFirmwareVersionInfoFromZip(string path)
        {
            // BOOT and APP are checked before anything else is opened. AppFirmwareFile names the
            // zip entry that is read next.
            FirmwareVersionInfo firmwareVersionInfo = ExtractVersionInfoFileFromZip(path);

            if (string.IsNullOrEmpty(firmwareVersionInfo.BootFirmwareVersion) || string.IsNullOrEmpty(firmwareVersionInfo.BootFirmwareFile))
            {
                throw new FileNotFoundException($"Resource {BOOT} could not be found inside firmware file {Path.GetFileName(path)}");
            }

            if (string.IsNullOrEmpty(firmwareVersionInfo.AppFirmwareVersion) || string.IsNullOrEmpty(firmwareVersionInfo.AppFirmwareFile))
            {
                throw new FileNotFoundException($"Resource {APP} could not be found inside firmware file {Path.GetFileName(path)}");
            }

            // The APP file is read as a tar.gz archive, and the SF2 file is looked up inside it.
            TarEntry firmwareSf2Entry = ExtractSF2FirmwareFileFromZip(path, firmwareVersionInfo.AppFirmwareFile);
            if (firmwareSf2Entry == null)
            {
                throw new FileNotFoundException($"Resource {SF2_FIRMWARE_PREFIX} could not be found inside firmware file {firmwareVersionInfo.AppFirmwareFile}");
            }

            // The prefix and the last extension are removed, so "sf2-fw-1.00.66.bin" becomes
            // "fw-1.00.66".
            firmwareVersionInfo.SF2FirmwareVersion = Path.GetFileNameWithoutExtension(firmwareSf2Entry.Filename.Substring(SF2_FIRMWARE_PREFIX.Length));

            return firmwareVersionInfo;
        }

        /// <summary>
        /// This throws FileNotFoundException when the zip has no VERSION_INFO entry.
        /// </summary>
        private static FirmwareVersionInfo ExtractVersionInfoFileFromZip(string path)
        {
            using (Stream versionInfoStream = ExtractFileStreamFromZip(path, VERSION_INFO))
            {
                if (versionInfoStream == null)
                {
                    throw new FileNotFoundException($"Resource {VERSION_INFO} could not be found inside firmware file {Path.GetFileName(path)}");
                }

                return new FirmwareVersionInfo(versionInfoStream);
            }
        }

        private static TarEntry ExtractSF2FirmwareFileFromZip(string path, string appFirmwareFile)
        {
            using (Stream firmwareAppStream = ExtractFileStreamFromZip(path, appFirmwareFile))
            {
                // Returns the first matching file in archive order, or null when none matches.
                return Tar.ExtractTarGz(firmwareAppStream).FirstOrDefault(entry => entry.IsFile
                                                                              && entry.Directory.EndsWith(FirmwareVersionInfo.SF2_FIRMWARE_PATH)
                                                                              && entry.Filename.StartsWith(FirmwareVersionInfo.SF2_FIRMWARE_PREFIX));
            }
        }

        /// <summary>
        /// Entries are matched by file name only, so the first entry with that name in any folder
        /// wins. Returns null when nothing matches, and the caller disposes the result. The content
        /// is buffered so it stays readable after the archive is closed.
        /// </summary>
        internal static Stream ExtractFileStreamFromZip(string path, string file)
        {
            MemoryStream resultStream = null;
            using (ZipArchive archive = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (!entry.IsDirectory() && Path.GetFileName(entry.FullName) == file)
                    {
                        // The buffer is fixed at the entry's uncompressed Length. A MemoryStream
                        // over a supplied array cannot grow past it.
                        resultStream = new MemoryStream(new byte[entry.Length], true);
                        using (Stream entryStream = entry.Open())
                        {
                            entryStream.CopyTo(resultStream);
                        }
                        // Rewind so readers start at the first byte.
                        resultStream.Position = 0;
                        break;
                    }
                }
            }
            return resultStream;
        }
    }
}
