/*
 * Registers GpsProvider as the IGpsProvider singleton in MvvmCross, built only when first
 * resolved.
 */
using JalvaNex.Plugins.Gps.Core;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Gps.Droid
{
	[MvxPlugin]
	public class Plugin : IMvxPlugin
	{
		public void Load()
		{
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGpsProvider, GpsProvider>();
		}
	}
}
