using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Plugins.Courier.Models
{
    /// <summary>
    /// Basic deposit data; all three values are required at construction.
    /// </summary>
    public class ParcelInfo
    {
        public string Tracking { get; set; }
        public string LabelCode { get; set; }
        public string RecipientPhone { get; set; }

        /// <summary>
        /// Initialises a new instance for the basic parcel information
        /// </summary>
        /// <param name="tracking">Pickup number</param>
        /// <param name="labelCode">Last 4 numbers of the pickup number </param>
        /// <param name="recipientPhone">Recipients phone number</param>
        /// <exception cref="ArgumentNullException">Any of the arguments is <c>null</c></exception>
        public ParcelInfo(string tracking, string labelCode, string recipientPhone)
        {
            Tracking      = tracking ?? throw new ArgumentNullException(nameof(tracking));
            LabelCode     = labelCode ?? throw new ArgumentNullException(nameof(labelCode));
            RecipientPhone = recipientPhone ?? throw new ArgumentNullException(nameof(recipientPhone));
        }

        /// <summary>
        /// Form field names must match the API; a subclass adds its own fields to this dictionary.
        /// </summary>
        internal virtual IDictionary<string, string> GetContentDictionary()
        {
            return new Dictionary<string, string>
                   {
                       { "label_code", LabelCode },
                       { "recipient_phone", RecipientPhone },
                       { "tracking", Tracking }
                   };
        }
    }
}
