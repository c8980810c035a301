/*
 * Describes a request to retry a parcel pickup. The service places the tracking number in the URI,
 * and the reason is the only form field sent.
 */
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Plugins.Courier.Models
{
    public class RetryInfo
    {
        public string TrackingNumber { get; set; }
        public RetryReasonEnum Reason { get; set; }

        /// <summary>
        /// Initialises a new instance for the retry
        /// </summary>
        /// <param name="trackingNumber">Pickup number</param>
        /// <param name="reason">Reason for the retry</param>
        /// <exception cref="ArgumentNullException"><paramref name="trackingNumber"/> is <c>null</c></exception>
        public RetryInfo(string trackingNumber, RetryReasonEnum reason)
        {
            // Only the tracking number is null-checked, since an enum value cannot be null.
            TrackingNumber = trackingNumber ?? throw new ArgumentNullException(nameof(trackingNumber));
            Reason         = reason;
        }

        internal virtual IDictionary<string, string> GetContentDictionary()
        {
            return new Dictionary<string, string>
                   {
                       { "reason", GetReasonForApi() }
                   };
        }

        /// <summary>
        /// Maps the reason to the API's text: WrongCode gives wrong_code, while BoxSize and any
        /// undefined enum value fall to the default and give box_size.
        /// </summary>
        private string GetReasonForApi()
        {
            switch (Reason)
            {
                case RetryReasonEnum.WrongCode:
                    return "wrong_code";
                case RetryReasonEnum.BoxSize:
                default:
                    return "box_size";
            }
        }
    }
}
