namespace VocomInterface.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Makes a config DLL call that writes its answer into a file, and reads that file.
    /// Without a file name the answer goes to a temporary file, deleted on <see cref="Dispose"/>.
    /// </summary>
    public sealed class ConfigApiStreamReader : IDisposable
    {
        /// <summary>
        /// A config DLL call that writes its answer for the unit into the file.
        /// </summary>
        public delegate ConfigApiResult ConfigApiDelegate(ConnectionItem endPoint, string fileName);

        private readonly bool isTemporary;

        private StreamReader reader;

        public ConfigApiResult Result { get; }

        public string FileName { get; }

        public Exception LastException { get; }

        public ConfigApiStreamReader(ConnectionItem endPoint, ConfigApiDelegate call, string fileName = null, bool allowEmpty = false)
        {
            isTemporary = fileName == null;
            FileName = fileName ?? Path.GetTempFileName();

            try
            {
                Result = call(endPoint, FileName);

                if (Result == ConfigApiResult.Success && !allowEmpty && new FileInfo(FileName).Length == 0)
                    Result = ConfigApiResult.Missing;
            }
            catch (Exception ex)
            {
                LastException = ex;
                Result = ConfigApiResult.Unknown;
            }
        }

        /// <summary>
        /// Reads the rest of the answer.
        /// </summary>
        public string ReadToEnd()
        {
            if (reader == null)
                reader = new StreamReader(FileName);

            return reader.ReadToEnd();
        }

        /// <summary>
        /// Starts the next read at the beginning of the answer.
        /// </summary>
        public void Reset()
        {
            reader?.Dispose();
            reader = null;
        }

        public void Dispose()
        {
            Reset();

            if (isTemporary)
                File.Delete(FileName);
        }
    }
}
