namespace VocomDevices.Compression
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Implements an enumeration for tar.gz and tar format supported file archives.
    /// </summary>
    public static class Tar
    {
        #region Methods

        /// <summary>
        /// Extract all file tree of the given tar.gz file comming from disk.
        /// </summary>
        public static IEnumerable<TarEntry> ExtractTarGz(string filename)
        {
            // The file opens on the first MoveNext, not on the call. It stays open until
            // enumeration ends or the enumerator is disposed.
            using (var stream = File.OpenRead(filename))
            {
                foreach (var file in ExtractTarGz(stream))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Extract all file tree of the given tar.gz file comming from stream.
        /// </summary>
        public static IEnumerable<TarEntry> ExtractTarGz(Stream stream)
        {
            // A GZipStream is not seekable, so copy it first to a MemoryStream
            using (var gzip = new GZipStream(stream, CompressionMode.Decompress))
            using (var memStr = new MemoryStream())
            {
                // The whole decompressed archive is held in memory, because TarEntry seeks and
                // reads the stream length, which the gzip stream cannot do.
                gzip.CopyTo(memStr);
                memStr.Seek(0, SeekOrigin.Begin);

                foreach (var file in ExtractTar(memStr))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Extract all file tree of the given tar file comming from disk.
        /// </summary>
        public static IEnumerable<TarEntry> ExtractTar(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                foreach (var file in ExtractTar(stream))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Extract all file tree of the given tar file comming from stream.
        /// </summary>
        public static IEnumerable<TarEntry> ExtractTar(Stream stream)
        {
            TarEntry entry;

            // Enumeration stops at the first header with a blank name. A stream that runs out also
            // leaves the name buffer zeroed and ends the loop.
            while ((entry = TarEntry.NextTarEntry(stream)) != null)
            {
                yield return entry;
            }
        }

        #endregion
    }
}
