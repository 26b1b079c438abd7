namespace VocomInterface.Logging
{
    /// <summary>
    /// Log levels, from the most detailed on.
    /// </summary>
    public enum LogLevel
    {
        trace = 0,
        debug,
        info,
        warning,
        error,

        /// <summary>Logging of individual device data states.</summary>
        Debug = debug,

        /// <summary>Logging of each device operation.</summary>
        DebugAll = trace,
    }
}
