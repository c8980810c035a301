/*
 * MvvmCross plugin entry point for Android. Load registers the provider status, geofencing and
 * geocoder services as lazy singletons, so each is built on first resolve and then shared.
 */
using PelviDor.Mobile.Plugins.GpsExtended;
using PelviDor.Mobile.Plugins.GpsExtended.Droid;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace PelviDor.Plugins.GpsStatus.Platforms.Android
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGpsProviderStatus, GpsProviderStatus>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeofencingManager, GeofencingManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INormalizerGeocoderProvider, NormalizerGeocoderProvider>();
        }
    }
}
