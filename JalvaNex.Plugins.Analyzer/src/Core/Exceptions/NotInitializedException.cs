/*
 * Exception raised when logging is attempted while App Center reports itself disabled.
 */
using System;

namespace JalvaNex.Plugins.Analyzer.Core.Exceptions
{
    public class NotInitializedException : Exception
    {
        public NotInitializedException(string message) : base(message)
        {
        }
    }
}
