/*
 * Registers the barcode services in the MvvmCross container and keeps any repository, listener or
 * selector that is already registered. Configure must run before Load, or the given provider types
 * never reach the repository; Load does its work only once per instance.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using JalvaNex.Plugins.Barcode.ProductBarcodes;
using JalvaNex.Plugins.Barcode.Scanners;

namespace JalvaNex.Plugins.Barcode
{
	[MvxPlugin]
	public class Plugin : IMvxConfigurablePlugin
	{
		private bool _loaded = false;
		private IEnumerable<Type> _providersTypes;

		public void Configure(IMvxPluginConfiguration configuration)
		{
			// A null configuration, or one of any other type, is ignored and leaves earlier
			// provider types in place.
			if (configuration == null || !(configuration is BarcodePluginConfiguration))
				return;
			var config = (BarcodePluginConfiguration)configuration;
			_providersTypes = new List<Type>(config.ProvidersTypes);
		}

		public void Load()
		{
			if (_loaded) return;
			if (!Mvx.IoCProvider.CanResolve<IScannersRepository>())
				Mvx.IoCProvider.RegisterSingleton<IScannersRepository>(new ScannersRepository());
			// Without a configuration, Load gives the repository no providers.
			if (_providersTypes != null)
			{
				IScannersRepository providersRepository = Mvx.IoCProvider.Resolve<IScannersRepository>();
				providersRepository.LoadProviders(_providersTypes);
			}

			if (!Mvx.IoCProvider.CanResolve<IScannerListener>())
				Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IScannerListener, ScannerListener>();
			if (!Mvx.IoCProvider.CanResolve<IScannerSelector>())
				Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IScannerSelector, ScannerSelector>();
			// The reader and the factory are registered even when they can already be resolved.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBarcodeReader, BarcodeReader>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProductBarcodeProcessorFactory, ProductBarcodeProcessorFactory>();

			_loaded = true;
		}
	}
}
