/*
 * Wraps one IAsyncLoadable so that, however many callers ask concurrently, its LoadAsync completes
 * successfully at most once before the instance is handed out.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class AsyncLoadableFactory<T> : IAsyncLoadableFactory<T> where T : IAsyncLoadable
    {
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        private bool _isLoaded;

        protected T Instance { get; }

        public AsyncLoadableFactory(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            Instance = instance;
        }

        public async Task<T> LoadAndGetInstanceAsync()
        {
            await LoadInstanceAsync();

            return Instance;
        }

        private async Task LoadInstanceAsync()
        {
            try
            {
                // The semaphore serializes callers, so later ones wait for the first load and then
                // see _isLoaded. If LoadAsync throws, the flag stays false, the finally block
                // still releases the semaphore, and the next call retries the load.
                await _semaphoreSlim.WaitAsync();
                if (_isLoaded)
                {
                    return;
                }

                await Instance.LoadAsync();

                _isLoaded = true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
