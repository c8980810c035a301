/*
 * Plain data holder for one SMS, with its sender, recipient, delivery time, text and read state.
 */
namespace JalvaNex.Plugins.Sms.Core
{
    using System;

    public class SmsMessage
    {
        public int Id { get; set; }
        public string Sender { get; set; }
        public string Recipient { get; set; }
        public DateTime DeliveryTime { get; set; }
        public string Body { get; set; }
        public SmsStateEnum State { get; set; }
    }
}
