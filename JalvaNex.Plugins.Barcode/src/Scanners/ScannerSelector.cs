using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using JalvaNex.Plugins.Device.Core;
using MvvmCross;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    /// <summary>
    /// Scanner selection strategy
    /// </summary>
    public class ScannerSelector : IScannerSelector
    {
        private IDevice _device;

        /// <summary>
        /// Device reference
        /// </summary>
        protected IDevice Device => _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());

        /// <summary>
        /// Providers repository
        /// </summary>
        protected IScannersRepository ProvidersRepository => _providersRepository;

              
        // Providers collection reference
        private readonly IScannersRepository _providersRepository;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="providersRepository"></param>
        public ScannerSelector(IScannersRepository providersRepository)
        {
            _providersRepository = providersRepository;
        }
               

        /// <summary>
        /// Selects the topmost usable provider for barcode scanning (it was configured) and that supports the provided source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public virtual async Task<ScannerProvider> SelectProviderForScanAsync(ScannerSourceEnum source)
        {
            var supportedProviders = await GetProvidersSupportedByDeviceAsync();
            // Providers come back in repository order, so the first one with a matching source
            // wins.
            return supportedProviders.FirstOrDefault(p => p.Source == source);
        }

        /// <summary>
        /// Selects the topmost usable provider for barcode scanning
        /// </summary>
        public async Task<ScannerProvider> SelectProviderForScanAsync()
        {
            // Priority is built-in scanner hardware, then a camera with a software trigger, then
            // any other source with a software trigger; null if none qualifies.
            var supportedProviders = await GetProvidersSupportedByDeviceAsync();
            //choose scanner built-in scanner hardware
            var scannerProvider = supportedProviders.FirstOrDefault(p => p.Source == ScannerSourceEnum.Scanner);
            if (scannerProvider != null) return scannerProvider;
            //choose scanner from camera preview that supports software trigger
            var cameraScanner = supportedProviders.FirstOrDefault(p => p.Source == ScannerSourceEnum.Camera && p.Features.HasFlag(ScannerFeaturesEnum.SoftTrigger));
            if (cameraScanner != null) return cameraScanner;
            //choose the scanner, that supports software trigger from a list of usable scanners
            return supportedProviders.FirstOrDefault(p => p.Source != ScannerSourceEnum.Camera && p.Source != ScannerSourceEnum.Scanner && p.Features.HasFlag(ScannerFeaturesEnum.SoftTrigger));
        }

        /// <summary>
        /// Selects all usable providers for barcode scanning (that were configured)
        /// </summary>
        public virtual Task<IEnumerable<ScannerProvider>> SelectUsableProvidersAsync()
        {
            return GetProvidersSupportedByDeviceAsync();
        }

        /// <summary>
        /// Selects the first usable provider for barcode scanning that supports the provided source
        /// </summary>
        /// <param name="source"></param>
        public async Task<ScannerProvider> SelectUsableProviderAsync(ScannerSourceEnum source)
        {
            var supportedProviders = await GetProvidersSupportedByDeviceAsync();
            var provider = supportedProviders.FirstOrDefault(p => p.Source == source);
            return provider;

        }

        /// <summary>
        /// Gets scan providers supported by the current device
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<IEnumerable<ScannerProvider>> GetProvidersSupportedByDeviceAsync()
        {
            // Read once so every provider is checked against the same device identity.
            string manufacturer = Device.DeviceManufacturer;
            string model = Device.DeviceModel;
            var supportedProviders = new List<ScannerProvider>();
            foreach (var provider in await ProvidersRepository.GetAvailableProvidersAsync())
            {
                // Providers with no listed devices always pass this check.
                if (await provider.IsSupportedDeviceAsync(manufacturer, model))
                    supportedProviders.Add(provider);
            }
            return supportedProviders;
        }
    }
}
