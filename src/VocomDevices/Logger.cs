/*
 * Holds one process-wide ILog and forwards each internal logging call to it, so code in this
 * assembly can log without passing a logger around. SetInstance must run before any other member
 * is used, because every forwarding method calls through the field without a check.
 */
using System;
using System.Runtime.CompilerServices;
using VocomInterface.Logging;

namespace VocomDevices
{
    public static class Logger
    {
        private static ILog loggerInstance = null;

        public static void SetInstance(ILog logger)
        {
            loggerInstance = logger;
        }

        internal static ILog GetInstance()
        {
            return loggerInstance;
        }

        internal static bool IsActive(LogLevel logLevel)
        {
            return loggerInstance.IsActive(logLevel);
        }

        /// <summary>
        /// CallerMemberName makes the compiler supply the calling method's name when no argument is
        /// given, so each message is tagged with its origin; the bool result is whatever the ILog
        /// returns.
        /// </summary>
        internal static bool Log(LogLevel logLevel, string message, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Print(logLevel, message, callerName);
        }

        internal static bool Debug(string message, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Debug(message, callerName);
        }

        internal static bool Info(string message, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Info(message, callerName);
        }

        internal static bool Warning(string message, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Warning(message, callerName);
        }

        internal static bool Error(string message, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Error(message, callerName);
        }

        internal static bool Exception(string message, Exception ex, [CallerMemberName] string callerName = null)
        {
            return loggerInstance.Exception(message, ex, callerName);
        }
    }
}
