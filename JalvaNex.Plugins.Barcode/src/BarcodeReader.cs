using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;

namespace JalvaNex.Plugins.Barcode
{
	/// <summary>
	/// Core service for barcode scanning.
	/// </summary>
	public class BarcodeReader : IBarcodeReader
	{
		#region Private members

		private readonly IScannerSelector _scannerSelector;
		private readonly IScannerListener _scannerListener;
		private readonly IScannersRepository _providersRepository;

		protected IScannerSelector ScannerSelector
		{
			get { return _scannerSelector; }
		}

		protected IScannerListener ScannerListener
		{
			get { return _scannerListener; }
		}

		protected IScannersRepository ProvidersRepository
		{
			get { return _providersRepository; }
		}

		/// <summary>
		/// One permit shared by all four enable/disable methods, so only one of them talks to
		/// providers at a time and IsEnabled stays in step with the last completed call.
		/// </summary>
		private readonly SemaphoreSlim _semaphoreEnableDisable = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Reader configuration
		/// </summary>
		protected BarcodeReaderConfiguration Configuration { get; private set; } = new BarcodeReaderConfiguration();

		#endregion Private members

		/// <summary>
		/// Constructor with dependency injection for core properties
		/// </summary>
		/// <param name="providersRepository">Barcodes providers repository</param>
		/// <param name="scannerSelector">Barcode scan source selector</param>
		/// <param name="scannerListener">Barcode events if observed from MvvmCross</param>
		public BarcodeReader(IScannersRepository providersRepository, IScannerSelector scannerSelector, IScannerListener scannerListener)
		{
			if (providersRepository == null)
				throw new ArgumentNullException("providersRepository");
			if (scannerListener == null)
				throw new ArgumentNullException("scannerListener");
			if (scannerSelector == null)
				throw new ArgumentNullException("scannerSelector");

			_providersRepository = providersRepository;
			_scannerListener = scannerListener;
			_scannerSelector = scannerSelector;
		}


		/// <summary>
		/// Sets configuration for this barcode reader instance
		/// </summary>
		/// <param name="changeConfigAction">Method for configuration setting</param>
		public virtual Task ChangeConfigurationAsync(Action<BarcodeReaderConfiguration> changeConfigAction)
		{
			// The action edits the live Configuration object in place, so later scans read its
			// changed DelayBetweenScans without any copy.
			changeConfigAction(Configuration);
			// A null or empty NotificationsContext leaves the listener's current context
			// unchanged.
			return SetListenerNotificationsContextAsync(Configuration.NotificationsContext);
		}

		/// <summary>
		/// Loads initial configuration for barcode providers
		/// </summary>
		public async Task ConfigureProvidersAsync(IDictionary<string, string> configValues)
		{
			// Providers are configured one after another with the same values; if one throws, the
			// rest are not configured.
			var availableProviders = await ScannerSelector.SelectUsableProvidersAsync();
			foreach (var provider in availableProviders)
			{
				await provider.ConfigureAsync(configValues);
			}
		}

		/// <summary>
		/// Gets Providers Types
		/// </summary>
		/// <returns>Providers</returns>
		public Task<IEnumerable<ScannerProvider>> GetAvailableProvidersAsync()
		{
			return ScannerSelector.SelectUsableProvidersAsync();
		}

		#region Enable / Disable

		/// <summary>
		/// Enables barcode scanner of the selected type
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		public async Task EnableScannerAsync(ScannerSourceEnum scanSource)
		{
			// The provider is picked before the permit is taken, so the selector call itself is
			// not serialized.
			var usableProvider = await ScannerSelector.SelectUsableProviderAsync(scanSource);
			await Task.Run(async () =>
			{
				try
				{
					// WaitAsync sits inside the try, so if it throws, finally still calls Release
					// and frees a permit this call never took.
					await _semaphoreEnableDisable.WaitAsync();
					await usableProvider.EnableAsync();
					// IsEnabled is set only after EnableAsync completes; if it throws, the flag
					// keeps its old value.
					usableProvider.IsEnabled = true;
				}
				finally
				{
					_semaphoreEnableDisable.Release();
				}
			});
		}

		/// <summary>
		/// Enables all barcode scanners
		/// </summary>
		public async Task EnableAllScannersAsync()
		{
			var usableProviders = await ScannerSelector.SelectUsableProvidersAsync();
			await Task.Run(async () =>
			{
				try
				{
					await _semaphoreEnableDisable.WaitAsync();
					// Providers are enabled in order under one permit; a failure stops the loop
					// and leaves later providers untouched.
					foreach (var usableProvider in usableProviders)
					{
						await usableProvider.EnableAsync();
						usableProvider.IsEnabled = true;
					};
				}
				finally
				{
					_semaphoreEnableDisable.Release();
				}
			});
		}

		/// <summary>
		/// Disables barcode scanner of the selected type
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		public async Task DisableScannerAsync(ScannerSourceEnum scanSource)
		{
			var usableProvider = await ScannerSelector.SelectUsableProviderAsync(scanSource);
			await Task.Run(async () =>
			{
				try
				{
					await _semaphoreEnableDisable.WaitAsync();
					// IsEnabled becomes false only once DisableAsync has completed without
					// throwing.
					await usableProvider.DisableAsync();
					usableProvider.IsEnabled = false;
				}
				finally
				{
					_semaphoreEnableDisable.Release();
				}
			});
		}

		/// <summary>
		/// Disables all available barcode scanners
		/// </summary>
		public async Task DisableAllScannersAsync()
		{
			var usableProviders = await ScannerSelector.SelectUsableProvidersAsync();
			await Task.Run(async () =>
			{
				try
				{
					await _semaphoreEnableDisable.WaitAsync();
					// Providers are disabled in order under one permit; a failure leaves the rest
					// still enabled.
					foreach (var usableProvider in usableProviders)
					{
						await usableProvider.DisableAsync();
						usableProvider.IsEnabled = false;
					};
				}
				finally
				{
					_semaphoreEnableDisable.Release();
				}
			});
		}

		#endregion Enable / Disable

		#region CancelScan

		/// <summary>
		/// Cancels any active scanning session
		/// </summary>
		public Task CancelScanAsync()
		{
			return InternalCancelScanAsync();
		}

		/// <summary>
		/// Cancels active scanning session for the selected provider
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		public Task CancelScanAsync(ScannerSourceEnum scanSource)
		{
			return InternalCancelScanAsync(scanSource);
		}

		/// <summary>
		/// Provider internal cancel scan
		/// </summary>
		private async Task InternalCancelScanAsync(ScannerSourceEnum? scanSource = null)
		{
			// With no source, the selector chooses the provider, so this cancels only that one
			// provider's scan, not every scan.
			var provider = await GetProviderForScanAsync(scanSource);
			await provider.CancelScanAsync();
		}

		#endregion CancelScan

		#region Scan

		/// <summary>
		/// Reads a barcode using the preferred barcode provider
		/// </summary>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ScanAsync(string notificationsContext = "DEFAULT")
		{
			// Passes "DEFAULT" as the context, whereas the continuous overload defaults to an
			// empty string, which keeps the current context.
			return InternalScanAsync(notificationsContext: notificationsContext);
		}
		/// <summary>
		/// Reads a barcode using the preferred barcode provider
		/// </summary>
		/// <param name="isContinuous">Enables a continuous reading of barcodes</param>
		/// <param name="delayBetweenScans">Delay between scans</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ScanAsync(bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "")
		{
			// When isContinuous is false, delayBetweenScans is ignored and a single scan runs.
			return InternalScanAsync(isContinuous: isContinuous,
									 delayBetweenScans: delayBetweenScans,
									 notificationsContext: notificationsContext);
		}

		/// <summary>
		/// Reads a barcode using the selected provider
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ScanAsync(ScannerSourceEnum scanSource, string notificationsContext = "DEFAULT")
		{
			// Same "DEFAULT" context as the single-scan overload without a source.
			return InternalScanAsync(scanSource, notificationsContext: notificationsContext);
		}

		/// <summary>
		/// Reads a barcode using the selected provider
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		/// <param name="isContinuous">Enables a continuous reading of barcodes</param>
		/// <param name="delayBetweenScans">Delay between scans</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ScanAsync(ScannerSourceEnum scanSource, bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "")
		{
			// All scan overloads end here; the context is set before the provider is picked, so it
			// is already in place when the first result arrives.
			return InternalScanAsync(scanSource, isContinuous, delayBetweenScans, notificationsContext);
		}

		/// <summary>
		/// Provider internal scan
		/// </summary>
		private async Task InternalScanAsync(ScannerSourceEnum? scanSource = null, bool isContinuous = false, TimeSpan? delayBetweenScans = null, string notificationsContext = "")
		{
			//Set notificationsContext
			await SetListenerNotificationsContextAsync(notificationsContext);

			//Get scanner provider
			var provider = await GetProviderForScanAsync(scanSource);

			//Scan
			if (isContinuous)
				await provider.ScanContinuouslyAsync(GetDelayBetweenScans(delayBetweenScans));
			else
				await provider.ScanAsync();
		}
		#endregion Scan

		#region Toggle

		/// <summary>
		/// Toggles reading a barcode using the preferred barcode provider
		/// </summary>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ToggleAsync(string notificationsContext = "")
		{
			// An empty context keeps whatever context the listener already has.
			return InternalToggleScannerAsync(notificationsContext: notificationsContext);
		}

		/// <summary>
		/// Toggles reading a barcode using the preferred barcode provider
		/// </summary>
		/// <param name="isContinuous">Enables a continuous reading of barcodes</param>
		/// <param name="delayBetweenScans">Delay between scans</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ToggleAsync(bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "")
		{
			return InternalToggleScannerAsync(isContinuous: isContinuous,
											  delayBetweenScans: delayBetweenScans,
											  notificationsContext: notificationsContext);
		}

		/// <summary>
		/// Toggles reading a barcode using the selected provider
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ToggleAsync(ScannerSourceEnum scanSource, string notificationsContext = "")
		{
			return InternalToggleScannerAsync(scanSource, notificationsContext: notificationsContext);
		}

		/// <summary>
		/// Toggles reading a barcode using the selected provider
		/// </summary>
		/// <param name="scanSource">A barcode scanner type</param>
		/// <param name="isContinuous">Enables a continuous reading of barcodes</param>
		/// <param name="delayBetweenScans">Delay between scans</param>
		/// <param name="notificationsContext">Notifications Context</param>
		public Task ToggleAsync(ScannerSourceEnum scanSource, bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "")
		{
			return InternalToggleScannerAsync(scanSource, isContinuous, delayBetweenScans, notificationsContext);
		}

		/// <summary>
		/// Provider internal toggle
		/// </summary>
		private async Task InternalToggleScannerAsync(ScannerSourceEnum? scanSource = null,
													  bool isContinuous = false,
													  TimeSpan? delayBetweenScans = null,
													  string notificationsContext = "")
		{
			//Set notificationsContext
			await SetListenerNotificationsContextAsync(notificationsContext);

			//Get scanner provider
			var provider = await GetProviderForScanAsync(scanSource);

			// A continuous toggle gets the resolved delay (Configuration's DelayBetweenScans when
			// none is given); a single read gets none.
			await provider.ToggleScanAsync(isContinuous ? GetDelayBetweenScans(delayBetweenScans) : (TimeSpan?)null);
		}
		#endregion Toggle


		#region Private methods

		private Task SetListenerNotificationsContextAsync(string notificationsContext)
		{
			// Null or empty means "keep the current context", so callers can leave it out without
			// clearing it.
			if (!string.IsNullOrEmpty(notificationsContext))
			{
				return ScannerListener.SetNotificationsContextAsync(notificationsContext);
			}
			// Returns a completed task so callers can await either branch the same way.
			return Task.FromResult(true);
		}

		private TimeSpan GetDelayBetweenScans(TimeSpan? delayBetweenScans)
		{
			// An explicit delay, including TimeSpan.Zero, overrides the configured default.
			if (delayBetweenScans.HasValue)
				return delayBetweenScans.Value;
			return Configuration.DelayBetweenScans;
		}

		private Task<ScannerProvider> GetProviderForScanAsync(ScannerSourceEnum? source)
		{
			// No source means the selector chooses the scan provider.
			if (source.HasValue)
				return ScannerSelector.SelectProviderForScanAsync(source.Value);
			return ScannerSelector.SelectProviderForScanAsync();
		}

		/// <summary>
		/// Checks if there are any enabled scanners
		/// </summary>
		public async Task<bool> HasEnabledScannersAsync()
		{
			var usableProviders = await ScannerSelector.SelectUsableProvidersAsync();
			// Only usable providers are checked; an empty list returns false.
			return usableProviders.Any(s => s.IsEnabled);
		}

		#endregion Private methods
	}
}
