namespace VocomDevices.Compression
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Describes an object for store a tar entry
    /// </summary>
    public class TarEntry
    {
        #region Member

        private readonly byte[] content;

        #endregion

        #region Properties

        public string FullName { get; }

        public long Size { get; }

        public bool IsFile => !IsDirectory;

        public bool IsDirectory { get; }

        public string Directory { get; }

        public string Filename { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Reads one 512-byte header and its content, then leaves the stream on the next 512-byte
        /// boundary. The stream must be seekable and report its length.
        /// </summary>
        private TarEntry(Stream stream)
        {
            var buffer = new byte[100];

            // Entry's name stored within the first 100 bytes of the header
            stream.Read(buffer, 0, 100);
            FullName = Encoding.ASCII.GetString(buffer).Trim('\0');

            if (string.IsNullOrWhiteSpace(FullName))
            {
                // A blank name marks the end of the archive. No other property is set, and the
                // stream is left just past the name field.
                return;
            }

            // Entry's size stored within 12 bytes at offset 124 of the header
            stream.Seek(24, SeekOrigin.Current);
            stream.Read(buffer, 0, 12);
            // The size field is octal text, so "00000001750" gives 1000.
            Size = Convert.ToInt64(Encoding.UTF8.GetString(buffer, 0, 12).Trim('\0').Trim(), 8);

            // After header is the entry's content
            stream.Seek(376, SeekOrigin.Current);

            IsDirectory = FullName.EndsWith("/", StringComparison.InvariantCulture);

            if (IsDirectory)
            {
                // No content is read for directories, so GetContent returns null for them.
                Filename = "";
                Directory = FullName;
            }
            else
            {
                Filename = Path.GetFileName(FullName);
                // Directory keeps the trailing separator, so "a/b/c.txt" gives "a/b/".
                Directory = FullName.Substring(0, FullName.Length - Filename.Length);

                // This stops a corrupt size from allocating more than the bytes left in the
                // stream.
                if (Size < 0 || Size > stream.Length - stream.Position)
                {
                    throw new InvalidDataException($"Tar entry '{FullName}' has an invalid size.");
                }

                content = new byte[Size];

                // Read whole entry content to memory
                stream.Read(content, 0, content.Length);
            }

            // Tar content will be padded to 512 byte blocks

            // Advance stream to next 512 byte block
            var offset = (512 - (stream.Position % 512)) % 512;
            stream.Seek(offset, SeekOrigin.Current);
        }

        #endregion

        #region Methods

        public static TarEntry NextTarEntry(Stream stream)
        {
            var entry = new TarEntry(stream);
            if (string.IsNullOrWhiteSpace(entry.FullName))
            {
                return null;
            }

            return entry;
        }

        public byte[] GetContent()
        {
            return content;
        }

        #endregion
    }
}
