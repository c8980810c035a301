/*
 * Applies per-device-model barcode scanner settings to the providers inherited from
 * ScannersRepository. SetDeviceModelsConfigurationAsync walks the configurations and keeps those
 * whose manufacturer is "default" or that match the current device through CompareToCurrentDevice.
 * For each one it maps the reader engine to a provider id, finds that provider, registers the
 * device with it, and configures it with key/value pairs parsed by GetProviderConfigurations.
 * Device and the id mapper are resolved from the MvvmCross IoC container on first access and then
 * cached in their backing fields.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Device.Core;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class AlvivoScannerRepository : ScannersRepository, IAlvivoScannersRepository
    {
        /// <summary>
        /// Compared against the lowercased manufacturer; matching entries are applied whatever the
        /// current device is, and they are configured but never registered as a supported device.
        /// </summary>
        private const string DefaultProviderName = "default";

        public IDevice Device => _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());
        private IDevice _device;

        public IScannerProvidersIdsMapper ScannerProvidersIdsMapper => _scannerProvidersIdsMapper ?? (_scannerProvidersIdsMapper = Mvx.IoCProvider.Resolve<IScannerProvidersIdsMapper>());
        private IScannerProvidersIdsMapper _scannerProvidersIdsMapper;
        
        public async Task SetDeviceModelsConfigurationAsync(IEnumerable<DeviceModelConfiguration> deviceModelsConfiguration)
        {
            // Configurations are handled one at a time in input order, and each await finishes
            // before the next entry is examined.
            foreach (var configuration in deviceModelsConfiguration)
            {
                //En el caso del default es necesario reconfigurar por si se ha cambiado el usuario
                if (configuration.Manufacturer.ToLower() == DefaultProviderName || CompareToCurrentDevice(configuration))
                {
                    var providerId = await ScannerProvidersIdsMapper.GetProviderIdAsync(configuration.BarcodeReaderEngine);
                    // An engine with no mapped provider id is skipped without error.
                    if (providerId.IsNullOrEmpty())
                        continue;

                    // If the id names no provider in AvailableProviders, a matching configuration
                    // has no effect.
                    var provider = AvailableProviders.FirstOrDefault(p => p.Id == providerId);
                    if (provider != null)
                    {
                        //El NonConfigurable es el actual y no se hace falta volver nada a dar de alta
                        if (configuration.Manufacturer.ToLower() != DefaultProviderName)
                            await provider.AddSupportedDeviceAsync(configuration.Manufacturer, configuration.Model);

                        // ConfigureAsync runs only when at least one parameter was parsed, so an
                        // empty parameter string leaves the provider's current settings untouched.
                        IDictionary<string, string> providerConfigurations = GetProviderConfigurations(configuration);
                        if (providerConfigurations != null && providerConfigurations.Count > 0)
                            await provider.ConfigureAsync(providerConfigurations);
                    }
                }
            }
        }

        /// <summary>
        /// Manufacturer and model are both compared case-insensitively, and the null-conditional
        /// calls make two null models count as equal: "X1"/"x1" with both models null returns true.
        /// </summary>
        public bool CompareToCurrentDevice(DeviceModelConfiguration deviceModelConfig)
        {
            if (deviceModelConfig.Manufacturer.ToLower() == Device.DeviceManufacturer.ToLower())
                return (deviceModelConfig.Model?.ToLower() == Device.DeviceModel?.ToLower());

            return false;
        }

        /// <summary>
        /// Parses "key=value§key=value" into a dictionary, for example "a=1§b=2" gives a→"1" and
        /// b→"2". Null configuration or blank text gives an empty dictionary. Only the first two
        /// '=' parts are kept, so "a=1=2" stores a→"1". A repeated key makes Add throw
        /// ArgumentException, and a segment without '=' throws IndexOutOfRangeException.
        /// </summary>
        public IDictionary<string, string> GetProviderConfigurations(DeviceModelConfiguration deviceModelConfig)
        {
            IDictionary<string, string> retVal = new Dictionary<string, string>();
            if (deviceModelConfig != null && !String.IsNullOrWhiteSpace(deviceModelConfig.BarcodeReaderEngineParameters))
            {
                //'§' is a special char, so we avoid split by this key
                string[] deviceParametersArray = deviceModelConfig.BarcodeReaderEngineParameters.Split('§');
                foreach (var deviceParameter in deviceParametersArray)
                {
                    string[] deviceParameterKeyValue = deviceParameter.Split('=');
                    retVal.Add(deviceParameterKeyValue[0], deviceParameterKeyValue[1]);
                }
            }
            return retVal;
        }
    }
}
