/*
 * Parses a U-Boot banner such as "U-Boot <version> Rev: <revision> (<date>-<time>)" into separate
 * fields, either from a string or from the first banner found in a file read as text; input that
 * doesn't match throws InvalidOperationException.
 */
using System;
using System.IO;
using System.Text;

namespace VocomDevices
{
    public class BootloaderVersionInfo
    {
        private const string UBOOT = "U-Boot";
        private const string REV = "Rev:";

        public string BootloaderVersionRaw { get; }
        public string BootloaderVersion { get; }
        public string BootloaderVersionEx { get; }
        public string BootloaderRevision { get; }
        public string BootloaderCreationDate { get; }

        public string BootloaderCreationTime { get; }

        public BootloaderVersionInfo(string bootLoaderVersionString)
        {
            BootloaderVersionRaw = bootLoaderVersionString;

            // Only zero-length pieces are removed, so "U-Boot 1.2-3 Rev: 7 (A-B)" gives exactly "
            // 1.2-3 ", " 7 ", "A-B", but whitespace after ")" adds a fourth piece and fails the
            // check.
            var buf = bootLoaderVersionString.Split(new string[] {UBOOT, REV, "(", ")"},
                StringSplitOptions.RemoveEmptyEntries);
            if (buf.Length != 3)
            {
                throw new InvalidOperationException("Unknown U-Boot version input");
            }

            BootloaderVersionEx = buf[0].Trim();
            // Keeps the text before the first hyphen, so "1.2-3" gives "1.2".
            BootloaderVersion = BootloaderVersionEx.Split('-')[0].Trim();
            BootloaderRevision = buf[1].Trim();
            var dt = buf[2].Split('-');
            BootloaderCreationDate = dt[0].Trim();
            BootloaderCreationTime = dt[1].Trim();
        }

        public static BootloaderVersionInfo ExtractVersionInfoFromBin(string path)
        {
            using (var sr = new StreamReader(path, Encoding.Default, false))
            {
                var content = sr.ReadToEnd();

                var idx = content.IndexOf(UBOOT);
                if (idx >= 0)
                {
                    // The banner ends at the first ")" after "U-Boot", and that slice goes to the
                    // constructor.
                    int idx2 = content.IndexOf(")", idx);
                    if (idx2 > idx)
                    {
                        return new BootloaderVersionInfo(content.Substring(idx, idx2 - idx + 1));
                    }
                }
            }

            throw new InvalidOperationException("Unknown U-Boot binary input");
        }
    }
}
