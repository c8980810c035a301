/*
 * Answers whether a location provider exists on the device and whether it is switched on. It maps
 * the plugin's enum to Android provider names and queries the system LocationManager, which it
 * reaches through the application context from MvvmCross.
 */
using System.Linq;
using Android.Content;
using Android.Locations;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    public class GpsProviderStatus : IGpsProviderStatus
    {
        private Context _context;
        protected Context Context
        {
            get
            {
                // Resolved lazily on first use, so the MvvmCross Android globals must be
                // registered before either query runs.
                if (_context == null)
                {
                    _context = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;
                }
                return _context;
            }
        }

        public bool IsProviderAvailable(GpsProvidersEnum provider)
        {
            // GetProviders(false) lists every provider, whether enabled or not, so this checks
            // presence rather than state.
            var systemProviders = ((LocationManager)Context.GetSystemService(Context.LocationService)).GetProviders(false);
            var currentProvider = GetNativeProviderName(provider);
            return systemProviders.Any(p => p == currentProvider);
        }

        public bool IsProviderEnabled(GpsProvidersEnum provider)
        {
            var gpsStatus = (LocationManager)Context.GetSystemService(Context.LocationService);
            var currentProvider = GetNativeProviderName(provider);
            return gpsStatus.IsProviderEnabled(currentProvider);
        }

        protected string GetNativeProviderName(GpsProvidersEnum provider)
        {
            switch (provider)
            {
                case GpsProvidersEnum.Gps: return LocationManager.GpsProvider;
                case GpsProvidersEnum.Network: return LocationManager.NetworkProvider;
                // Passive, and any value not listed, maps to the passive provider.
                default: return LocationManager.PassiveProvider;
            }
        }
    }
}
