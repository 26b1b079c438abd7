namespace VocomDevices.LocateDllApi.Constants
{
    /// <summary>
    /// VOCOM specific <see cref="ITraceService"/> defines.
    /// </summary>
    public static class VocomLoggingDefines
    {
        /// <summary>
        /// Defines possible logging levels for VOCOM modules
        /// </summary>
        public enum VocomLoggingLevelEnum
        {
            /// <summary>
            /// Logging level DEBUG (detailed information level)
            /// </summary>
            DEBUG = 0,

            /// <summary>
            /// Logging level INFO (minimum information level)
            /// </summary>
            INFO,

            /// <summary>
            /// Logging level WARNING (warning level; <see cref="ERROR"/> messages will also be logged)
            /// </summary>
            WARNING,

            /// <summary>
            /// Logging level ERROR (error level: only messages corresponding to unrecoverable errors will be logged)
            /// </summary>
            ERROR,

            /// <summary>
            /// No logging at all
            /// </summary>
            NONE
        }

        /// <summary>
        /// J2534 module name.
        /// </summary>
        public const string Modul_J2534 = "J2534";

        /// <summary>
        /// J2534-1 module name.
        /// </summary>
        public const string Modul_J2534_1 = "J2534-1";

        /// <summary>
        /// RP1210C module name.
        /// </summary>
        public const string Modul_RP1210C = "RP1210C";

        /// <summary>
        /// Vocom configuration module name.
        /// </summary>
        public const string Modul_VocomConfiguration = "VocomConfiguration";

        /// <summary>
        /// Vocom locate module name.
        /// </summary>
        public const string Modul_VocomLocate = "VocomLocate";

        /// <summary>
        /// Vocom service module name.
        /// </summary>
        public const string Modul_VocomService = "VocomService";

        /// <summary>
        /// Vocom configurator GUI module name.
        /// </summary>
        public const string Modul_VocomConfiguratorGUI = "VocomConfiguratorGUI";

        /// <summary>
        /// Vocom monitor module name.
        /// </summary>
        public const string Modul_VocomMonitor = "VocomMonitor";

        /// <summary>
        /// Log file maximum size configuration entry name.
        /// </summary>
        public const string Modul__StreamSize = "_StreamSize";

        /// <summary>
        /// Possible values for __StreamSize configuration entry.
        /// Declaration order is the same as order in <see cref="RegistryPersistenceWriter.STREAM_SIZE_MULTIPLICATORS"/>.
        /// </summary>
        public const string StreamSize_Infinite = "INFINITE";
    }
}
