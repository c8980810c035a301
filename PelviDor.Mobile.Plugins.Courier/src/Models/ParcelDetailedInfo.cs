using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Plugins.Courier.Models
{
    /// <summary>
    /// Adds dimensions, weight and notification choice to the fields sent for a deposit.
    /// </summary>
    public class ParcelDetailedInfo: ParcelInfo
    {
        public bool RecipientNotification { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int Length { get; set; }
        public int Weight { get; set; }

        /// <summary>
        /// Initialised a new instance for detailed parcel information 
        /// </summary>
        /// <param name="tracking">Pickup number of the parcel</param>
        /// <param name="labelCode">Last digits of the pickup number (up to 4) to be put inside the box</param>
        /// <param name="recipientPhone">Recipient phone number</param>
        /// <param name="recipientNotification">Boolean indicating if the recipient should be notified</param>
        /// <param name="height">Height of the parcel</param>
        /// <param name="width">Width of the parcel</param>
        /// <param name="length">Length of the parcel</param>
        /// <param name="weight">Weight of the parcel</param>
        public ParcelDetailedInfo(
            string tracking,
            string labelCode,
            string recipientPhone,
            bool recipientNotification,
            int height,
            int width,
            int length,
            int weight)
        : base(tracking, labelCode, recipientPhone)
        {
            RecipientNotification = recipientNotification;
            Height                = height;
            Width                 = width;
            Length                = length;
            Weight                = weight;
        }

        /// <summary>
        /// The base dictionary is a new instance on each call, so adding keys here does not change
        /// shared state.
        /// </summary>
        internal override IDictionary<string, string> GetContentDictionary()
        {
            var baseResult = base.GetContentDictionary();
            baseResult.Add("height", Height.ToString());
            baseResult.Add("length", Length.ToString());
            // bool.ToString gives "True" or "False" with a capital first letter.
            baseResult.Add("recipient_notification", RecipientNotification.ToString());
            baseResult.Add("weight", Weight.ToString());
            baseResult.Add("width", Width.ToString());
            return baseResult;
        }
    }
}
