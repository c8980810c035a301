/*
 * Checks that the Android date plugin registers an IDateManager which, once a server time is set,
 * reports the current time from that server time.
 */
using System;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using PelviDor.Mobile.Plugins.Date.MvvmCross;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Tests in the "Mvx" collection are not run in parallel, because each one resets MvvmCross's
    /// static singletons and IoC container.
    /// </summary>
    [Collection("Mvx")]
    public class DateManagerTests
    {
        [Fact]
        public void Date_plugin_gives_the_server_time_once_it_is_set()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            new MvxPluginManager(null).EnsurePluginLoaded<PelviDor.Plugins.Date.Platforms.Android.Plugin>();
            var dateManager = Mvx.IoCProvider.Resolve<IDateManager>();

            var deviceDate = new DateTime(2026, 1, 1, 8, 0, 0);
            var serverDate = new DateTime(2026, 12, 13, 17, 0, 0);
            dateManager.SetCurrentDateTime(serverDate);

            var current = dateManager.GetCurrentDateTime(deviceDate);
            // The one-minute range leaves room for time passing between the set and the read. The
            // device date passed in does not move the result away from the server time.
            Assert.InRange(current, serverDate, serverDate.AddMinutes(1));
        }
    }
}
