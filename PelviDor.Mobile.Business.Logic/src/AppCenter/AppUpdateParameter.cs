/*
 * Parses a raw update-window parameter into StartDate and EndDate. The raw value holds up to two
 * timestamps separated by '§'. Both properties start at the creation time and are replaced only by
 * parts that are present. With only a start part, EndDate keeps the creation time, so any check at
 * or after creation finds the window's end already reached.
 */
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Globalization;

namespace PelviDor.Mobile.Business.Logic.AppCenter
{
    public class AppUpdateParameter
    {
        #region Public creators
        private const char _paramSeparator = '§';
        /// <summary>
        /// Exactly twelve digits with no separators: four-digit year, then month, day, 24-hour hour
        /// and minute.
        /// </summary>
        private const string _dateFormat = "yyyyMMddHHmm";

        #endregion Public creators

        #region Public properties

        public DateTime StartDate { get; set; } = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
        public DateTime EndDate { get; set; } = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

        #endregion Public properties

        #region Public constructors

        public AppUpdateParameter(string rawParam)
        {
            // RemoveEmptyEntries means a null, empty or separators-only value leaves both dates at
            // their defaults, and a leading separator does not count as an empty start part.
            var values = rawParam?.Split(new char[] { _paramSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (values == null || values.Length == 0)
            {
                return;
            }

            // Parsing uses the invariant culture; a malformed part throws instead of falling back to
            // defaults.
            if (!DateTime.TryParseExact(values[0], _dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDate))
            {
                throw new ArgumentException($"The parameter value is invalid ({rawParam}). The 'StartDateToUpdateVersion' part is incorrectly formatted.", nameof(rawParam));
            }

            StartDate = startDate;

            // Only the first two parts are read, and any further parts are ignored.
            if (values.Length > 1)
            {
                if (!DateTime.TryParseExact(values[1], _dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var endDate))
                {
                    throw new ArgumentException($"The parameter value is invalid ({rawParam}). The 'EndDateToForceUpdateVersion' part is incorrectly formatted.", nameof(rawParam));
                }

                EndDate = endDate;
            }
        }
        #endregion Public constructors
    }
}
