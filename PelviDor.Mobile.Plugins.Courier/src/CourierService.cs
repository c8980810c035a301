/*
 * Implements the courier operations: depositing a parcel, retrying a pickup, cancelling a pickup
 * and listing a parcel's events. Every public call first validates and stores the given
 * configuration and passes the authorization fields to the authorization manager. It then builds
 * the request URI from the matching template, with BaseURI as {0} and, where needed, the tracking
 * number as {1}. Two helpers send the requests: one returns only a status and one deserializes a
 * JSON payload. Both obtain a bearer token, send through the shared HttpClient, and turn HTTP
 * failures and exceptions into response objects. Argument checks, configuration checks and URI
 * formatting run before the helpers' try blocks, so they can throw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Plugins.Courier.Authorization;
using PelviDor.Mobile.Plugins.Courier.Common;
using PelviDor.Mobile.Plugins.Courier.Models;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Plugins.Courier
{
    public class CourierService : ICourierService
    {
        /// <summary>
        /// Replaced by ConfigureAsync on each public call and read right after it to format the
        /// request URI, so it must be set before any URI is built.
        /// </summary>
        protected CourierConfiguration Configuration { get; private set; }

        /// <summary>
        /// Exposed so callers can reach the same token source; it defaults to an
        /// AuthorizationManager with the Preferences-backed holder.
        /// </summary>
        public IAuthorizationManager AuthorizationManager { get; }

        public CourierService(IAuthorizationManager authorizationManager = null)
        {
            AuthorizationManager = authorizationManager
                ?? new AuthorizationManager();
        }

        /// <summary>
        /// Validation runs first, so a null configuration throws ArgumentNullException from
        /// EnsureConfigurationIsValid. A configuration with any null or empty public property
        /// throws InvalidOperationException before anything is stored. The authorization manager is
        /// then reconfigured with a fresh copy of the relevant fields.
        /// </summary>
        private Task ConfigureAsync(CourierConfiguration configuration)
        {
            EnsureConfigurationIsValid(configuration);
            Configuration = configuration
                            ?? throw new ArgumentNullException(nameof(configuration));
            AuthorizationManager.Configure(new AuthorizationConfiguration
                                           {
                                               AuthorizationURI = configuration.AuthorizationURI,
                                               BaseURI          = configuration.BaseURI,
                                               ClientId         = configuration.ClientId,
                                               ClientSecretId   = configuration.ClientSecretId,
                                               ExternalId       = configuration.ExternalId,
                                               Username         = configuration.Username,
                                           });
            // Completes synchronously; the Task return type only lets callers await it.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Deposit parcel in the parcel drop off point
        /// </summary>
        /// <param name="configuration">Configuration to access the api</param>
        /// <param name="parcelInfo">Information of the parcel to deposit</param>
        public async Task<CourierServiceResponse<BoxInfo>> DepositParcelAsync(
            CourierConfiguration configuration,
            ParcelInfo parcelInfo,
            CancellationToken cancellationToken = default)
        {
            if (parcelInfo == null)
            {
                throw new ArgumentNullException(nameof(parcelInfo));
            }
            await ConfigureAsync(configuration);
            // The body is the form-encoded parcel dictionary; a ParcelDetailedInfo adds its size,
            // weight and notification fields through its overridden GetContentDictionary.
            var requestMessage = new HttpRequestMessage
                                 {
                                     Content = new FormUrlEncodedContent(parcelInfo.GetContentDictionary()),
                                     Method  = HttpMethod.Post,
                                 };
            // Only {0} is supplied here, so the deposit template must not reference {1}; for
            // example "{0}/deliveries" with BaseURI "B" gives "B/deliveries".
            var requestUri = string.Format(Configuration.DeliveryParcelURI,
                                           Configuration.BaseURI);
            requestMessage.RequestUri = new Uri(requestUri);
            var response = await ExecuteApiRequestWithResultAsync<BoxInfo>(requestMessage,
                                                                           cancellationToken);
            // The API reports a tracking number that is already registered with the code
            // duplicated_trackings; the existing pickup is then cancelled and the deposit
            // repeated. Error is non-null whenever Status is Error, so Code can be read without a
            // null check.
            if (response.Status == ResponseStatusEnum.Error && response.Error.Code == "duplicated_trackings")
            {
                var cancellationResponse = await CancelParcelAsync(configuration,
                                                                   parcelInfo.Tracking,
                                                                   cancellationToken);
                // If the cancel step is cancelled, the whole deposit stops with Cancelled instead
                // of retrying.
                if (cancellationResponse.Status == ResponseStatusEnum.Cancelled)
                {
                    return CourierServiceResponse<BoxInfo>.GetCancelled();
                }
                // A 404 from the cancel call is treated like success: HttpStatus "404" proceeds to
                // the new deposit, while "500" returns that error. Exception-based errors have an
                // empty HttpStatus and are also returned.
                if (cancellationResponse.Status != ResponseStatusEnum.Success
                    && cancellationResponse.Error.HttpStatus != ((int)HttpStatusCode.NotFound).ToString())
                {
                    return CourierServiceResponse<BoxInfo>.GetError(cancellationResponse.Error);
                }
                    
                // The recursive call builds a fresh request message, because an HttpRequestMessage
                // cannot be sent twice, and it fetches the token header again.
                return await DepositParcelAsync(configuration, parcelInfo, cancellationToken);
            }
            return response;
        }
        
        /// <summary>
        /// Deposit detailed parcel in the parcel drop off point
        /// </summary>
        /// <param name="configuration">Configuration to access the api</param>
        /// <param name="parcelInfo">Detailed information of the parcel to deposit</param>
        public Task<CourierServiceResponse<BoxInfo>> DepositDetailedParcelAsync(
            CourierConfiguration configuration,
            ParcelDetailedInfo parcelInfo,
            CancellationToken cancellationToken = default)
        {
            // ParcelDetailedInfo derives from ParcelInfo, so this reuses the shared deposit path,
            // including the duplicate handling; only the form body differs.
            return DepositParcelAsync(configuration, parcelInfo, cancellationToken);
        }

        /// <summary>
        /// Retry parcel pickup
        /// </summary>
        /// <param name="configuration">Configuration to access the api</param>
        /// <param name="retryInfo">parcel information of the parcel to retry</param>
        public async Task<CourierServiceResponse<BoxInfo>> RetryParcelAsync(
            CourierConfiguration configuration,
            RetryInfo retryInfo,
            CancellationToken cancellationToken = default)
        {
            if (retryInfo == null)
            {
                throw new ArgumentNullException(nameof(retryInfo));
            }
            await ConfigureAsync(configuration);
            var requestMessage = new HttpRequestMessage
                                 {
                                     Content = new FormUrlEncodedContent(retryInfo.GetContentDictionary()),
                                     Method  = HttpMethod.Post,
                                 };
            // The tracking number travels in the URI as {1}, while the body holds only the reason;
            // for example "{0}/deliveries/{1}/retry" with BaseURI "B" and tracking "T1" gives
            // "B/deliveries/T1/retry".
            var requestUri = string.Format(Configuration.DeliveryParcelRetryURI,
                                           Configuration.BaseURI,
                                           retryInfo.TrackingNumber);
            requestMessage.RequestUri = new Uri(requestUri);
            var response = await ExecuteApiRequestWithResultAsync<BoxInfo>(requestMessage, cancellationToken);
            return response;
        }

        /// <summary>
        /// Cancel <paramref name="trackingNumber"/> parcel pickup
        /// </summary>
        /// <param name="configuration">Configuration to access the api</param>
        /// <param name="trackingNumber">Tracking number of the parcel to cancel</param>
        /// <param name="cancellationToken">Cancellation token for the calls</param>
        public async Task<CourierServiceResponse> CancelParcelAsync(
            CourierConfiguration configuration,
            string trackingNumber,
            CancellationToken cancellationToken = default)
        {
            if (trackingNumber == null)
            {
                throw new ArgumentNullException(nameof(trackingNumber));
            }
            await ConfigureAsync(configuration);
            // A DELETE with no body; success carries no payload, so the non-generic helper is
            // used.
            var requestMessage = new HttpRequestMessage
                                 {
                                     Method = HttpMethod.Delete
                                 };
            // The template gets BaseURI as {0} and the tracking number as {1}; an empty tracking
            // string passes the null check and is formatted in as it is.
            var requestUri = string.Format(Configuration.DeliveryParcelCancelURI,
                                           Configuration.BaseURI,
                                           trackingNumber);
            requestMessage.RequestUri = new Uri(requestUri);
            var response = await ExecuteSimpleApiRequestAsync(requestMessage, cancellationToken);
            return response;
        }

        /// <summary>
        /// Get all the events for the <paramref name="trackingNumber"/> parcel
        /// </summary>
        /// <param name="configuration">Configuration to access the api</param>
        /// <param name="trackingNumber">Tracking number of the parcel</param>
        public async Task<CourierServiceResponse<List<EventInfo>>> GetParceEventsAsync(CourierConfiguration configuration, string trackingNumber, CancellationToken cancellationToken = default)
        {
            if (trackingNumber == null)
            {
                throw new ArgumentNullException(nameof(trackingNumber));
            }
            await ConfigureAsync(configuration);
            var requestMessage = new HttpRequestMessage
                                 {
                                     Method = HttpMethod.Get
                                 };
            // Follows the same {0}/{1} scheme; the reply is expected to be a JSON array, which
            // becomes a list of EventInfo.
            var requestUri = string.Format(Configuration.DeliveryParcelEventsURI,
                                           Configuration.BaseURI,
                                           trackingNumber);
            requestMessage.RequestUri = new Uri(requestUri);
            var response = await ExecuteApiRequestWithResultAsync<List<EventInfo>>(requestMessage, cancellationToken);
            return response;
        }

        /// <summary>
        /// Sends a request whose reply body is ignored. Cancellation is checked before fetching the
        /// token and again just before sending.
        /// </summary>
        private async Task<CourierServiceResponse> ExecuteSimpleApiRequestAsync(
            HttpRequestMessage requestMessage,
            CancellationToken cancellationToken)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse.GetCancelled();
                }
                var resultAuthorization = await AddAuthorizationHeaderAsync(requestMessage, cancellationToken);
                // The token result is a CourierServiceResponse<string>, which is also a
                // CourierServiceResponse, so it is returned as it is, with its error.
                if (resultAuthorization.Status == ResponseStatusEnum.Error)
                {
                    return resultAuthorization;
                }

                // Checked separately because the header helper skips the header only on Error.
                if (resultAuthorization.Status == ResponseStatusEnum.Cancelled)
                {
                    return CourierServiceResponse.GetCancelled();
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse.GetCancelled();
                }
                var response = await ExecuteApiRequestAsync(requestMessage);
                if (!response.IsSuccessStatusCode)
                {
                    return CourierServiceResponse.GetError(await ErrorInfo.GetErrorInfoAsync(response));
                }
                return CourierServiceResponse.GetSucess();
            }
            catch (TaskCanceledException)
            {
                // HttpClient raises this on timeout as well, so a timeout is reported as
                // Cancelled.
                return CourierServiceResponse.GetCancelled();
            }
            catch (HttpRequestException httpRequestException)
            {
                // Network-level failures are tagged communication_error; this catch must stay
                // ahead of the general one, which would otherwise take them.
                return CourierServiceResponse.GetError(ErrorInfo.GetErrorInfo(httpRequestException));
            }
            catch (Exception exception)
            {
                return CourierServiceResponse.GetError(ErrorInfo.GetErrorInfo(exception));
            }
        }

        /// <summary>
        /// Runs the same sequence as the simple helper, but on success reads the body and
        /// deserializes it to T with Newtonsoft. A JSON null body gives a Success response whose
        /// Object is null, and a malformed body ends in the general catch as exception_error.
        /// </summary>
        private async Task<CourierServiceResponse<T>> ExecuteApiRequestWithResultAsync<T>(
            HttpRequestMessage requestMessage,
            CancellationToken cancellationToken)
        where T : class
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse<T>.GetCancelled();
                }
                var resultAuthorization = await AddAuthorizationHeaderAsync(requestMessage,
                                                                            cancellationToken);
                if (resultAuthorization.Status == ResponseStatusEnum.Error)
                {
                    // Rewrapped because the token result is typed for string, not T; only its
                    // error is carried over.
                    return CourierServiceResponse<T>.GetError(resultAuthorization.Error);
                }

                if (resultAuthorization.Status == ResponseStatusEnum.Cancelled)
                {
                    return CourierServiceResponse<T>.GetCancelled();
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    return CourierServiceResponse<T>.GetCancelled();
                }
                var response = await ExecuteApiRequestAsync(requestMessage);
                if (!response.IsSuccessStatusCode)
                {
                    return CourierServiceResponse<T>.GetError(await ErrorInfo.GetErrorInfoAsync(response));
                }
                return CourierServiceResponse<T>.GetSucess(
                                                           JsonConvert.DeserializeObject<T>(
                                                                                            await response.Content
                                                                                                          .ReadAsStringAsync()));
            }
            catch (TaskCanceledException)
            {
                return CourierServiceResponse<T>.GetCancelled();
            }
            catch (HttpRequestException httpRequestException)
            {
                return
                    CourierServiceResponse<T>.GetError(ErrorInfo.GetErrorInfo(httpRequestException));
            }
            catch (Exception exception)
            {
                return CourierServiceResponse<T>.GetError(ErrorInfo.GetErrorInfo(exception));
            }
        }

        /// <summary>
        /// All requests go through the one client from HttpClientHolder, so that client's timeout
        /// applies to each of them.
        /// </summary>
        private async Task<HttpResponseMessage> ExecuteApiRequestAsync(HttpRequestMessage requestMessage)
        {
            return await (await HttpClientHolder.GetHttpClientAsync())
                .SendAsync(requestMessage);
        }

        /// <summary>
        /// Fetches a token through the authorization manager and attaches it as a Bearer header
        /// unless the fetch failed. The token result is returned so callers can act on Error or
        /// Cancelled. An exception from the manager, such as the not-configured
        /// InvalidOperationException, becomes an Error response.
        /// </summary>
        private async Task<CourierServiceResponse<string>> AddAuthorizationHeaderAsync(
            HttpRequestMessage requestMessage,
            CancellationToken cancellationToken)
        {
            try
            {
                var resultGetToken = await AuthorizationManager.GetTokenAsync(cancellationToken);
                if (resultGetToken.Status != ResponseStatusEnum.Error)
                {
                    requestMessage.Headers.Authorization =
                        new AuthenticationHeaderValue("Bearer",
                                                      resultGetToken.Object);
                }
                return resultGetToken;
            }
            catch (Exception exception)
            {
                return CourierServiceResponse<string>.GetError(ErrorInfo.GetErrorInfo(exception));
            }
        }

        /// <summary>
        /// Throws instead of returning a response, so configuration mistakes surface as exceptions
        /// from every public method before any network call.
        /// </summary>
        private void EnsureConfigurationIsValid(CourierConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            if (!configuration.IsValid())
            {
                throw new InvalidOperationException(
                                                    "The configuration is invalid. Some configurations might be missing");
            }
        }
    }
}
