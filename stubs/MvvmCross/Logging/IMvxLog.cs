// Replacement for MvvmCross written for this project: a named log.
using System;

namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
        /// <summary>
        /// Writes the message (built only when the level is enabled, formatted with the
        /// parameters if any) and returns whether the level is enabled. A null message function
        /// only asks whether the level is enabled.
        /// </summary>
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);

        bool IsLogLevelEnabled(MvxLogLevel logLevel);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);

        IMvxLog GetLogFor<T>();

        IMvxLog GetLogFor(string name);

        IDisposable OpenNestedContext(string message);

        IDisposable OpenMappedContext(string key, string value);
    }
}
