using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    /// <summary>
    /// Repository of platform-specific scanner providers (barcode readers)
    /// </summary>
    public class ScannersRepository : IScannersRepository
    {
        /// <summary>
        /// Currently available scan providers
        /// </summary>
        protected IReadOnlyList<ScannerProvider> AvailableProviders => _availableProviders;


        // repository of current abailable reader services
        private List<ScannerProvider> _availableProviders = new List<ScannerProvider>();


        /// <summary>
        /// Gets the barcode reader providers already initialized
        /// </summary>
        /// <returns></returns>
        public virtual Task<IEnumerable<ScannerProvider>> GetAvailableProvidersAsync()
        {
            return Task.FromResult(AvailableProviders as IEnumerable<ScannerProvider>);
        }

        /// <summary>
        /// Loads the list of scan providers given a list of handler classes
        /// </summary>
        public virtual void LoadProviders(IEnumerable<Type> providersTypes)
        {
            // Each call replaces the whole list, so earlier providers are dropped rather than
            // merged.
            _availableProviders = new List<ScannerProvider>();
            foreach (var providerType in providersTypes)
            {
                // Types not derived from ScannerProvider are skipped without error.
                if (ValidateProviderType(providerType))
                {
                    var provider = GetProvider(providerType);
                    _availableProviders.Add(provider);
                }
            }
        }

        /// <summary>
        /// Creates a new instance of a provider
        /// </summary>
        /// <param name="providerType"></param>
        /// <returns></returns>
        protected virtual ScannerProvider GetProvider(Type providerType)
        {
            // Needs a public parameterless constructor; the base constructor loads config
            // properties and known devices at this point.
            return (ScannerProvider) Activator.CreateInstance(providerType);
        }

        /// <summary>
        /// Allows to validate the provider type
        /// </summary>
        /// <param name="providerType"></param>
        /// <returns></returns>
        protected virtual bool ValidateProviderType(Type providerType)
        {
            return typeof (ScannerProvider).IsAssignableFrom(providerType);
        }
    }
}
