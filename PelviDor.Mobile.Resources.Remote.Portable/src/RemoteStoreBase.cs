/*
 * Provides the HTTP plumbing shared by the remote stores. A derived class supplies the base URL
 * and timeout, and its calls go through SafeRequest, which builds the path
 * "{version}/{relativeUrl}", sends it with one cached HttpClient and deserializes the reply into
 * T. The client is rebuilt when the timeout or base URL changes. It is dropped after any failed
 * JSON request and after every stream request. Its Authorization header is refreshed when the user
 * or password changes. JSON requests map 401 and 403 to their own exceptions, stream requests
 * reject null replies, and both paths log failures to the sync log before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace PelviDor.Mobile.Resources.Remote.Portable
{
    public abstract class RemoteStoreBase
    {
        /// <summary>
        /// This is the fixed third field of the Basic credential string, placed between the
        /// password and the device.
        /// </summary>
        private const string AuthenticationHeaderApplication = "1";
        private const string AuthenticationHeader = "Authorization";
        private const bool UseRestSharp = false; // use HttpClient instead

        /// <summary>
        /// One client serves all requests of this store instance until DisposeHttpClient clears it.
        /// </summary>
        private HttpClient _httpClient;

        private readonly FieldInfo _httpClientDisposedFieldInfo;

        public RemoteStoreBase()
        {
            // If the reflection lookup finds nothing, the field stays null and
            // MustRecreateHttpClient skips its disposed check.
            _httpClientDisposedFieldInfo = typeof(HttpClient).GetField("disposed", BindingFlags.Instance);
        }

        private IMvxJsonConverter _jsonConverter;

        protected abstract TimeSpan GetTimeout();
        protected abstract string GetServiceUrl();

        protected IMvxJsonConverter JsonConverter
        {
            // The converter is resolved from the MvvmCross container on first access and then
            // cached.
            get { return _jsonConverter ?? (_jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>()); }
        }

        /// <summary>
        /// Both start as "-2147483648", so the first GetHttpClient call sees a change and builds
        /// the header. The device ID is not tracked, so a new device alone does not rebuild an
        /// existing header.
        /// </summary>
        private string _lastPassword = int.MinValue.ToString();
        private string _lastUser = int.MinValue.ToString();

        /// <summary>
        /// Takes user, password and device from the body itself and sends the whole body as JSON
        /// with the default method, POST.
        /// </summary>
        protected Task<T> SafeRequest<T>(string relativeUrl, string version, IAuthenticatable requestBody) where T : new()
        {
            return SafeRequest<T>(relativeUrl, version,
                requestBody.UserName, requestBody.Password, requestBody.DeviceID, requestBody);
        }

        protected async Task<T> SafeRequest<T>(string relativeUrl, string version, string user, string password, string deviceId, object requestBody = null, HttpMethod method = null)
            where T : new()
        {
            // Only sync requests have a LastSnapshotID to trace; for any other body syncReq is
            // null and the log shows an empty value.
            var syncReq = requestBody as SyncRequestBaseClass;

            PelviDorResourcesBaseLog.Instance.Log(MvxLogLevel.Trace, () => $"({nameof(SafeRequest)}) {nameof(relativeUrl)}: {relativeUrl}, {nameof(syncReq.LastSnapshotID)}: {syncReq?.LastSnapshotID}");

            try
            {
                var response = await DoHttpClientRequestAsync<T>(relativeUrl, version, requestBody, user, password, deviceId, method);
                return response;
            }
            catch (Exception ex)
            {
                // Any failure drops the shared client, so the next request builds a fresh one with
                // a new header. The error is then logged and rethrown with its original stack.
                DisposeHttpClient();
                PelviDorResourcesBaseLog.Instance.Log(MvxLogLevel.Trace, () => $"({nameof(SafeRequest)}) error: {ex.Message}");
                await LoggingManager.Instance.LogSyncInfoAsync($"{nameof(SafeRequest)} request: {relativeUrl}, timeout: {GetTimeout().TotalSeconds}s, excp: {ex.GetType().Name} ({ex.Message})");
                throw;
            }
        }

        /// <summary>
        /// Unlike the JSON overload, T is unconstrained here, so value types such as bool are
        /// allowed.
        /// </summary>
        protected async Task<T> SafeRequest<T>(string relativeUrl, string version, string user, string password,
            string deviceId,
            Stream requestStream, bool logInfo = false)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var response = await DoHttpClientStreamRequest<T>(relativeUrl, version, user, password, deviceId, requestStream, logInfo);
                return response;
            }
            catch (HttpRequestException ex)
            {
                // Transport errors are tagged in Data with doLog = false and rethrown without a
                // sync-log entry. Other exceptions are logged with the elapsed time.
                ex.Data["doLog"] = false;
                throw;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogSyncInfoAsync($"{nameof(SafeRequest)} request: {relativeUrl}, elapsed time: {stopwatch.ElapsedMilliseconds}ms, timeout: {GetTimeout().TotalSeconds}s, excp: {ex.GetType().Name} ({ex.Message})");
                throw;
            }
            finally
            {
                // Runs on success too, so after every stream request the next call of either kind
                // creates a new client.
                DisposeHttpClient();
                stopwatch.Stop();
            }
        }

        private async Task<T> DoHttpClientRequestAsync<T>(string relativeUrl, string version, object requestBody, string user,
            string password,
            string deviceId, HttpMethod method = null)
        {
            HttpResponseMessage response = null;
            var url = version + "/" + relativeUrl;
            var httpClient = GetHttpClient(user, password, deviceId);

            // A null method falls through to POST. GET sends no body, and PUT serializes
            // requestBody with the JSON formatter.
            if (method == HttpMethod.Get)
            {
                response = await httpClient.GetAsync(url);
            }
            else if (method == HttpMethod.Put)
            {
                response = await httpClient.PutAsync(url, requestBody, new MediaTypeFormatterCollection().JsonFormatter);
            }
            else if (method == HttpMethod.Post || method == null)
            {
                response = await httpClient.PostAsJsonAsync(url, requestBody);
            }

            // A 401 becomes UnauthorizedException and a 403 becomes ForbiddenException, both with
            // the same message. Every other non-success status throws a plain Exception naming the
            // reason phrase and the status code.
            if (!response.IsSuccessStatusCode)
            {
                var ex = new Exception($"RemoteStore.MakeHttpClientRequest ({relativeUrl}): {response.ReasonPhrase } -> {response.StatusCode}");

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedException(ex.Message);
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new ForbiddenException(ex.Message);
                }

                throw ex;
            }
            else
            {
                // ReadAsAsync picks a formatter from the response content type and deserializes
                // the body into T.
                return await response.Content.ReadAsAsync<T>();
            }
        }

        async protected Task<T> DoHttpClientStreamRequest<T>(string relativeUrl, string version, string user,
            string password, string deviceId, Stream stream, bool logInfo = false)
        {
            using (var streamContent = new StreamContent(stream))
            {
                // The stream is sent untransformed as application/octet-stream, so any JSON in it
                // was serialized by the caller.
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                var response = await GetHttpClient(user, password, deviceId).PostAsync(version + "/" + relativeUrl, streamContent);

                // Unlike the JSON path, every failing status here, 401 and 403 included, throws a
                // plain Exception.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(
                        $"RemoteStore.MakeHttpClientStreamRequest ({relativeUrl}): {response.ReasonPhrase } -> {response.StatusCode}");
                }

                var result = await response.Content.ReadAsAsync<T>();

                // The summary is written before the null check, so replies that deserialize to
                // null are still recorded.
                if (logInfo)
                {
                    int statusCodeInt = response?.StatusCode != null ? (int)response.StatusCode : -1;

                    StringBuilder sb = new StringBuilder("");
                    sb.AppendLine("DoHttpClientStreamRequest response");
                    sb.AppendLine("    Request Url: " + response?.RequestMessage?.RequestUri?.ToString());
                    sb.AppendLine("    Status: " + string.Format("{0} ({1})", response?.StatusCode.ToString() ?? "", statusCodeInt));
                    sb.AppendLine("    ReasonPhrase: " + response?.ReasonPhrase?.ToString());
                    sb.AppendLine("    Response null? " + string.Format("{0}", response == null));
                    sb.AppendLine("    Response content null? " + string.Format("{0}", response?.Content == null));
                    sb.AppendLine("    Response content deserialized null? " + string.Format("{0}", result == null));

                    await LoggingManager.Instance.LogSyncInfoAsync(sb.ToString());
                }

                // Only reference-type results can be null; for bool or any other value type this
                // check never fires.
                if (result == null)
                {
                    throw new EmptyUploadResponseException();
                }

                return result;
            }
        }

        private string GetFullUrl(string relativeUrl, string version)
        {
            return GetServiceUrl() + version + "/" + relativeUrl;
        }

        private string GetAuthentication(string user, string pass, string device)
        {
            // Packs four colon-separated fields into Basic auth: user "u", password "p" and device
            // "d" give "u:p:1:d", encoded as "dTpwOjE6ZA==".
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass + ":" + AuthenticationHeaderApplication + ":" + device));
        }

        private HttpClient GetHttpClient(string user, string password, string deviceId)
        {
            // Timeout and BaseAddress are set only on a brand-new client, before its first
            // request, so a change to either has to go through a rebuild.
            if (MustRecreateHttpClient())
            {
                DisposeHttpClient();
                _httpClient = GetNewHttpClient();
                _httpClient.Timeout = GetTimeout();
                _httpClient.BaseAddress = new Uri(GetServiceUrl());


            }

            // The header is rebuilt when the credentials differ from the last ones applied, or
            // when it is missing, as on a client just created for the same user.
            if (user != _lastUser || password != _lastPassword || !_httpClient.DefaultRequestHeaders.Contains(AuthenticationHeader))
            {
                // Removing the header first keeps a single Authorization entry.
                _httpClient.DefaultRequestHeaders.Remove(AuthenticationHeader);

                foreach (var kvp in GetHeaders(user, password, deviceId))
                {
                    _httpClient.DefaultRequestHeaders.Add(kvp.Key, kvp.Value);
                }

                _lastUser = user;
                _lastPassword = password;
            }


            return _httpClient;
        }

        private HttpClient GetNewHttpClient()
        {
            return new HttpClient
            {
                DefaultRequestHeaders = { Accept = { new MediaTypeWithQualityHeaderValue("application/json") } }
            };
        }

        private bool MustRecreateHttpClient()
        {
            if (_httpClient == null)
            {
                return true;
            }

            // Compares against the derived class's current settings, so a changed Timeout or
            // ServiceUrl makes the next request use a new client.
            var timeout = GetTimeout();
            var uri = new Uri(GetServiceUrl());
            if (_httpClient.Timeout != timeout || _httpClient.BaseAddress != uri)
            {
                return true;
            }

            // When the reflected field was found, a client that has already been disposed is
            // replaced instead of reused.
            if (_httpClientDisposedFieldInfo != null)
            {
                var httpClientDisposed = _httpClientDisposedFieldInfo.GetValue(_httpClient);
                return httpClientDisposed != null && ((bool)httpClientDisposed);
            }

            return false;
        }

        private void DisposeHttpClient()
        {
            if (_httpClient != null)
            {
                _httpClient.Dispose();
                // Clearing the reference makes MustRecreateHttpClient return true on the next
                // request.
                _httpClient = null;
            }
        }

        private Dictionary<string, string> GetHeaders(string user, string password, string deviceId)
        {
            return new Dictionary<string, string> { { AuthenticationHeader, GetAuthentication(user, password, deviceId) } };
        }
    }
}
