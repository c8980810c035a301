using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using Newtonsoft.Json;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    /// <summary>
    /// Setting whose options are the paired Bluetooth devices. The chosen device's MAC address is
    /// passed to the barcode reader so its Bluetooth provider targets that device.
    /// </summary>
    public class ConfigurationBluetoothDevices : ConfigurationList
    {
        #region Attributes

        /// <summary>
        ///     Token to use to identify there are no devices loaded because there is no device configured.
        /// </summary>
        public const string BluetoothDisabledKey = "disabled";

        #endregion Attributes

        #region Properties

        /// <summary>
        ///     Indicates if the Bluetooth barcode reader provider has to be ignored until the next logoff.
        /// </summary>
        public bool IgnoreBluetoothBarcodeProviderUntilLogoff { get; private set; }

        /// <summary>
        ///     List of loaded bluetooth devices
        /// </summary>
        public ObservableCollection<BluetoothDevice> BluetoothDevicesList { get; private set; }

        /// <summary>
        /// Resolved from the IoC container on every access rather than injected, so it needs the
        /// container to be set up before the text is first read.
        /// </summary>
        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        protected IBluetoothManager BluetoothManager { get; }

        protected IBarcodeReader BarcodeReader { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        ///     Class constructor.
        /// </summary>
        /// <param name="configType"></param>
        /// <param name="barcodeReader">The barcodeReader, needed to restart the barcode bluetooth provider when the device changes</param>
        /// <param name="bluetoothManager"></param>
        /// <param name="generalConfiguration">Instance of <see cref="IGeneralConfiguration"/></param>
        /// <param name="parametersManager">Instance of <see cref="IParametersManager"/></param>
        public ConfigurationBluetoothDevices(ConfigurationTypeEnum configType,
                                             IBarcodeReader barcodeReader,
                                             IBluetoothManager bluetoothManager,
                                             IGeneralConfiguration generalConfiguration,
                                             IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
            // Both dependencies are required; null fails at construction instead of at the first
            // device load or reader configuration.
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException("barcodeReader");
            BluetoothManager = bluetoothManager ?? throw new ArgumentNullException("bluetoothManager");
        }

        #endregion Constructors

        #region ConfigurationList

        /// <summary>
        /// The device list has to be loaded first, because both the default value and the options
        /// are derived from it.
        /// </summary>
        public override async Task InitializeAsync()
        {
            // Load the bluetooth devices
            await LoadBluetoothConfigsAsync();

            // The list always holds at least the disabled entry, so this check always passes and
            // the default is the disabled entry serialized as JSON. The empty string would be used
            // only if the list were empty.
            var defaultValue = "";
            if (BluetoothDevicesList.Count() > 0)
                defaultValue = JsonConvert.SerializeObject(BluetoothDevicesList.FirstOrDefault());

            ConfigurationType = ConfigurationTypeEnum.BluetoothDevices;
            // Fixed position of this setting among the others.
            Order = 2;
            Accessibility = Business.Entities.Configuration.ConfigurationAccessibilityEnum.User;
            ConfigurationKind = Business.Entities.Configuration.ConfigurationKindEnum.BluetoothDevicesList;
            Description = ConfigurationType.GetStringVal();
            // Options are keyed by MAC address. ToDictionary throws on a duplicate key, so two
            // devices reporting the same address would make initialization fail.
            Options = BluetoothDevicesList.ToDictionary(k => k.MacAddress, v => v.Name);
            // The stored value is the whole device serialized as JSON, not just its MAC address,
            // and it must be deserialized again before use.
            Value = defaultValue;
            ConfigurationGroup = Business.Entities.Configuration.ConfigurationGroupEnum.None;
        }

        /// <summary>
        /// Uses the current Value, not the parameter, so the provider is configured from whatever
        /// Value holds when this runs.
        /// </summary>
        public override async Task OnLoadConfigFromFile(string value)
        {
            await ConfigureBluetoothBarcodeProvidersAsync(Value);
        }

        /// <summary>
        /// Runs before the new value is stored, so the reader is reconfigured from the incoming
        /// value rather than the old one.
        /// </summary>
        public override async Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            await ConfigureBluetoothBarcodeProvidersAsync(newValue);
        }

        #endregion ConfigurationList

        #region Public Methods

        /// <summary>
        /// The list is rebuilt from scratch each time. The disabled entry always comes first, so it
        /// is both the fallback default and a choice that is always there.
        /// </summary>
        public async Task LoadBluetoothConfigsAsync()
        {
            // The first values is the default and represents the disabled value
            var bluetoothDeviceList = new List<BluetoothDevice>();
            var bluetoothDeviceDisabled = new BluetoothDevice
            {
                Name = TextSource.GetText("Message_Info_BluetoothDisabled"),
                MacAddress = ConfigurationBluetoothDevices.BluetoothDisabledKey //NOTE: Value can't be null
            };
            bluetoothDeviceList.Add(bluetoothDeviceDisabled);

            // Adding the paired devices
            if (await BluetoothManager.IsBluetoothEnabledAsync())
                bluetoothDeviceList.AddRange(await BluetoothManager.GetBondedDevicesAsync());

            // A new collection instance is assigned, so bindings to the old instance do not see
            // the refresh. Options is not rebuilt here; only InitializeAsync refreshes it.
            BluetoothDevicesList = new ObservableCollection<BluetoothDevice>(bluetoothDeviceList);
        }

        public Task RefreshBluetoothDevicesListAsync()
        {
            return LoadBluetoothConfigsAsync();
        }

        /// <summary>
        ///     Use the new bluetooth device data to configure the barcode reader bluetooth provider
        /// </summary>
        /// <param name="bluetoothConfigValue">The client's bluetooth configuration value</param>
        /// <returns></returns>
        private async Task ConfigureBluetoothBarcodeProvidersAsync(string bluetoothConfigValue)
        {
            // Malformed JSON is swallowed and leaves this null, so a bad stored value skips
            // reconfiguration instead of throwing.
            BluetoothDevice bluetoothDevice = null;
            try
            {
                bluetoothDevice = JsonConvert.DeserializeObject<BluetoothDevice>(bluetoothConfigValue);
            }
            catch (Exception)
            {
                // ignored
            }

            // Both a null or empty value and the disabled entry leave the reader's providers as
            // they were; nothing is reset.
            if (bluetoothDevice != null && bluetoothDevice.MacAddress != BluetoothDisabledKey)
            {
                // The only provider value passed on is the MAC address, under the
                // "BluetoothDeviceMacAddress" key.
                var barcodeProviderValues = new Dictionary<string, string> { { "BluetoothDeviceMacAddress", bluetoothDevice.MacAddress } };
                await BarcodeReader.ConfigureProvidersAsync(barcodeProviderValues);
            }
        }

        /// <summary>
        ///     Gets the bluetooth disabled key.
        /// </summary>
        /// <returns>Returns <see cref="BluetoothDisabledKey" />.</returns>
        public string GetBluetoothDisabledKey()
        {
            return BluetoothDisabledKey;
        }

        /// <summary>
        ///     Sets the flag <see cref="IgnoreBluetoothBarcodeProviderUntilLogoff" />.
        /// </summary>
        /// <param name="ignore">If true, <see cref="IgnoreBluetoothBarcodeProviderUntilLogoff" /> will be true.</param>
        public void SetIgnoreBluetoothProviderUntilLogoff(bool ignore)
        {
            // Only stored here; nothing in this class reads or clears it.
            IgnoreBluetoothBarcodeProviderUntilLogoff = ignore;
        }

        public override ConfigurationBase Clone()
        {
            // Shares the same reader and Bluetooth manager with the original; LoadCloneValues is
            // responsible for copying the configured values.
            var newObj = new ConfigurationBluetoothDevices(ConfigurationType, BarcodeReader, BluetoothManager, GeneralConfiguration, ParametersManager);
            newObj.LoadCloneValues(this, newObj);
            return newObj;
        }

        #endregion Public Methods
    }
}
