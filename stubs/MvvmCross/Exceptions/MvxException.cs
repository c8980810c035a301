// Replacement for MvvmCross written for this project: the framework's exception type.
using System;
using System.Globalization;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException()
        {
        }

        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(string messageFormat, params object[] messageFormatArguments)
            : base(Format(messageFormat, messageFormatArguments))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(Format(messageFormat, formatArguments), innerException)
        {
        }

        /// <summary>
        /// Unlike MvvmCross, which passes the format and arguments to string.Format with the
        /// current culture, this stub formats with the invariant culture and skips formatting when
        /// no arguments are given.
        /// </summary>
        private static string Format(string messageFormat, object[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
            {
                return messageFormat;
            }

            return string.Format(CultureInfo.InvariantCulture, messageFormat, arguments);
        }
    }

    public static class MvxExceptionExtensions
    {
        public static string ToLongString(this Exception exception)
        {
            return exception?.ToString() ?? string.Empty;
        }

        public static MvxException MvxWrap(this Exception exception, string message, params object[] args)
        {
            return new MvxException(exception, message, args);
        }
    }
}
