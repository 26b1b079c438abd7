/*
 * Builds firmware packages in memory and on disk and checks how version data is taken from them.
 * TarOf writes tar archives, GZip compresses them, and ZipOf puts an optional VERSION_INFO text
 * and the app archive into a zip file and returns its path. GateTests reuses these helpers to feed
 * firmware updates. The facts cover FirmwareVersionInfo and VocomFirmwareDefines on complete and
 * incomplete packages. They also cover tar entries read from streams and files, including a
 * corrupt size field, and U-Boot versions parsed from text or found inside a binary.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using VocomDevices.Compression;
using VocomDevices.LocateDllApi.Constants;
using Xunit;

namespace VocomDevices.Tests
{
    /// <summary>
    /// Firmware packages, tar archives and U-Boot versions.
    /// </summary>
    public class PackageTests
    {
        /// <summary>
        /// Each entry is a 512-byte header with the name at offset 0 and the size as 11 octal
        /// digits at offset 124, as in the tar format, then the data padded to a multiple of 512;
        /// null content gives size 0 and no data.
        /// </summary>
        internal static byte[] TarOf(params (string Name, string Content)[] entries)
        {
            var tar = new MemoryStream();

            foreach (var (name, content) in entries)
            {
                var header = new byte[512];
                Encoding.ASCII.GetBytes(name).CopyTo(header, 0);
                Encoding.ASCII.GetBytes(Convert.ToString(content?.Length ?? 0, 8).PadLeft(11, '0')).CopyTo(header, 124);
                tar.Write(header, 0, header.Length);

                var data = Encoding.ASCII.GetBytes(content ?? string.Empty);
                tar.Write(data, 0, data.Length);
                // For 600 bytes, 600 % 512 is 88, so 424 zero bytes follow; for 0 bytes, (512 - 0)
                // % 512 is 0, so no empty block is added.
                tar.Write(new byte[(512 - data.Length % 512) % 512], 0, (512 - data.Length % 512) % 512);
            }

            // Two zero blocks mark the end of the archive.
            tar.Write(new byte[1024], 0, 1024);
            return tar.ToArray();
        }

        internal static byte[] GZip(byte[] data)
        {
            var packed = new MemoryStream();

            // The GZipStream must be disposed before ToArray so its final block and trailer are
            // written; ToArray still works on the closed MemoryStream.
            using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                gzip.Write(data, 0, data.Length);

            return packed.ToArray();
        }

        internal static string ZipOf(string versionInfo, byte[] app)
        {
            // GetTempFileName creates the file, and ZipArchiveMode.Create does not open an
            // existing file, so it is deleted first.
            var path = Path.GetTempFileName();
            File.Delete(path);

            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // With null, no VERSION_INFO entry is written, which the tests use for packages
                // without version data.
                if (versionInfo != null)
                    using (var writer = new StreamWriter(zip.CreateEntry("VERSION_INFO").Open()))
                        writer.Write(versionInfo);

                using (var stream = zip.CreateEntry("images/app.tar.gz").Open())
                    stream.Write(app, 0, app.Length);
            }

            return path;
        }

        [Fact]
        public void FirmwarePackageVersionsComeFromVersionInfoAndTheSf2File()
        {
            // The directory entry placed before the sf2 file checks that the search passes over
            // it; the SF2 version is taken from the file name.
            var app = GZip(TarOf(("diag/", null), ("diag/Firmware/sf2-31.00.66.bin", "sf2")));
            var package = ZipOf("BOOT=2016.03:u-boot.bin\nAPP=4.1.0:app.tar.gz\n", app);

            var info = FirmwareVersionInfo.ExtractFirmwareVersionInfoFromZip(package);
            Assert.Equal(new[] { "2016.03", "u-boot.bin", "4.1.0", "app.tar.gz", "31.00.66" }, new[] { info.BootFirmwareVersion, info.BootFirmwareFile, info.AppFirmwareVersion, info.AppFirmwareFile, info.SF2FirmwareVersion });
            Assert.True(info.IsSF2SecureFirmware);
            Assert.Equal("4.1.0", VocomFirmwareDefines.ExtractUpdatePackageVersion(package, out var sf2FirmwareVersion, out var isSecure));
            Assert.Equal("31.00.66", sf2FirmwareVersion);
            Assert.True(isSecure);

            // Without VERSION_INFO the extraction throws, while ExtractUpdatePackageVersion
            // returns an empty string and reports not secure.
            var noVersionInfo = ZipOf(null, app);
            Assert.Throws<FileNotFoundException>(() => FirmwareVersionInfo.ExtractFirmwareVersionInfoFromZip(noVersionInfo));
            Assert.Equal(string.Empty, VocomFirmwareDefines.ExtractUpdatePackageVersion(noVersionInfo, out _, out isSecure));
            Assert.False(isSecure);
            // A VERSION_INFO with no BOOT line, or an app archive with no sf2 file, also throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => FirmwareVersionInfo.ExtractFirmwareVersionInfoFromZip(ZipOf("APP=4.1.0:app.tar.gz\n", app)));
            Assert.Throws<FileNotFoundException>(() => FirmwareVersionInfo.ExtractFirmwareVersionInfoFromZip(ZipOf("BOOT=1:b\nAPP=4.1.0:app.tar.gz\n", GZip(TarOf(("diag/Firmware/fw.bin", "x"))))));

            // This version string is not SF2 secure; 3.3.0 and null count as incompatible and
            // 3.3.1 does not.
            Assert.False(VocomFirmwareDefines.IsSF2SecureFirmware("1.00.62-501-01main"));
            Assert.True(VocomFirmwareDefines.IsIncompatibleFirmwareVersion("3.3.0"));
            Assert.True(VocomFirmwareDefines.IsIncompatibleFirmwareVersion(null));
            Assert.False(VocomFirmwareDefines.IsIncompatibleFirmwareVersion("3.3.1"));
        }

        [Fact]
        public void TarEntriesAreReadFromFilesAndStreams()
        {
            // The 600-byte entry spans two data blocks, so its size and content must be read past
            // the first block.
            var tar = TarOf(("diag/", null), ("diag/Firmware/sf2-31.00.66.bin", "abc"), ("readme.txt", new string('x', 600)));
            var entries = Tar.ExtractTar(new MemoryStream(tar)).ToList();

            Assert.Equal(new[] { "diag/", "diag/Firmware/sf2-31.00.66.bin", "readme.txt" }, entries.Select(entry => entry.FullName).ToArray());
            Assert.True(entries[0].IsDirectory);
            Assert.Equal("diag/Firmware/", entries[1].Directory);
            Assert.Equal("sf2-31.00.66.bin", entries[1].Filename);
            Assert.Equal("abc", Encoding.ASCII.GetString(entries[1].GetContent()));
            Assert.Equal(600, entries[2].Size);

            var tarGz = Path.GetTempFileName();
            File.WriteAllBytes(tarGz, GZip(tar));
            Assert.Equal(3, Tar.ExtractTarGz(tarGz).Count());
            var tarFile = Path.GetTempFileName();
            File.WriteAllBytes(tarFile, tar);
            Assert.Equal(600, Tar.ExtractTar(tarFile).Last().GetContent().Length);

            // The first entry has no data, so the second header starts at 512; its size field
            // becomes octal 77777777777, that is 8589934591 bytes, more than the stream holds,
            // which must raise InvalidDataException.
            Encoding.ASCII.GetBytes("77777777777").CopyTo(tar, 512 + 124);
            Assert.Throws<InvalidDataException>(() => Tar.ExtractTar(new MemoryStream(tar)).ToList());
        }

        [Fact]
        public void UBootVersionIsReadFromAStringOrABinary()
        {
            // Parsing splits out version, extended version, revision, creation date and time; text
            // with no Rev and date part throws.
            var info = new BootloaderVersionInfo("U-Boot 2016.03-00012-gabc Rev: 1.2 (Jan 01 2020 - 12:00:00)");
            Assert.Equal(new[] { "2016.03", "2016.03-00012-gabc", "1.2", "Jan 01 2020", "12:00:00" }, new[] { info.BootloaderVersion, info.BootloaderVersionEx, info.BootloaderRevision, info.BootloaderCreationDate, info.BootloaderCreationTime });
            Assert.Throws<InvalidOperationException>(() => new BootloaderVersionInfo("U-Boot 2016.03"));

            var binary = Path.GetTempFileName();
            // The same kind of text embedded among other bytes of a file is found; a file without
            // it throws.
            File.WriteAllBytes(binary, new byte[] { 0, 1, 2 }.Concat(Encoding.ASCII.GetBytes("U-Boot 2017.01 Rev: 7 (Feb 02 2021 - 08:30:00)")).Concat(new byte[] { 0, 3 }).ToArray());
            Assert.Equal("2017.01", BootloaderVersionInfo.ExtractVersionInfoFromBin(binary).BootloaderVersion);

            File.WriteAllBytes(binary, new byte[] { 0, 1, 2 });
            Assert.Throws<InvalidOperationException>(() => BootloaderVersionInfo.ExtractVersionInfoFromBin(binary));
        }
    }
}
