using System;
using System.Threading.Tasks;
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    /// <summary>
    /// Loads the configuration service once, from the configuration file of the app data folder,
    /// and hands the same instance to every caller.
    /// </summary>
    public class ConfigurationServiceLoader : IConfigurationServiceLoader
    {
        private readonly AsyncLazy<IConfigurationService> _configurationService;

        public ConfigurationServiceLoader(IStorageManager storageManager)
        {
            if (storageManager == null)
            {
                throw new ArgumentNullException(nameof(storageManager));
            }

            _configurationService = new AsyncLazy<IConfigurationService>(async () =>
            {
                var service = new ConfigurationService(storageManager);
                await service.LoadAsync();
                return service;
            });
        }

        public async Task<IConfigurationService> GetConfigurationServiceAsync()
        {
            return await _configurationService;
        }
    }
}
