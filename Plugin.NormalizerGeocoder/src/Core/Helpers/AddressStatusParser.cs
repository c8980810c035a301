/*
 * Turns the status text of a geocoding reply into an AddressStatusType, so that callers branch on
 * an enum value.
 */
using Plugin.NormalizerGeocoder.Core.Entities;

namespace Plugin.NormalizerGeocoder.Core.Helpers
{
    internal static class AddressStatusParser
    {
        /// <summary>
        /// Maps the geocoding service's status text to the address status.
        /// </summary>
        internal static AddressStatusType GetStatus(string status)
        {
            // Matching is exact and case-sensitive, so null, "ok" or any text not listed gives
            // OTHER.
            switch (status)
            {
                case "OK":
                    return AddressStatusType.OK;
                case "ZERO_RESULTS":
                    return AddressStatusType.ZERO_RESULTS;
                case "OVER_DAILY_LIMIT":
                    return AddressStatusType.DAILY_LIMIT;
                case "OVER_QUERY_LIMIT":
                    return AddressStatusType.USAGE_LIMIT;
                // An invalid request is reported as EMPTY_INPUT, and two statuses below share
                // EXCEPTION.
                case "INVALID_REQUEST":
                    return AddressStatusType.EMPTY_INPUT;
                case "REQUEST_DENIED":
                case "UNKNOWN_ERROR":
                    return AddressStatusType.EXCEPTION;
                default:
                    return AddressStatusType.OTHER;
            }
        }
    }
}
