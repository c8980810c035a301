using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using Microsoft.AspNetCore.Builder;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Plugin.Json;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Configuration;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Reference;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Plugins.Date.MvvmCross;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using PelviDor.Mobile.Resources.Remote;
using PelviDor.Mobile.Resources.Remote.Portable;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Server;

namespace Business.Tests
{
    /// <summary>
    /// What the app's App/Setup register before the business logic runs, once for the test
    /// process: the business logic's own classes as App.cs joins them, the SQLite store in a temp
    /// app data folder, the remote store pointed at the server replacement on 127.0.0.1, and test
    /// doubles for the phone (device, clock, GPS, push notifications) and for the settings screen.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly object _lock = new object();
        private static Task _initialization;

        public static string AppDataFolder { get; } = Path.Combine(Path.GetTempPath(), "business-tests-app-" + Guid.NewGuid().ToString("N"));

        public static string ServerUrl { get; private set; }

        /// <summary>
        /// The configuration values the settings double answers (by configuration type).
        /// </summary>
        public static Dictionary<ConfigurationTypeEnum, string> Configuration { get; } = new Dictionary<ConfigurationTypeEnum, string>();

        public static TestLoggedUser LoggedUser { get; } = new TestLoggedUser();

        public static Task EnsureInitializedAsync()
        {
            lock (_lock)
            {
                return _initialization ?? (_initialization = InitializeAsync());
            }
        }

        private static async Task InitializeAsync()
        {
            Directory.CreateDirectory(AppDataFolder);
            // The server's data, with a minimum required version past its end date that this app's version reaches.
            var data = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-data.json")));
            data["ReferenceRecords"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"MessageType\": \"p\", \"ID\": \"PARAM_MINIMUM_REQUIRED_VERSION\", \"Text\": \"4.2.0.0|20260101|5\"}"));
            File.WriteAllText(Path.Combine(AppDataFolder, "server-data.json"), data.ToJsonString());
            var server = ServerProgram.Build(new[] { "--Port", "0", "--StateFile", Path.Combine(AppDataFolder, "server-state.json"), "--DataFile", Path.Combine(AppDataFolder, "server-data.json") });
            await server.StartAsync();
            ServerUrl = server.Urls.First();

            MvxIoCProvider.Initialize();
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxTextWriterLogProvider());
            ioc.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
            ioc.RegisterSingleton<IStorageManager>(new StorageManager(AppDataFolder));
            ioc.RegisterSingleton<INotificationService>(new NotificationService());
            LoggingManager.Instance.SetLogTypes("");

            // The phone
            ioc.RegisterSingleton<IDevice>(TestDouble<IDevice>.Create(d => d
                .Answer(nameof(IDevice.DeviceId), a => "PDA-00101-01")
                .Answer(nameof(IDevice.DeviceModel), a => "CT60")
                .Answer(nameof(IDevice.DeviceManufacturer), a => "Honeywell")));
            ioc.RegisterSingleton<IDateManager>(TestDouble<IDateManager>.Create(d => d
                .Answer(nameof(IDateManager.GetCurrentDateTime), a => a[0])));
            ioc.RegisterSingleton<IGpsManager>(TestDouble<IGpsManager>.Create(d => d
                .Answer(nameof(IGpsManager.GetCurrentGpsInfo), a => "40.4168;-3.7038")));
            ioc.RegisterSingleton<IGeofencingManager>(TestDouble<IGeofencingManager>.Create());
            ioc.RegisterSingleton<IPushNotificationsBuilderService>(TestDouble<IPushNotificationsBuilderService>.Create());
            ioc.RegisterSingleton<IRoutePlannerService>(TestDouble<IRoutePlannerService>.Create(d => d
                .Answer(nameof(IRoutePlannerService.GetStopsAsync), a => Task.FromResult(Enumerable.Empty<PelviDor.Mobile.Business.Entities.Operation.Routes.PlannedRouteStop>()))));
            ioc.RegisterSingleton<ICourierService>(TestDouble<ICourierService>.Create());
            ioc.RegisterSingleton<IParameterChangedDispatcher>(TestDouble<IParameterChangedDispatcher>.Create());
            new PelviDor.Mobile.Plugins.Timer.Plugin().Load();

            // Texts: the key itself
            var texts = new TestTexts();
            ioc.RegisterSingleton<ITextLanguageBinder>(texts);
            ioc.RegisterSingleton<IMvxLanguageBinder>(texts);
            ioc.RegisterSingleton<ITextSource>(texts);

            // The settings screen: the values of Configuration, the server channel on this machine
            IGeneralConfiguration settings = null;
            settings = TestDouble<IGeneralConfiguration>.Create(d => d
                .Answer(nameof(IGeneralConfiguration.GetConfigurationValueAsync), a => Task.FromResult(Configuration.TryGetValue((ConfigurationTypeEnum)a[0], out var value) ? value : ""))
                .Answer(nameof(IGeneralConfiguration.GetConfigurationAsync), a => Task.FromResult<ConfigurationBase>(
                    new ConfigurationDownloadUnassignedDeliveries((ConfigurationTypeEnum)a[0], settings, TestDouble<IParametersManager>.Create())
                    {
                        Value = Configuration.TryGetValue((ConfigurationTypeEnum)a[0], out var value) ? value : "0"
                    }))
                .Answer(nameof(IGeneralConfiguration.GetCurrentServerChannelAsync), a => Task.FromResult(new ServerChannelInfo { URL = ServerUrl.Substring("http://".Length) }))
                .Answer(nameof(IGeneralConfiguration.GetCurrentSyncCultureAsync), a => Task.FromResult("es-ES")));
            ioc.RegisterSingleton<IGeneralConfiguration>(settings);
            ioc.RegisterSingleton<ILoggedUser>(LoggedUser);

            // The stores
            var store = new SQLiteStore();
            await store.OpenAsync();
            ioc.RegisterSingleton<Store>(store);
            ioc.RegisterSingleton<IRemoteStore>(new RemoteStore { ServiceUrl = ServerUrl });
            ioc.LazyConstructAndRegisterSingleton<IConfigurationServiceLoader, ConfigurationServiceLoader>();
            // The host sets the app's version, as Setup does from the package.
            ioc.RegisterSingleton<IAppInfo>(new AppInfo(ioc.Resolve<IDevice>()) { AppVersion = "4.2.0.0" });

            // The business logic, as App.cs registers it
            Loadable<IAllOperationTypes, AllOperationTypes>();
            Loadable<IAllServiceLocalChanges, AllServiceLocalChanges>();
            Loadable<ICredentialsList, CredentialsList>();
            Loadable<IParametersManager, ParametersManager>();
            Loadable<IProfileParametersList, ProfileParametersList>();
            Loadable<IServiceCategoryList, ServiceCategoryList>();
            Loadable<IServiceReturnTypes, ServiceReturnTypesList>();
            Loadable<IUsualExpressionsManager, UsualExpressionsManager>();
            Loadable<IAssistantsCaptureTypesList, AllAssistantsCaptureTypes>();
            Loadable<IDeviceModelsConfigurationsList, AllDeviceModelsConfigurations>();
            Loadable<IReceiverTypes, AllReceiverTypes>();
            Loadable<IPathManager, PathManager>();
            ioc.RegisterSingleton<IAlvivoScannersRepository>(TestDouble<IAlvivoScannersRepository>.Create());
            ioc.RegisterSingleton<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>(TestDouble<PelviDor.Mobile.Libraries.Interfaces.Device.IDeviceKeysManager>.Create());
            ioc.LazyConstructAndRegisterSingleton<IStatesList, AllStates>();
            ioc.LazyConstructAndRegisterSingleton<IStateParametersList, AllStateParameters>();
            ioc.LazyConstructAndRegisterSingleton<IStateParameterValuesList, AllStateParameterValues>();
            ioc.LazyConstructAndRegisterSingleton<IPointCornersList, PointCornersList>();
            ioc.LazyConstructAndRegisterSingleton<IPointCornerStatesList, PointCornerStatesList>();
            ioc.LazyConstructAndRegisterSingleton<IPreClassifyServicesList, AllPreClassifyServices>();
            ioc.LazyConstructAndRegisterSingleton<IPlatformsList, AllPlatforms>();
            ioc.LazyConstructAndRegisterSingleton<PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement.IGpsLocationManagement, PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement.GpsLocationManagement>();
            ioc.RegisterSingleton<IServicesTypesList>(new AllServiceTypes(store));
            ioc.RegisterSingleton<IVehicleTypesList>(new AllVehiclesTypes(store));
            ioc.RegisterSingleton<ISchedulesList>(new AllSchedules(store));
            ioc.LazyConstructAndRegisterSingleton<IAllServiceListsDefinitions, AllServiceListsDefinitions>();
            ioc.LazyConstructAndRegisterSingleton<IAllServiceListConfigs>(() =>
            {
                var configs = new AllServiceListConfigs(Mvx.IoCProvider.Resolve<Store>());
                configs.BootStrap();
                return configs;
            });
            ioc.LazyConstructAndRegisterSingleton<IServiceBitFieldsManager>(() =>
            {
                var manager = new ServiceBitFieldsManager(Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>(), Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceReturnTypes>>());
                manager.BootStrap();
                return manager;
            });
            ioc.LazyConstructAndRegisterSingleton<ITerminalValidationService, TerminalValidationService>();
            ioc.LazyConstructAndRegisterSingleton<IServiceExpressionEvaluator>(() =>
            {
                var evaluator = new ServiceExpressionEvaluator(Mvx.IoCProvider.Resolve<ILoggedUser>(), Mvx.IoCProvider.Resolve<IGeneralConfiguration>());
                evaluator.RegisterImport(typeof(ServiceLogicExtensionMethods), typeof(PelviDor.Mobile.Business.Entities.Operation.ServiceStateTypeEnum),
                                         typeof(PelviDor.Mobile.Business.Entities.Operation.ServicesOrderEnum), typeof(DateTime));
                return evaluator;
            });

            // The app start records that the application was initialized (InitializationViewModel).
            await MobileOperationsFactory.ProcessOperationAsync(PelviDor.Mobile.Business.Entities.Sync.OperationTypeEnum.AppInitialized,
                new PelviDor.Mobile.Business.Entities.Operation.OperationsModels.MobileOperationApplicationInitializedModel { Version = "4.2.0.0" });
        }

        private static void Loadable<TInterface, TImplementation>()
            where TInterface : class, IAsyncLoadable
            where TImplementation : class, TInterface
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<TInterface>, AsyncLoadableFactory<TInterface>>();
        }

        private sealed class TestTexts : ITextLanguageBinder, ITextSource
        {
            public string GetText(string entryKey) => entryKey;
            public string GetText(string entryKey, params object[] args) => entryKey;
            public void LoadResources(string language) { }
        }
    }

    /// <summary>
    /// The signed-in courier as the lists and operations read it (the login itself is tested
    /// through LoggedUser).
    /// </summary>
    internal sealed class TestLoggedUser : ILoggedUser
    {
        public UserInfo User { get; set; } = new UserInfo { Username = "0010100042", UserID = "00042", StoreID = "00101", Profile = "" };
        public bool UserLoggedIn { get; set; }
        public bool CompareToCurrentUser(string userID, string franchiseID) => User.UserID == userID && User.StoreID == franchiseID;
        public Task<Tuple<CredentialCheckEnum, PelviDor.Mobile.Business.Entities.Sync.TerminalValidationEnum>> LoginUserAsync(Credentials credentials, bool userResetSync, IGeneralConfiguration generalConfiguration, IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory) => throw new NotSupportedException();
        public Task LogoffUserAsync(IGeneralConfiguration generalConfiguration, IBarcodeReader barcodeReader, IBluetoothManager bluetoothManager, bool waitForSynchronization = true) => throw new NotSupportedException();
        public Task SetCurrentUserAsync(string username) => Task.CompletedTask;
        public Task<bool> TryLoginLastUserAsync(IGeneralConfiguration generalConfiguration, IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory) => Task.FromResult(false);
        public Task TryQuickLoginAsync(IGeneralConfiguration generalConfiguration) => Task.CompletedTask;
        public Task<UserInfo> PreviousUserAsync() => Task.FromResult(User);
    }
}
