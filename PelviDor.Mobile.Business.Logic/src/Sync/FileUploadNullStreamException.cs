/*
 * Declares an exception type with no members of its own; its constructors only pass an optional
 * message and inner exception to Exception.
 */
namespace PelviDor.Mobile.Business.Logic.Sync
{
    using System;

    public class FileUploadNullStreamException : Exception
    {
        public FileUploadNullStreamException()
        {
        }

        public FileUploadNullStreamException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the wrapped error as InnerException, so catchers can still reach the original
        /// cause and its stack trace.
        /// </summary>
        public FileUploadNullStreamException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
