/*
 * Runs GpsManager against the Android GPS plugin loaded through MvvmCross, with providers reported
 * as available and a notification service registered as a singleton. A position set on
 * CrossGeolocator must become the manager's current information and its text form. The manager is
 * started before the position arrives and stopped before disposal.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Plugins.Gps.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using PelviDor.Mobile.Plugins.GpsExtended;
using PelviDor.Plugins.GpsStatus.Core;
using Plugin.Geolocator;
using Xunit;

namespace Plugins.Tests
{
    [Collection("Mvx")]
    public class GpsManagerTests
    {
        /// <summary>
        /// A provider status that reports every provider as present and switched on, so the manager
        /// never stops because GPS is off.
        /// </summary>
        private class ProvidersOn : IGpsProviderStatus
        {
            public bool IsProviderAvailable(GpsProvidersEnum provider) => true;
            public bool IsProviderEnabled(GpsProvidersEnum provider) => true;
        }

        [Fact]
        public async Task Position_from_the_gps_plugin_becomes_the_current_gps_information()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            var notifications = new NotificationService();
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(notifications);
            new MvxPluginManager(null).EnsurePluginLoaded<JalvaNex.Plugins.Gps.Droid.Plugin>();

            // The manager is IDisposable, and the using block disposes it even if an assertion
            // fails.
            using (var gpsManager = new GpsManager(Mvx.IoCProvider.Resolve<IGpsProvider>(), new ProvidersOn(), notifications))
            {
                // Before any fix the text form is an empty string, not null.
                Assert.Equal(string.Empty, gpsManager.GetCurrentGpsInfo());

                await gpsManager.StartAsync();
                CrossGeolocator.SetPosition(41.385, 2.1734, 12.6);
                // The position reaches the manager asynchronously, so the test polls up to 100
                // times at 20 ms intervals (about two seconds). It stops as soon as the latitude
                // is no longer zero.
                for (var i = 0; i < 100 && gpsManager.CurrentInfo.Latitude.DecimalDegrees == 0; i++)
                {
                    await Task.Delay(20);
                }

                var info = gpsManager.GetCurrentGpsInfo();
                // Coordinates are written with eight decimals, separated by ';', and the longitude
                // is padded to two integer digits (02.17340000).
                Assert.StartsWith("41.38500000;02.17340000;", info);
                Assert.EndsWith(";013;00", info);
                // No new fix since: the same, still fresh, position is handed out again.
                Assert.Equal(info, gpsManager.GetCurrentGpsInfo());
                await gpsManager.StopAsync();
            }
        }
    }
}
