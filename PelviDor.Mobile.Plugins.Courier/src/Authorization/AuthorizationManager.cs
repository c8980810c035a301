/*
 * Supplies a bearer token for courier API calls, reusing a stored one while it is still valid and
 * otherwise fetching a new one. Configure must be called before GetTokenAsync. GetTokenAsync reads
 * the token and its expiry from the token holder and asks the validator whether the token is
 * usable. On any other state it posts a client-credentials form to the authorization endpoint. A
 * fresh token is written back to the holder with its lifetime so later calls can reuse it.
 * Failures and cancellation come back as response objects rather than exceptions; the one
 * exception is a call made before Configure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Plugins.Courier.Common;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public class AuthorizationManager : IAuthorizationManager
    {
        /// <summary>
        /// Replaced on each Configure call; it stays null until the first call, which IsConfigured
        /// reports.
        /// </summary>
        protected AuthorizationConfiguration Configuration { get; private set; }
        protected ITokenHolder TokenHolder { get; }
        protected ITokenValidator TokenValidator { get; }
        protected bool IsConfigured => Configuration != null;

        /// <summary>
        /// Either dependency may be injected; null falls back to the Preferences-backed token
        /// holder and the expiry-based validator.
        /// </summary>
        public AuthorizationManager(
            ITokenHolder tokenHolder = null,
            ITokenValidator tokenValidator = null)
        {
            TokenHolder    = tokenHolder    ?? new TokenHolder();
            TokenValidator = tokenValidator ?? new TokenValidator();
        }

        public void Configure(AuthorizationConfiguration configuration)
        {
            Configuration = configuration
                ?? throw new ArgumentNullException(nameof(configuration));
        }

        public async Task<CourierServiceResponse<string>> GetTokenAsync(
            CancellationToken cancellationToken = default)
        {
            if (!IsConfigured)
            {
                throw new InvalidOperationException(
                    "The object isn't configured. You need to call Configure first.");
            }
            var response = await TokenHolder.GetTokenAsync();
            // Only a Valid state returns the stored token; both DoesNotExist and IsExpired fall
            // through to a fresh request.
            if (TokenValidator.ValidateToken(response.Token, response.ExpiresAt)
                == TokenStateEnum.Valid)
            {
                return CourierServiceResponse<string>.GetSucess(response.Token);
            }
            return await RequestTokenFromApiAsync(cancellationToken);
        }

        private async Task<CourierServiceResponse<string>> RequestTokenFromApiAsync(
            CancellationToken cancellationToken)
        {
            try
            {
                // Form fields of an OAuth client-credentials grant; the ClientSecretId setting is
                // sent as client_secret.
                var dictionary = new Dictionary<string, string>
                                 {
                                     { "client_id", Configuration.ClientId },
                                     { "client_secret", Configuration.ClientSecretId },
                                     { "external_id", Configuration.ExternalId },
                                     { "grant_type", "client_credentials" },
                                     { "scope", "courier" }
                                 };
                using var content = new FormUrlEncodedContent(dictionary);
                using var message = new HttpRequestMessage();
                message.Content = content;
                message.Method  = HttpMethod.Post;
                // AuthorizationURI is a format template whose {0} receives BaseURI; for example
                // "{0}/Token" with BaseURI "B" gives "B/Token". The result must be an absolute
                // URI, or new Uri throws and the general catch turns that into an error response.
                var requestUri = string.Format(Configuration.AuthorizationURI,
                                               Configuration.BaseURI);
                message.RequestUri = new Uri(requestUri);
                var client = await HttpClientHolder.GetHttpClientAsync();
                // Cancellation is checked here before sending, again after a successful status,
                // and again after parsing, so no token is stored once cancellation has been seen.
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse<string>.GetCancelled();
                }
                var response = await client.SendAsync(message, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    return CourierServiceResponse<string>.GetError(
                        await ErrorInfo.GetErrorInfoAsync(response));
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse<string>.GetCancelled();
                }

                var responseContent = await response.Content.ReadAsStringAsync();
                // Expects a JSON body with access_token and expires_in, where expires_in is a
                // whole number of seconds.
                var apiResponse = JsonConvert.DeserializeObject<AuthorizationApiResponse>(responseContent);
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse<string>.GetCancelled();
                }
                // Stored before returning so the next GetTokenAsync call finds it; with expires_in
                // 3600 the token counts as valid for one hour from now.
                await TokenHolder.SetTokenAsync(apiResponse.AccessToken, apiResponse.ExpiresIn);
                return CourierServiceResponse<string>.GetSucess(apiResponse.AccessToken);
            }
            catch (TaskCanceledException)
            {
                // HttpClient also raises TaskCanceledException when it times out, so a timeout is
                // reported as Cancelled too.
                return CourierServiceResponse<string>.GetCancelled();
            }
            catch (Exception exception)
            {
                // Any other failure, such as a malformed JSON body or a bad URI, becomes an
                // exception_error response carrying the message and stack trace.
                return CourierServiceResponse<string>.GetError(ErrorInfo.GetErrorInfo(exception));
            }
        }

        /// <summary>
        /// Private mapping of the token endpoint's JSON reply; only AccessToken and ExpiresIn are
        /// read by the manager.
        /// </summary>
        private class AuthorizationApiResponse
        {
            [JsonProperty(PropertyName = "access_token")]
            public string AccessToken { get; set; }
            [JsonProperty(PropertyName = "expires_in")]
            public int ExpiresIn { get; set; }
            [JsonProperty(PropertyName = "token_type")]
            public string TokenType { get; set; }
            public string Scope { get; set; }
        }
    }
}
