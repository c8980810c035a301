/*
 * Maps one parcel event from the API's JSON; the occurrence time is kept as the raw string,
 * without parsing.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Plugins.Courier.Models
{
    public class EventInfo
    {
        [JsonProperty(PropertyName = "tracking")]
        public string TrackingNumber { get; set; }
        [JsonProperty(PropertyName = "event_type")]
        public string EventType { get; set; }
        [JsonProperty(PropertyName = "occurred_on")]
        public string Date { get; set; }
    }
}
