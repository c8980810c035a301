using System;

namespace PelviDor.Mobile.Application.Core.Exceptions
{
    /// <summary>
    /// <see cref="PhotoEmptyException"/> manages the error of photo empty exception.
    /// </summary>
    public class PhotoEmptyException : Exception
    {
        /// <summary>
        /// See <see cref = "PhotoEmptyException" />
        /// </summary>
        /// <param name = "message" > error message. </param>
        public PhotoEmptyException(string message) : base(message)
        {
        }
    }
}
