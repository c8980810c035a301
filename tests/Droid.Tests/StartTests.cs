/*
 * Starts the app and checks what Setup leaves behind. The first screen is the login, and each
 * plugin service resolves from the IoC container to a type whose assembly name ends in ".Droid".
 * The app version Setup reports must also be the expected one.
 */
using System.Threading.Tasks;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Gps.Core;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Sms.Core;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Plugins.BitmapCreator;
using Xunit;

namespace Droid.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task TheLauncherRunsSetupWithTheAndroidPluginsAndShowsTheLoginOfANewInstall()
        {
            // Every Droid test makes this same call, so the start is awaited here rather than
            // assumed.
            await Phone.EnsureStartedAsync();

            // With no one signed in yet, the start screen is the login's view model.
            Assert.IsType<LoginViewModel>(Phone.StartScreen);
            // The plugins' Android halves, as Setup's plugin loading registers them.
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<IGpsProvider>().GetType().Assembly.GetName().Name);
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<IDevice>().GetType().Assembly.GetName().Name);
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<IBluetoothManager>().GetType().Assembly.GetName().Name);
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<IMediaPicker>().GetType().Assembly.GetName().Name);
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<ISmsManager>().GetType().Assembly.GetName().Name);
            Assert.EndsWith(".Droid", Mvx.IoCProvider.Resolve<IBitmapCreator>().GetType().Assembly.GetName().Name);
            // The version Setup reports is the manifest's, which the data's minimum version is checked against.
            Assert.Equal("4.2.0.0", Mvx.IoCProvider.Resolve<IAppInfo>().AppVersion);
        }
    }
}
