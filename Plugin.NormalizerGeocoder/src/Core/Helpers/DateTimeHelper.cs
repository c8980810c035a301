using System;

namespace Plugin.NormalizerGeocoder.Core.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The same moment as seen in the given time zone (the geocoding quota's zone).
        /// </summary>
        public static DateTime GetDateTimeInPST(DateTime dateTime, TimeZoneInfo timeZoneInfo)
        {
            return TimeZoneInfo.ConvertTime(dateTime, timeZoneInfo);
        }
    }
}
