// Replacement for MvvmCross written for this project: a log provider that writes to the console
// or to a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace MvvmCross.Logging
{
    /// <summary>
    /// Writes each entry as one line "time [LEVEL] name: message" (then the exception) to the
    /// console, or to a file when a path is given. Entries below <see cref="MinimumLevel"/> are
    /// dropped.
    /// </summary>
    public class MvxTextWriterLogProvider : IMvxLogProvider
    {
        private static readonly object _writeLock = new object();
        private static readonly AsyncLocal<Stack<string>> _nestedContext = new AsyncLocal<Stack<string>>();

        private readonly string _filePath;

        public MvxTextWriterLogProvider(string filePath = null, MvxLogLevel minimumLevel = MvxLogLevel.Trace)
        {
            _filePath = filePath;
            MinimumLevel = minimumLevel;
        }

        public MvxLogLevel MinimumLevel { get; set; }

        public IMvxLog GetLogFor(Type type) => GetLogFor(type?.FullName ?? "Default");

        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));

        public IMvxLog GetLogFor(string name) => new TextWriterLog(this, name);

        public IDisposable OpenNestedContext(string message)
        {
            var stack = _nestedContext.Value ?? (_nestedContext.Value = new Stack<string>());
            stack.Push(message);
            return new Popper(stack);
        }

        public IDisposable OpenMappedContext(string key, string value) => OpenNestedContext(key + "=" + value);

        internal void Write(MvxLogLevel level, string name, string message, Exception exception)
        {
            var context = _nestedContext.Value;
            var contextText = context != null && context.Count > 0 ? " {" + string.Join("/", context.ToArray()) + "}" : string.Empty;
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}: {4}",
                DateTime.Now, level.ToString().ToUpperInvariant(), name, contextText, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }

            lock (_writeLock)
            {
                if (string.IsNullOrEmpty(_filePath))
                {
                    Console.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(_filePath, line + Environment.NewLine);
                }
            }
        }

        private sealed class Popper : IDisposable
        {
            private readonly Stack<string> _stack;
            private bool _disposed;

            public Popper(Stack<string> stack)
            {
                _stack = stack;
            }

            public void Dispose()
            {
                if (!_disposed && _stack.Count > 0)
                {
                    _stack.Pop();
                }

                _disposed = true;
            }
        }

        private sealed class TextWriterLog : IMvxLog
        {
            private readonly MvxTextWriterLogProvider _provider;
            private readonly string _name;

            public TextWriterLog(MvxTextWriterLogProvider provider, string name)
            {
                _provider = provider;
                _name = name;
            }

            public bool IsLogLevelEnabled(MvxLogLevel logLevel) => logLevel >= _provider.MinimumLevel;

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (!IsLogLevelEnabled(logLevel))
                {
                    return false;
                }

                if (messageFunc == null)
                {
                    return true;
                }

                var message = messageFunc() ?? string.Empty;
                if (formatParameters != null && formatParameters.Length > 0)
                {
                    try
                    {
                        message = string.Format(CultureInfo.InvariantCulture, message, formatParameters);
                    }
                    catch (FormatException)
                    {
                        message = message + " " + string.Join(", ", formatParameters);
                    }
                }

                _provider.Write(logLevel, _name, message, exception);
                return true;
            }
        }
    }
}
