namespace VocomInterface.Logging
{
    using System;

    /// <summary>
    /// The log of the library's caller; each call returns whether the message was written.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// True when messages of that level are written.
        /// </summary>
        bool IsActive(LogLevel logLevel);

        bool Print(LogLevel logLevel, string message, string callerName);

        bool Debug(string message, string callerName);

        bool Info(string message, string callerName);

        bool Warning(string message, string callerName);

        bool Error(string message, string callerName);

        bool Exception(string message, Exception ex, string callerName);
    }
}
