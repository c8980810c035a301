/*
 * Maps a detailed release JSON object onto properties through Newtonsoft JsonProperty names
 * written in snake_case. It covers app identity, version strings, provisioning profile data, size,
 * minimum OS, bundle and fingerprint values, download and install URLs, and several boolean flags.
 * Timestamps are kept as the raw strings the JSON carries. IsEmpty is the only computed member,
 * and it tells whether an app name arrived at all.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.AppCenter
{
    public class ReleaseDetailedInfo
    {
        [JsonProperty(PropertyName = @"id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = @"app_name")]
        public string AppName { get; set; }

        [JsonProperty(PropertyName = @"app_os")]
        public string AppOs { get; set; }

        [JsonProperty(PropertyName = @"app_display_name")]
        public string AppDisplayName { get; set; }

        [JsonProperty(PropertyName = @"version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = @"short_version")]
        public string ShortVersion { get; set; }

        [JsonProperty(PropertyName = @"release_notes")]
        public string ReleaseNotes { get; set; }

        [JsonProperty(PropertyName = @"provisioning_profile_name")]
        public string ProvisioningProfileName { get; set; }

        [JsonProperty(PropertyName = @"provisioning_profile_type")]
        public string ProvisioningProfileType { get; set; }

        /// <summary>
        /// Kept as the raw JSON string, so no date parsing or time zone handling happens here, and
        /// any format the server sends is accepted as is.
        /// </summary>
        [JsonProperty(PropertyName = @"provisioning_profile_expiry_date")]
        public string ProvisioningProfileExpiryDate { get; set; }

        [JsonProperty(PropertyName = @"is_provisioning_profile_syncing")]
        public bool IsProvisioningProfileSyncing { get; set; }

        /// <summary>
        /// Size is an int, so the JSON number must fit the Int32 range to deserialize into this
        /// property.
        /// </summary>
        [JsonProperty(PropertyName = @"size")]
        public int Size { get; set; }

        [JsonProperty(PropertyName = @"min_os")]
        public string MinOs { get; set; }

        [JsonProperty(PropertyName = @"device_family")]
        public string DeviceFamily { get; set; }

        [JsonProperty(PropertyName = @"android_min_api_level")]
        public string AndroidMinApiLevel { get; set; }

        [JsonProperty(PropertyName = @"bundle_identifier")]
        public string BundleIdentifier { get; set; }

        [JsonProperty(PropertyName = @"fingerprint")]
        public string Fingerprint { get; set; }

        /// <summary>
        /// Stored as the unparsed JSON string; callers that compare upload times must parse it
        /// themselves.
        /// </summary>
        [JsonProperty(PropertyName = @"uploaded_at")]
        public string UploadedAt { get; set; }

        [JsonProperty(PropertyName = @"download_url")]
        public string DownloadUrl { get; set; }

        [JsonProperty(PropertyName = @"app_icon_url")]
        public string AppIconUrl { get; set; }

        [JsonProperty(PropertyName = @"install_url")]
        public string InstallUrl { get; set; }

        [JsonProperty(PropertyName = @"destination_type")]
        public string DestinationType { get; set; }

        [JsonProperty(PropertyName = @"is_udid_provisioned")]
        public bool IsUdidProvisioned { get; set; }

        [JsonProperty(PropertyName = @"can_resign")]
        public bool CanResign { get; set; }

        [JsonProperty(PropertyName = @"enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Computed from AppName alone and never serialized back under a JSON name. A response with
        /// no "app_name", or with "app_name": "  ", leaves AppName null or blank, so IsEmpty is
        /// true even if other fields were filled.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(AppName);
    }
}
