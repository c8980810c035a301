/*
 * Holds the scanner provider types that are handed to the plugin when it is configured.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Barcode
{
	public class BarcodePluginConfiguration : IMvxPluginConfiguration
	{
		public IEnumerable<Type> ProvidersTypes { get; private set; }

		public BarcodePluginConfiguration(IEnumerable<Type> providers)
		{
			// Copies the incoming sequence into a new list.
			ProvidersTypes = new List<Type>(providers);
		}
	}
}
