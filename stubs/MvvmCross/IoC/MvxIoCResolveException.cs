// Replacement for MvvmCross written for this project: thrown when the container can't resolve a type.
using System;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message)
            : base(message)
        {
        }

        public MvxIoCResolveException(string messageFormat, params object[] messageFormatArguments)
            : base(messageFormat, messageFormatArguments)
        {
        }

        public MvxIoCResolveException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(innerException, messageFormat, formatArguments)
        {
        }
    }
}
