using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using PelviDor.Mobile.Application.Core;
using Business.Tests;
using PelviDor.Server;

namespace Application.Tests
{
    /// <summary>
    /// The phone for the app, once for the test process: the server replacement on 127.0.0.1 (the
    /// app's own server address reaches it through HttpClient's proxy setting), what 013's Setup and
    /// the plugins' Droid halves register (doubles for the device's services), then the app as
    /// Setup creates and initializes it. The screens are the app's view models as the views show
    /// them: each one shown is initialized, then told its view appeared.
    /// </summary>
    internal static class AppHost
    {
        private static readonly object _lock = new object();
        private static Task _start;

        public static string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "application-tests-" + Guid.NewGuid().ToString("N"));

        public static Screens Screens { get; } = new Screens();

        /// <summary>
        /// The notifications the app showed (messages, errors), in order.
        /// </summary>
        public static List<NotificationGenericMessage> Notifications { get; } = new List<NotificationGenericMessage>();

        public static App App { get; private set; }

        /// <summary>
        /// The IoC container (it keeps what App.Initialize registered).
        /// </summary>
        public static RecordingIoCProvider IoC { get; } = new RecordingIoCProvider();

        /// <summary>
        /// Starts the server and initializes the app (once).
        /// </summary>
        public static Task EnsureInitializedAsync()
        {
            lock (_lock)
            {
                return _start ?? (_start = InitializeAsync());
            }
        }

        private static async Task InitializeAsync()
        {
            Directory.CreateDirectory(DataFolder);
            var server = ServerProgram.Build(new[] { "--Port", "0", "--StateFile", Path.Combine(DataFolder, "server-state.json") });
            await server.StartAsync();
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());

            // What the phone's setup and plugins register before the app initializes.
            var ioc = IoC;
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxTextWriterLogProvider());
            ioc.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
            ioc.RegisterSingleton<IMvxResourceLoader>(new FolderResourceLoader(AppContext.BaseDirectory));
            ioc.RegisterSingleton<IStorageManager>(new StorageManager(DataFolder));
            var notifications = new NotificationService();
            ioc.RegisterSingleton<INotificationService>(notifications);
            notifications.Subscribe<NotificationGenericMessage>(m =>
            {
                lock (Notifications)
                {
                    Notifications.Add(m);
                }
                return Task.CompletedTask;
            });
            ioc.RegisterSingleton<IDevice>(TestDouble<IDevice>.Create(d => d
                .Answer(nameof(IDevice.DeviceId), a => "PDA-00101-01")
                .Answer(nameof(IDevice.DeviceModel), a => "CT60")
                .Answer(nameof(IDevice.DeviceManufacturer), a => "Honeywell")
                .Answer(nameof(IDevice.OSVersion), a => "29")));
            ioc.RegisterSingleton<IBluetoothManager>(TestDouble<IBluetoothManager>.Create());
            ioc.RegisterSingleton<IMvxViewDispatcher>(Screens);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            // What the other plugins' Droid halves register.
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.BitmapCreator.IBitmapCreator>(TestDouble<PelviDor.Mobile.Plugins.BitmapCreator.IBitmapCreator>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.Geofencing.IGeofencingManager>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.Geofencing.IGeofencingManager>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Gps.Core.IGpsProvider>(TestDouble<JalvaNex.Plugins.Gps.Core.IGpsProvider>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.IGpsProviderStatus>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.IGpsProviderStatus>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Media.Core.IMediaPicker>(TestDouble<JalvaNex.Plugins.Media.Core.IMediaPicker>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.GpsExtended.INormalizerGeocoderProvider>(TestDouble<PelviDor.Mobile.Plugins.GpsExtended.INormalizerGeocoderProvider>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Plugins.Date.MvvmCross.IDateManager>(TestDouble<PelviDor.Mobile.Plugins.Date.MvvmCross.IDateManager>.Create(d => d
                .Answer(nameof(PelviDor.Mobile.Plugins.Date.MvvmCross.IDateManager.GetCurrentDateTime), a => a[0])));
            ioc.RegisterSingleton<JalvaNex.Plugins.Sms.Core.ISmsManager>(TestDouble<JalvaNex.Plugins.Sms.Core.ISmsManager>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Logger.Core.ILogger>(new JalvaNex.Plugins.Logger.Core.Logger(ioc.Resolve<IStorageManager>()));
            // What the Droid Setup registers (013 Setup).
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Common.IAppInfo>(new PelviDor.Mobile.Business.Logic.Common.AppInfo(ioc.Resolve<IDevice>()) { AppVersion = "4.2.0.0" });
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IAlvivoScannersRepository>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IAlvivoScannersRepository>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.PushNotifications.IPushNotificationsBuilderService>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.PushNotifications.IPushNotificationsBuilderService>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Device.ILocationPermissionService>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Device.ILocationPermissionService>.Create(d => d
                .Answer(nameof(PelviDor.Mobile.Libraries.Interfaces.Device.ILocationPermissionService.CheckLocationPermissionStatus), a => true)));
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IScannerProvidersIdsMapper>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IScannerProvidersIdsMapper>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Barcode.Scanners.IScannerSelector>(TestDouble<JalvaNex.Plugins.Barcode.Scanners.IScannerSelector>.Create());
            ioc.RegisterSingleton<JalvaNex.Plugins.Barcode.Scanners.IScannersRepository>(TestDouble<JalvaNex.Plugins.Barcode.Scanners.IScannersRepository>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>.Create());
            ioc.LazyConstructAndRegisterSingleton<PelviDor.Mobile.Business.Logic.BusinessLogicBootstrapper, PelviDor.Mobile.Business.Logic.BusinessLogicBootstrapper>();
            // The portable plugins the plugin manager loads.
            new JalvaNex.Plugins.Barcode.Plugin().Load();
            new PelviDor.Mobile.Plugins.Timer.Plugin().Load();
            new PelviDor.Mobile.Plugins.Routing.Plugin().Load();

            App = new App();
            ioc.RegisterSingleton<IMvxApplication>(App);
            ioc.RegisterSingleton<IMvxViewModelLocatorCollection>(App);
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader(App));
            IoC.Recording = true;
            App.Initialize();
            IoC.Recording = false;
        }

        /// <summary>
        /// Starts the app and goes through the initialization screen to the login screen.
        /// </summary>
        public static async Task<PelviDor.Mobile.Application.ViewModels.LoginViewModel> StartToLoginAsync()
        {
            await EnsureInitializedAsync();
            var login = Screens.Find<PelviDor.Mobile.Application.ViewModels.LoginViewModel>();
            if (login != null)
            {
                return login;
            }

            var mark = Screens.Shown.Count;
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
            return await Screens.WaitForAsync<PelviDor.Mobile.Application.ViewModels.LoginViewModel>(mark);
        }
    }

    /// <summary>
    /// What the courier does on the screens.
    /// </summary>
    internal static class Courier
    {
        /// <summary>
        /// Types the user and password on the login screen and continues (the screen's advance
        /// option).
        /// </summary>
        public static void SignIn(PelviDor.Mobile.Application.ViewModels.LoginViewModel login, string user, string password)
        {
            login.User = user;
            login.Password = password;
            login.ProcessOptionCommand.Execute(PelviDor.Mobile.Presentation.Logic.Common.Constants.MENUITEMID_ADVANCE);
        }

        /// <summary>
        /// Waits until the app has shown a notification with the text (fails after 30 s).
        /// </summary>
        public static async Task WaitForNotificationAsync(string text)
        {
            for (var waited = 0; waited < 300; waited++)
            {
                lock (AppHost.Notifications)
                {
                    if (AppHost.Notifications.Any(n => n.Message == text))
                    {
                        return;
                    }
                }
                await Task.Delay(100);
            }
            throw new TimeoutException($"No notification \"{text}\"; notified: {string.Join(" | ", AppHost.Notifications.Select(n => n.Message))}");
        }
    }

    /// <summary>
    /// The views of the phone: shows each view model requested (after its Initialize the view
    /// appears), and keeps them in the order shown.
    /// </summary>
    internal sealed class Screens : MvxMainThreadDispatcher, IMvxViewDispatcher
    {
        private readonly List<IMvxViewModel> _shown = new List<IMvxViewModel>();
        private readonly List<(Type Type, TaskCompletionSource<IMvxViewModel> Shown)> _waiting = new List<(Type, TaskCompletionSource<IMvxViewModel>)>();

        public IReadOnlyList<IMvxViewModel> Shown
        {
            get
            {
                lock (_shown)
                {
                    return _shown.ToList();
                }
            }
        }

        public T Find<T>() where T : class, IMvxViewModel => Shown.OfType<T>().LastOrDefault();

        public Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
            _ = Task.Run(async () =>
            {
                try
                {
                    await viewModel.InitializeTask.Task;
                }
                catch (Exception exception)
                {
                    Console.WriteLine($"{viewModel.GetType().Name}.Initialize failed: {exception}");
                }
                viewModel.ViewCreated();
                viewModel.ViewAppearing();
                viewModel.ViewAppeared();
                List<TaskCompletionSource<IMvxViewModel>> done;
                lock (_shown)
                {
                    _shown.Add(viewModel);
                    done = _waiting.Where(w => w.Type.IsInstanceOfType(viewModel)).Select(w => w.Shown).ToList();
                    _waiting.RemoveAll(w => w.Type.IsInstanceOfType(viewModel));
                }
                done.ForEach(d => d.TrySetResult(viewModel));
            });
            return Task.FromResult(true);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(true);

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            RequestMainThreadAction(action, maskExceptions);
            return Task.CompletedTask;
        }

        public Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true) => action();

        /// <summary>
        /// The first screen of the type shown since the given count of screens (fails after 30 s).
        /// </summary>
        public async Task<T> WaitForAsync<T>(int since) where T : class, IMvxViewModel
        {
            var shown = new TaskCompletionSource<IMvxViewModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_shown)
            {
                var already = _shown.Skip(since).OfType<T>().FirstOrDefault();
                if (already != null)
                {
                    return already;
                }
                _waiting.Add((typeof(T), shown));
            }
            if (await Task.WhenAny(shown.Task, Task.Delay(TimeSpan.FromSeconds(30))) != shown.Task)
            {
                throw new TimeoutException($"{typeof(T).Name} was not shown; shown: {string.Join(", ", Shown.Select(s => s.GetType().Name))}; notified: {string.Join(" | ", AppHost.Notifications.Select(n => n.Message))}");
            }
            return (T)await shown.Task;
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
