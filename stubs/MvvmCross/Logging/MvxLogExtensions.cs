// Replacement for MvvmCross written for this project: the level shortcuts of IMvxLog.
using System;
using System.Globalization;

namespace MvvmCross.Logging
{
    /// <summary>
    /// Unlike the MvvmCross extensions, which throw ArgumentNullException for a null logger before
    /// logging, these methods make no null check. A null logger therefore fails with a
    /// NullReferenceException at its first member call.
    /// </summary>
    public static class MvxLogExtensions
    {
        public static bool IsTraceEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Trace);

        public static bool IsDebugEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Debug);

        public static bool IsInfoEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Info);

        public static bool IsWarnEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Warn);

        public static bool IsErrorEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Error);

        public static bool IsFatalEnabled(this IMvxLog logger) => logger.IsLogLevelEnabled(MvxLogLevel.Fatal);

        #region Trace

        public static void Trace(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Trace, messageFunc);

        public static void Trace(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Trace, AsFunc(message));

        public static void Trace(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Trace, message, args);

        public static void Trace(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Trace, exception, message, args);

        public static void TraceException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Trace, exception, message, args);

        #endregion

        #region Debug

        public static void Debug(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Debug, messageFunc);

        public static void Debug(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Debug, AsFunc(message));

        public static void Debug(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Debug, message, args);

        public static void Debug(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Debug, exception, message, args);

        public static void DebugException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Debug, exception, message, args);

        #endregion

        #region Info

        public static void Info(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Info, messageFunc);

        public static void Info(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Info, AsFunc(message));

        public static void Info(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Info, message, args);

        public static void Info(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Info, exception, message, args);

        public static void InfoException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Info, exception, message, args);

        #endregion

        #region Warn

        public static void Warn(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Warn, messageFunc);

        public static void Warn(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Warn, AsFunc(message));

        public static void Warn(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Warn, message, args);

        public static void Warn(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Warn, exception, message, args);

        public static void WarnException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Warn, exception, message, args);

        #endregion

        #region Error

        public static void Error(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Error, messageFunc);

        public static void Error(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Error, AsFunc(message));

        public static void Error(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Error, message, args);

        public static void Error(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Error, exception, message, args);

        public static void ErrorException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Error, exception, message, args);

        #endregion

        #region Fatal

        public static void Fatal(this IMvxLog logger, Func<string> messageFunc) => logger.Log(MvxLogLevel.Fatal, messageFunc);

        public static void Fatal(this IMvxLog logger, string message) => logger.Log(MvxLogLevel.Fatal, AsFunc(message));

        public static void Fatal(this IMvxLog logger, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Fatal, message, args);

        public static void Fatal(this IMvxLog logger, Exception exception, string message, params object[] args) => logger.LogFormat(MvxLogLevel.Fatal, exception, message, args);

        public static void FatalException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.LogFormat(MvxLogLevel.Fatal, exception, message, args);

        #endregion

        private static Func<string> AsFunc(string message) => () => message;

        private static void LogFormat(this IMvxLog logger, MvxLogLevel level, string message, object[] args)
        {
            logger.LogFormat(level, null, message, args);
        }

        private static void LogFormat(this IMvxLog logger, MvxLogLevel level, Exception exception, string message, object[] args)
        {
            if (!logger.IsLogLevelEnabled(level))
            {
                return;
            }

            logger.Log(level, AsFunc(message), exception, args);
        }
    }
}
