/*
 * Defines exceptions for geofencing code: one for a general failure and one for use before setup,
 * each with the three usual constructors.
 */
using System;

namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    public class GeofencingException : Exception
    {
        public GeofencingException()
        {
        }

        public GeofencingException(string message) : base(message)
        {
        }

        public GeofencingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Derives from Exception, not GeofencingException, so a catch for GeofencingException does not
    /// catch this type.
    /// </summary>
    public class GeofencingNotInitializedException : Exception
    {
        public GeofencingNotInitializedException()
        {
        }

        public GeofencingNotInitializedException(string message) : base(message)
        {
        }

        public GeofencingNotInitializedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
