/*
 * Holds the settings that the authorization manager receives from the courier configuration to
 * build and send its token request.
 */
namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public class AuthorizationConfiguration
    {
        public string BaseURI { get; set; }
        public string AuthorizationURI { get; set; }
        public string ClientId { get; set; }
        public string ClientSecretId { get; set; }
        public string ExternalId { get; set; }
        public string Username { get; set; }
    }
}
