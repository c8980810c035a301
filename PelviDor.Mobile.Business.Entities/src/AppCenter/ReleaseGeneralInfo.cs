/*
 * Maps the short form of a release JSON object: id, version and short version strings, the enabled
 * flag, the upload time and the destination type, using snake_case Newtonsoft names.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.AppCenter
{
    public class ReleaseGeneralInfo
    {
        [JsonProperty(PropertyName = @"id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = @"version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = @"short_version")]
        public string ShortVersion { get; set; }

        [JsonProperty(PropertyName = @"enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// UploadeAt receives the "uploaded_at" value as a raw string with no date conversion.
        /// </summary>
        [JsonProperty(PropertyName = @"uploaded_at")]
        public string UploadeAt { get; set; }

        [JsonProperty(PropertyName = @"destination_type")]
        public string DestinationType { get; set; }
    }
}
