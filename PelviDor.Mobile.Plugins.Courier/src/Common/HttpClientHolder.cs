/*
 * Lazily creates one HttpClient shared by every courier request in the process. A one-slot
 * semaphore keeps concurrent first callers from creating two instances, and later calls still pass
 * through the semaphore.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.Courier.Common
{
    internal static class HttpClientHolder
    {
        private static readonly SemaphoreSlim _httpClientCreateSemaphore = new SemaphoreSlim(1, 1);

        private static HttpClient _httpClient;

        public static async Task<HttpClient> GetHttpClientAsync()
        {
            try
            {
                await _httpClientCreateSemaphore.WaitAsync();
                return _httpClient ?? (_httpClient = new HttpClient());
            }
            finally
            {
                _httpClientCreateSemaphore.Release();
            }
        }
    }
}
