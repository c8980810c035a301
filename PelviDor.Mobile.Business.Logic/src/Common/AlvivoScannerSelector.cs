/*
 * Narrows the providers the base ScannerSelector reports as supported by the device. Bluetooth SPP
 * providers are removed when the stored default Bluetooth device carries the configuration's
 * disabled-marker address, or when the configuration says to ignore the Bluetooth provider until
 * logoff.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class AlvivoScannerSelector : ScannerSelector
    {
        public IGeneralConfiguration GeneralConfiguration { get; }

        public AlvivoScannerSelector(IScannersRepository providersRepository, IGeneralConfiguration generalConfiguration) : base(providersRepository)
        {
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
        }

        public async override Task<IEnumerable<ScannerProvider>> SelectUsableProvidersAsync()
        {
            IEnumerable<ScannerProvider> usableProviders = await GetProvidersSupportedByDeviceAsync();

            // The default Bluetooth device is stored as JSON and is deserialized again on every
            // call.
            BluetoothDevice bluetoothDefault = JsonConvert.DeserializeObject<BluetoothDevice>(await GeneralConfiguration.GetConfigurationValueAsync(ConfigurationTypeEnum.DEFAULT_BLUETOOTH));
            if(bluetoothDefault.MacAddress == GeneralConfiguration.GetBluetoothDisabledKey() || GeneralConfiguration.GetIgnoreBluetoothBarcodeProviderUntilLogoffVAlue())
            {
                // Where is lazy, so the returned sequence is a deferred filter over the base
                // result.
                usableProviders = usableProviders.Where(p => p.Source != ScannerSourceEnum.BluetoothSPP);
            }
            return usableProviders;
        }
    }
}
