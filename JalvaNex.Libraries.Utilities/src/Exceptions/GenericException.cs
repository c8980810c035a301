/*
 * Exception type that only passes its message to Exception.
 */
using System;

namespace JalvaNex.Libraries.Utilities.Exceptions
{
    public class GenericException : Exception
    {
        public GenericException(string message) : base(message)
        {
        }
    }
}
