/*
 * Builds the application's dependency container at startup. Initialize runs the base setup, then
 * registers localization, then the presentation types, then the services, writes a log entry, and
 * finally registers the custom app start. Most services are lazy singletons, built on first
 * Resolve and shared afterwards, while presentation types are transient. Several data lists are
 * also exposed through IAsyncLoadableFactory<T> wrappers, registered before the services whose
 * factories resolve them. A few objects are built eagerly around the shared Store, so the order of
 * the steps inside RegisterServices matters.
 */
using System;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Localization;
using PelviDor.Mobile.Application.ViewModels.ReturnPickings;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Configuration;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Reference;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
using PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Services;
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using PelviDor.Mobile.Presentation.Logic.Views.Details;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using PelviDor.Mobile.Resources.Remote;
using PelviDor.Mobile.Resources.Remote.Portable;
using PelviDor.Plugins.Image;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Business.Logic.Operation.Routing;

namespace PelviDor.Mobile.Application.Core
{
    /// <summary>
    /// Application entry class. Its only member is the Initialize override; the private helpers are
    /// called from it in a fixed order and nowhere else in this class.
    /// </summary>
    public class App : JalvaNex.Libraries.Core.Application
    {
        /// <summary>
        /// Inicializador de toda la aplicación, engloba el correspondiente
        /// del app.core
        /// </summary>
        public override void Initialize()
        {
            // The base class setup runs before any registration made here.
            base.Initialize();
            // Localization goes first. Its objects are plain instances with no dependency on the
            // services registered later, and BusinessLogicTextSource needs both the provider and
            // the binder to exist already.
            InitializeResources();
            // Presentation types are registered before the services, but they use RegisterType, so
            // nothing is built at this point.
            RegisterInterfaces();
            // Registers the singletons. It also resolves Store, which constructs SQLiteStore
            // immediately, inside Initialize.
            RegisterServices();
            //Este LoggingManager se llama aqui porque es donde se haya
            ///Acabado de inicalizar todas las instancias necesarias para este metodo.
            LoggingManager.Instance.InfoAsync("App.Initialize");

            // Registered after every service and the log call, so the container already holds all
            // the registrations above by the time this start object is set.
            RegisterCustomAppStart<PelviDorAppStart>();
        }

        /// <summary>
        /// Registra las interfaces de la aplicacion con la que se resolvera el IOC
        /// </summary>
        private void RegisterInterfaces()
        {
            // RegisterType is transient: each Resolve of these interfaces builds a new instance,
            // unlike the singletons in RegisterServices.
            Mvx.IoCProvider.RegisterType<IServicePresentation, ServicePresentation>();
            Mvx.IoCProvider.RegisterType<IDetailsPresentation, DetailsPresentation>();
            Mvx.IoCProvider.RegisterType<IAmountsPresentation, AmountsPresentation>();
            Mvx.IoCProvider.RegisterType<IFiscalIdPresentation, FiscalIdPresentation>();
            Mvx.IoCProvider.RegisterType<ITotalsPresentation, TotalsPresentation>();
            Mvx.IoCProvider.RegisterType<IAssignmentPresentation, AssignmentPresentation>();
            Mvx.IoCProvider.RegisterType<IAssignmentTypePresentation, AssignmentTypePresentation>();
            Mvx.IoCProvider.RegisterType<IReturnPickingPresentation, ReturnPickingModel>();
            Mvx.IoCProvider.RegisterType<ICheckListItemPresentation, CheckListItemPresentation>();
        }

        /// <summary>
        /// Registra los servicios necesarios de la aplicación con los que se resolvera el injector
        /// </summary>
        private void RegisterServices()
        {
            // Must run first. The IServiceBitFieldsManager factory below resolves
            // IAsyncLoadableFactory<IParametersManager> and
            // IAsyncLoadableFactory<IServiceReturnTypes>, which only exist once this method has
            // registered them.
            RegisterAsyncLoadableInterfaces();

            // LazyConstructAndRegisterSingleton defers construction to the first Resolve. It fills
            // the constructor parameters from the container and returns that same instance on
            // every later Resolve, so registration order among these lines does not matter, but
            // resolution order does.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBusinessLogicBootstrapper, BusinessLogicBootstrapper>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeneralConfiguration, Business.Logic.Configuration.GeneralConfiguration>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IImageGenerator, ImageGenerator>();
            // Store is registered as an abstract type, not an interface. SQLiteStore becomes the
            // single local store that the lists created further down share.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Store, SQLiteStore>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRemoteStore, RemoteStore>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMobilePaymentRemoteStore, MobilePaymentRemoteStore>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IColorManager, Services.ColorManagerService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDataConnectionManager, Services.DataConnectionManagerService>();            
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMenuOptionsProvider, MenuOptionsProviderService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPermissionsService, Services.PermissionsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBarcodeReadFeedback, Services.BarcodeReadFeedback>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITerminalValidationService, TerminalValidationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILoggedUser, LoggedUser>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExtraRouteProviderBackupService, ExtraRouteProviderBackupService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Services.Analytics.IAnalyticsManager, Services.Analytics.AnalyticsManager>();

            // The GPS manager and the geofencing listener are lazy singletons, so neither is
            // created until something resolves it.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGpsManager, GpsManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGeofencingListener, GeofencingListener>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConfigurationServiceLoader, ConfigurationServiceLoader>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IManifestPhotoService, ManifestPhotoService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Business.Logic.Operation.Manifest.IManifestManager, Business.Logic.Operation.Manifest.ManifestManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRoutePlannerService, RoutePlannerService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStatesList, AllStates>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStateParametersList, AllStateParameters>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStateParameterValuesList, AllStateParameterValues>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPointCornersList, PointCornersList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPointCornerStatesList, PointCornerStatesList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITerminateLogic, TerminateLogic>();
            //Listas de servicios
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAllServiceListsDefinitions, AllServiceListsDefinitions>();
            // Factory form of the lazy singleton: the lambda runs once, on first Resolve. It pulls
            // the logged user and general configuration singletons, then passes the listed types,
            // including DateTime, to RegisterImport before returning. Every consumer therefore
            // receives the evaluator with those imports already applied.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServiceExpressionEvaluator>(() =>
            {
                var userInfo = Mvx.IoCProvider.Resolve<ILoggedUser>();
                var configuration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();
                var serviceClasses = new ServiceExpressionEvaluator(userInfo, configuration);
                serviceClasses.RegisterImport(new System.Collections.Generic.List<Type>
                {
                    typeof(ServiceLogicExtensionMethods),
                    typeof(ServiceStateTypeEnum),
                    typeof(StringExtensions),
                    typeof(ServiceExpressionExtensions),
                    typeof(ServicesOrderEnum),
                    typeof(ServicesOrderExtensions),
                    typeof(DateTime),
                    typeof(PresentationExtensions)
                }.ToArray());

                return serviceClasses;
            });
            // Built with the shared Store, and BootStrap is called before the instance is handed
            // out. The bootstrap runs once, on first Resolve, and no consumer sees an instance
            // that has not been bootstrapped.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAllServiceListConfigs>(() =>
            {
                var storage = new AllServiceListConfigs(Mvx.IoCProvider.Resolve<Store>());
                storage.BootStrap();

                return storage;
            });

            // Same build-then-BootStrap pattern. The manager receives the async-loadable factories
            // for the parameters manager and the return types, not the lists themselves.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServiceBitFieldsManager>(() =>
            {
                var manager = new ServiceBitFieldsManager(Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>(), Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceReturnTypes>>());
                manager.BootStrap();

                return manager;
            });

            // Resolving here forces SQLiteStore to be constructed now rather than on first use, so
            // its own dependencies must already be resolvable at this point in Initialize.
            var store = Mvx.IoCProvider.Resolve<Store>();
            // Lazy, unlike the three list registrations that follow it.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPreClassifyServicesList, AllPreClassifyServices>();
            //Tipos de Servicios
            var serviceTypes = new AllServiceTypes(store);
            // AllServiceTypes, AllVehiclesTypes and AllSchedules are constructed eagerly from the
            // store resolved above. They are registered as ready-made singletons, so they exist
            // before any consumer asks for them.
            Mvx.IoCProvider.RegisterSingleton<IServicesTypesList>(serviceTypes);
            //Tipos de vehiculos
            var vehicleTypes = new AllVehiclesTypes(store);
            Mvx.IoCProvider.RegisterSingleton<IVehicleTypesList>(vehicleTypes);
            //Schedules 
            var schedules = new AllSchedules(store);
            Mvx.IoCProvider.RegisterSingleton<ISchedulesList>(schedules);

            // Lazy registrations resume here. These two are built on first Resolve, like the
            // earlier ones.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVehiclesBarcodesManager, VehiclesBarcodesManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPlatformsList, AllPlatforms>();


            // Fully qualified names are used for this interface and its implementation.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Business.Logic.Operation.Services.GpsLocationManagement.IGpsLocationManagement, 
                Business.Logic.Operation.Services.GpsLocationManagement.GpsLocationManagement>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMRWDetailItemsFactory, ALVIVODetailItemsFactory>();

            // The notifications service, like the remaining registrations in this method, is built
            // lazily on first Resolve.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Services.Notifications.INotificationsService, Services.Notifications.NotificationsService>();

            // Registered as a singleton, so every consumer resolving IServicesFacade gets the same
            // instance once it has been built.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServicesFacade, ServicesFacade>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICourierService, CourierService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IParameterChangedDispatcher, ParameterChangedDispatcher>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppCenterManager, AppCenterManager>();
        }

        /// <summary>
        /// Registra las interfaces que en la resolución de la interfaz, deben ser retornadas a como un tipo loadable
        /// </summary>
        private void RegisterAsyncLoadableInterfaces()
        {
            // Every list here is registered as a pair: the list itself as a lazy singleton, and an
            // AsyncLoadableFactory<T> singleton for the same interface. A consumer can take either
            // the list directly or the factory, as ServiceBitFieldsManager does.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAllOperationTypes, AllOperationTypes>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IAllOperationTypes>, AsyncLoadableFactory<IAllOperationTypes>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAllServiceLocalChanges, AllServiceLocalChanges>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IAllServiceLocalChanges>, AsyncLoadableFactory<IAllServiceLocalChanges>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAssistantsCaptureTypesList, AllAssistantsCaptureTypes>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IAssistantsCaptureTypesList>, AsyncLoadableFactory<IAssistantsCaptureTypesList>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICredentialsList, CredentialsList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<ICredentialsList>, AsyncLoadableFactory<ICredentialsList>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceModelsConfigurationsList, AllDeviceModelsConfigurations>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IDeviceModelsConfigurationsList>, AsyncLoadableFactory<IDeviceModelsConfigurationsList>>();

            // This pair is resolved by the IServiceBitFieldsManager factory in RegisterServices,
            // so removing it would make that Resolve fail.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IParametersManager, ParametersManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IParametersManager>, AsyncLoadableFactory<IParametersManager>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPathManager, PathManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IPathManager>, AsyncLoadableFactory<IPathManager>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProfileParametersList, ProfileParametersList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IProfileParametersList>, AsyncLoadableFactory<IProfileParametersList>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IReceiverTypes, AllReceiverTypes>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IReceiverTypes>, AsyncLoadableFactory<IReceiverTypes>>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServiceCategoryList, ServiceCategoryList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IServiceCategoryList>, AsyncLoadableFactory<IServiceCategoryList>>();

            // Also resolved by the IServiceBitFieldsManager factory, through
            // IAsyncLoadableFactory<IServiceReturnTypes>.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServiceReturnTypes, ServiceReturnTypesList>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IServiceReturnTypes>, AsyncLoadableFactory<IServiceReturnTypes>>();

            // Last pair in this method. Adding a list follows the same two-line pattern with its
            // own interface.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUsualExpressionsManager, UsualExpressionsManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAsyncLoadableFactory<IUsualExpressionsManager>, AsyncLoadableFactory<IUsualExpressionsManager>>();
        }

        /// <summary>
        /// Inicializar los recursos necesarios para arrancar la aplicación, la localización.
        /// </summary>
        private void InitializeResources()
        {
            // Setup / factory non-shared resources
            var localizationProvider = new LocalizationProvider("ES");

            // The provider, created with the language code "ES", is registered as the text
            // provider builder. Its TextProvider property is registered as the text provider, so
            // both registrations come from the same object.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(localizationProvider);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(localizationProvider.TextProvider);

            // The same binder instance is registered under ITextLanguageBinder and under
            // IMvxLanguageBinder, so both interfaces resolve to one shared object.
            var languageBinder = new TextLanguageBinder("PelviDor", "TextResources");
            Mvx.IoCProvider.RegisterSingleton<ITextLanguageBinder>(languageBinder);
            Mvx.IoCProvider.RegisterSingleton<IMvxLanguageBinder>(languageBinder);

            // Built eagerly from the binder and the provider created above, so those two must be
            // constructed before this line. It is registered as the ITextSource singleton.
            Mvx.IoCProvider.RegisterSingleton<ITextSource>(new BusinessLogicTextSource(languageBinder, localizationProvider));
        }

    }
}
