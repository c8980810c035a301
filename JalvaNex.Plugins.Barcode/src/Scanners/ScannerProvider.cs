using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.Logging;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    /// <summary>
    /// Base provider class
    /// </summary>
    public abstract class ScannerProvider
    {
        /// <summary>
        /// Use the following method to load/update device specific information: 
        /// <list type="bullet">
        /// <item>
        ///     <description>Use <see cref="LoadConfigurationProperties"/> to mark public properties as Device Configurations</description>
        /// </item>
        /// <item>
        ///     <description>Use <see cref="ConfigureAsync"/> to configure the provider. The default implementation checks for public properties marked as Device Configurations</description>
        /// </item>
        /// <item>
        ///     <description>Call <see cref="AddSupportedDeviceAsync"/> to add up supported devices (use this at constructor)</description>
        /// </item>
        /// </list>
        /// </summary>
   
        private IMvxLog _tracer;
        private IScannerListener _listener;
        private string _id;


        /// <summary>
        /// Scanner Description
        /// </summary>
        public abstract string Description { get; set; }

        /// <summary>
        /// Scanner Source
        /// </summary>
        public abstract ScannerSourceEnum Source { get; }

        /// <summary>
        /// Indicates the supported features for this scanner for this particular source and extraction data mode
        /// </summary>
        public abstract ScannerFeaturesEnum Features { get; }

        /// <summary>
        /// Toggles device scan (start to scan if idle and stop any scan in working progress)
        /// </summary>
        /// <param name="delayBetweenScans">If supplied [and supported], will underpin to use ScanContinuouslyAsync. Null (default) to use ScanAsync (a single scan)</param>
        /// <returns></returns>
        public abstract Task ToggleScanAsync(TimeSpan? delayBetweenScans);

        /// <summary>
        /// Will trigger the scanner to perform a single barcode scan
        /// </summary>
        /// <returns></returns>
        public abstract Task ScanAsync();

        /// <summary>
        /// Will enable the scanner to perform continuous barcode scan
        /// </summary>
        /// <param name="delayBetweenScans">Timeout to wait until next scan occurs</param>
        /// <returns></returns>
        public abstract Task ScanContinuouslyAsync(TimeSpan delayBetweenScans);

        /// <summary>
        /// Will stop scan launched (continuous or not)
        /// </summary>
        /// <returns></returns>
        public abstract Task CancelScanAsync();

        /// <summary>
        /// Logger provider
        /// </summary>
        protected IMvxLog Tracer => _tracer ?? (_tracer = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(GetType().Name));

        /// <summary>
        /// Listener provider
        /// </summary>
        protected IScannerListener Listener { get { return _listener ?? (_listener = Mvx.IoCProvider.Resolve<IScannerListener>()); } }

        /// <summary>
        /// Provider ID
        /// </summary>
        public string Id { get { return _id ?? (_id = GetType().FullName); } }

        /// <summary>
        /// Currently supported devices
        /// </summary>
        protected IReadOnlyList<ScannerDeviceInfo> SupportedDevices => _supportedDevices;

        /// <summary>
        /// Device configuration property: Slot for Continuous Mode (when available)
        /// </summary>
        [ScannerProviderConfiguration]
        protected bool ContinuousMode { get; set; }

        /// <summary>
        /// Indicates if scanner is enabled (configured)
        /// </summary>
        public bool IsEnabled { get; set; }


        // cached device configuration properties 
        private IEnumerable<PropertyInfo> _configProperties = Enumerable.Empty<PropertyInfo>();

        // synchronization object to manage access to supported devices collection
        private SemaphoreSlim _supportedDevicesSemaphore = new SemaphoreSlim(1, 1);

        // internal supported devices collection
        private readonly List<ScannerDeviceInfo> _supportedDevices = new List<ScannerDeviceInfo>();


        /// <summary>
        /// Base implementation
        /// </summary>
        public ScannerProvider()
        {
            // Runs before any subclass constructor body, so GetType() already sees the derived
            // type and its marked properties, but subclass fields are not yet initialised;
            // overrides of GetKnownSupportedDevices must not depend on them.
            LoadConfigurationProperties();
            // A null from GetKnownSupportedDevices is treated as an empty list rather than
            // throwing.
            _supportedDevices.AddRange(GetKnownSupportedDevices() ?? Enumerable.Empty<ScannerDeviceInfo>());
        }

        /// <summary>
        /// Mark the state of this device as available for the reader manager to provide us possible resources and accessories
        /// </summary>
        /// <returns></returns>
        public virtual Task EnableAsync()
        {
            IsEnabled = true;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Mark the state of this device as unavailable (saving resources). If the device has started scanning, ScanningStopped event is raised
        /// </summary>
        /// <returns></returns>
        public virtual Task DisableAsync()
        {
            IsEnabled = false;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Verifies if the reader manager supports a device model
        /// </summary>
        /// <param name="manufacturer"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual async Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            try
            {
                // The wait sits inside the try, so if WaitAsync itself throws, the finally still
                // releases a slot that was never taken.
                await _supportedDevicesSemaphore.WaitAsync();

                // An empty supported list means the provider accepts every manufacturer and model;
                // adding even one device turns this into a whitelist.
                if (SupportedDevices == null || SupportedDevices.Count == 0) return true; // no info means ALL!

                // Matching ignores case, so "Honeywell" and "HONEYWELL" count as the same device.
                return SupportedDevices.Any(d => CompareScannerDeviceInfo(d, manufacturer, model));
            }
            finally
            {
                _supportedDevicesSemaphore.Release();
            }
        }

        /// <summary>
        /// Gets the scanners supported by this type (override if any well-known devices is to be provided)
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            return Enumerable.Empty<ScannerDeviceInfo>();
        }


        /// <summary>
        /// Adds support for a device model
        /// </summary>
        /// <param name="manufacturer"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual async Task AddSupportedDeviceAsync(string manufacturer, string model)
        {
            try
            {
                await _supportedDevicesSemaphore.WaitAsync();

                // Duplicates are ignored under the same case-insensitive rule used for lookups, so
                // repeated calls never grow the list.
                if (_supportedDevices.Any(d => CompareScannerDeviceInfo(d, manufacturer, model)))
                    return;

                _supportedDevices.Add(new ScannerDeviceInfo
                {
                    Manufacturer = manufacturer,
                    Model = model
                });
            }
            finally
            {
                _supportedDevicesSemaphore.Release();
            }
        }


        // compares a device object with a device structure retrieved from the Device manager
        private bool CompareScannerDeviceInfo(ScannerDeviceInfo deviceInfo, string manufacturer, string model)
        {
            // Throws if any of the four strings is null; ToLower uses the current culture.
            return deviceInfo.Manufacturer.ToLower() == manufacturer.ToLower() &&
                   deviceInfo.Model.ToLower() == model.ToLower();
        }


        private void LoadConfigurationProperties()
        {
            // Non-public properties are included, so a protected property such as ContinuousMode
            // is configurable once it carries the attribute.
            _configProperties = GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.CustomAttributes.Any(a => a.AttributeType == typeof(ScannerProviderConfigurationAttribute))).ToList();
        }

        /// <summary>
        /// Configure the device. 
        /// Default implementation sets the class properties marked as <see cref="ScannerProviderConfigurationAttribute"/>
        /// To expose the class properties to configuration simply mark: [<see cref="ScannerProviderConfigurationAttribute"/>]
        /// </summary>
        /// <param name="configValues">Target values</param>
        /// <returns></returns>
        public virtual async Task ConfigureAsync(IDictionary<string, string> configValues)
        {
            // A null or empty dictionary leaves every current value unchanged.
            if (configValues == null || configValues.Count == 0) return;

            foreach (var item in configValues)
            {
                // Keys match property names ignoring case; keys with no matching marked property
                // are skipped silently.
                var configProperty = _configProperties.FirstOrDefault(p => string.Compare(p.Name, item.Key, StringComparison.OrdinalIgnoreCase) == 0);
                if (configProperty != null)
                    await SetConfigValueAsync(item.Key, item.Value, configProperty);
            }
        }

        /// <summary>
        /// Set a configuration value
        /// </summary>
        /// <param name="configKey">Config key</param>
        /// <param name="configValue">Config value</param>
        /// <param name="configProperty">Reference to the internal config object (property info)</param>
        /// <returns></returns>
        protected virtual Task SetConfigValueAsync(string configKey, string configValue, PropertyInfo configProperty)
        {
            object value = configValue;
            // Convert.ChangeType throws on text it cannot parse for the target type, e.g. "yes"
            // for a bool, and the loop in ConfigureAsync stops at that key.
            if (configProperty.PropertyType != typeof(string)) value = Convert.ChangeType(configValue, configProperty.PropertyType);
            configProperty.SetValue(this, value);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets dictionary with all available configurations
        /// </summary>
        /// <returns></returns>
        public virtual Task<IDictionary<string, string>> GetConfigurationsAsync()
        {
            var configs = new Dictionary<string, string>();
            foreach (var pi in _configProperties)
            {
                var propValue = pi.GetValue(this);
                // Throws if a marked property currently holds null; two properties differing only
                // by case are impossible here since C# names are case-sensitive.
                configs.Add(pi.Name, propValue.ToString());
            }
            return Task.FromResult(configs as IDictionary<string, string>);
        }
    }
}
