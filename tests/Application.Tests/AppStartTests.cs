using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Application.Tests
{
    public class AppStartTests : IDisposable
    {
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "application-tests-" + Guid.NewGuid().ToString("N"));

        private readonly List<Type> _shown = new List<Type>();

        public void Dispose()
        {
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        [Fact]
        public async Task AppInitializesWithItsTextsAndStartsOnTheInitializationScreen()
        {
            // What the phone's setup and plugins register before the app initializes.
            MvxIoCProvider.Initialize();
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxTextWriterLogProvider());
            ioc.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
            ioc.RegisterSingleton<IMvxResourceLoader>(new FolderResourceLoader(AppContext.BaseDirectory));
            ioc.RegisterSingleton<IStorageManager>(new StorageManager(_dataFolder));
            ioc.RegisterSingleton<INotificationService>(new NotificationService());
            ioc.RegisterSingleton<IDevice>(TestDouble<IDevice>.Create(d => d.Answer(nameof(IDevice.DeviceId), a => "device-1")));
            ioc.RegisterSingleton<IBarcodeReader>(TestDouble<IBarcodeReader>.Create());
            ioc.RegisterSingleton<IBluetoothManager>(TestDouble<IBluetoothManager>.Create());
            ioc.RegisterSingleton<IMvxViewDispatcher>(TestDouble<IMvxViewDispatcher>.Create(d => d.Answer("ShowViewModel", a => Task.FromResult(true))));
            ioc.RegisterSingleton<IMvxViewModelLoader>(TestDouble<IMvxViewModelLoader>.Create(d => d.Answer("LoadViewModel", a =>
            {
                _shown.Add(((MvxViewModelRequest)a[0]).ViewModelType);
                return new MvxNullViewModel();
            })));
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            // What the other plugins' Droid halves register.
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.BitmapCreator.IBitmapCreator>(TestDouble<PelviDor.Mobile.Plugins.BitmapCreator.IBitmapCreator>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.Geofencing.IGeofencingManager>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.Geofencing.IGeofencingManager>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Gps.Core.IGpsProvider>(TestDouble<JalvaNex.Plugins.Gps.Core.IGpsProvider>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.IGpsProviderStatus>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.IGpsProviderStatus>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Media.Core.IMediaPicker>(TestDouble<JalvaNex.Plugins.Media.Core.IMediaPicker>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.INormalizerGeocoderProvider>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.INormalizerGeocoderProvider>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Logger.Core.ILogger>(new JalvaNex.Plugins.Logger.Core.Logger(ioc.Resolve<IStorageManager>()));
            // What the Droid Setup registers (013 Setup).
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Common.IAppInfo>(new PelviDor.Mobile.Business.Logic.Common.AppInfo(ioc.Resolve<IDevice>()) { AppVersion = "4.2.0.0" });
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IAlvivoScannersRepository>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IAlvivoScannersRepository>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>.Create());

            var app = new App();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            Assert.False(string.IsNullOrEmpty(ioc.Resolve<IMvxLanguageBinder>().GetText("Common_Continue")));
            await ioc.Resolve<IMvxAppStart>().StartAsync();

            Assert.Equal(new[] { typeof(InitializationViewModel) }, _shown);
        }
    }

    /// <summary>
    /// The app's bundled files as the phone's resource loader reads them, from the test's output
    /// folder (where the part's TextResources are copied).
    /// </summary>
    internal sealed class FolderResourceLoader : MvxResourceLoader
    {
        private readonly string _root;

        public FolderResourceLoader(string root)
        {
            _root = root;
        }

        public override bool ResourceExists(string resourcePath) => File.Exists(Path.Combine(_root, resourcePath));

        public override void GetResourceStream(string resourcePath, Action<Stream> streamAction)
        {
            using (var stream = File.OpenRead(Path.Combine(_root, resourcePath)))
            {
                streamAction(stream);
            }
        }
    }
}
