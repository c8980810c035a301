/*
 * Carries a geocoding failure as an exception with a fixed message and a GoogleStatus: either the
 * status it is given, or Error when it wraps another exception.
 */
using System;
using Plugin.NormalizerGeocoder.Core.Entities;

namespace Plugin.NormalizerGeocoder.Core.Services
{
    public class GoogleGeocodingException : Exception
    {
        public GoogleStatus Status { get; private set; }

        const string defaultMessage = "There was an error processing the geocoding " +
            "request. See Status or InnerException for more information.";

        public GoogleGeocodingException(GoogleStatus status)
            : base(defaultMessage)
        {
            Status = status;
        }

        public GoogleGeocodingException(Exception innerException)
            : base(defaultMessage, innerException)
        {
            // Wrapping another exception always reports Error as the status.
            Status = GoogleStatus.Error;
        }
    }
}
