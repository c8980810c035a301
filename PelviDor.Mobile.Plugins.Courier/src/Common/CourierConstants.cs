/*
 * Holds string keys and fixed values shared across the plugin: storage keys for the token and its
 * expiry, request field names and values for a client-credentials token request, field names for
 * depositing a parcel, a duplicate-tracking error code, and retry reason values.
 */
namespace PelviDor.Mobile.Plugins.Courier.Common
{
    public static class CourierConstants
    {
        public const string TOKEN_STORE_KEY = "CourierToken";

        public const string TOKEN_EXPIRESIN_STORE_KEY = "CourierTokenExpiresIn";

        public const string AUTHORIZATION_CLIENTID_KEY = "client_id";

        public const string AUTHORIZATION_CLIENTSECRET_KEY = "client_secret";

        public const string AUTHORIZATION_EXTERNALID_KEY = "external_id";

        public const string AUTHORIZATION_GRANTTYPE_KEY = "grant_type";

        /// <summary>
        /// Fixed value sent under the grant type key; client_credentials is the OAuth 2.0 grant in
        /// which a client authenticates with its own id and secret.
        /// </summary>
        public const string AUTHORIZATION_GRANTTYPE_VALUE = "client_credentials";

        public const string AUTHORIZATION_SCOPE_KEY = "scope";

        public const string AUTHORIZATION_SCOPE_VALUE = "courier";

        public const string DEPOSITPARCEL_HEIGHT_KEY = "height";

        public const string DEPOSITPARCEL_LABELCODE_KEY = "label_code";

        public const string DEPOSITPARCEL_LENGTH_KEY = "length";

        public const string DEPOSITPARCEL_RECIPIENTNOTIFICATION_KEY = "recipient_notification";

        public const string DEPOSITPARCEL_RECIPIENTPHONE_KEY = "recipient_phone";

        public const string DEPOSITPARCEL_TRACKING_KEY = "tracking";

        public const string DEPOSITPARCEL_WEIGHT_KEY = "weight";

        public const string DEPOSITPARCEL_WIDTH_KEY = "width";

        public const string DEPOSITPARCEL_ERROR_DUPLICATED_TRACKINGS = "duplicated_trackings";

        public const string RETRYPARCEL_REASON_KEY = "reason";

        public const string RETRYPARCEL_REASON_WRONGCODE_VALUE = "wrong_code";

        public const string RETRYPARCEL_REASON_BOXSIZE_VALUE = "box_size";
    }
}
