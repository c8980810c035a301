/*
 * Drives the app's start-up screen. When the view is shown it first checks the app permissions and
 * closes the app if they are refused. It then either runs the start-up sequence or asks for
 * location permission. The sequence opens the business layer, loads the parameter, file and
 * service managers, purges old logs, files, operations and deleted services, records an
 * app-initialized operation and the app version, and clears any leftover assignment context. Each
 * stage updates ProgressDescription and LoadProgress for the view. Finally it asks the
 * presentation layer which execution is pending and navigates, as the new navigation root, to the
 * screen that resumes it or to login.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.ViewModels.SimpleMenu;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Pantalla de inicio de la aplicacion
    /// </summary>
    public class InitializationViewModel : SimpleMenuViewModel
    {
        #region Propiedades

        private bool _hasStarted;

        #region Servicios

        /// <summary>
        /// Servicio de carga de la aplicacion
        /// </summary>
        protected IAppInfo AppInfo => ServicesFacade.AppInfo;
        /// <summary>
        /// Emite los eventos de carga de los servicios de configuracion
        /// </summary>
        protected IConfigurationServiceLoader ConfigurationServiceLoader => ServicesFacade.ConfigurationServiceLoader;
        /// <summary>
        /// AtomicDevice plugin.
        /// </summary>
        protected IDevice Device => ServicesFacade.Device;
        /// <summary>
        /// Factoria de gestores de parametros
        /// </summary>
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => ServicesFacade.ParametersManagerFactory;

        #endregion

        #region General

        /// <summary>
        /// Facade con los servicios de la aplicacion
        /// </summary>
        public IServicesFacade ServicesFacade { get; }

        /// <summary>
        /// Version de la Aplicacion
        /// </summary>
        public string AppVersionFormatted => AppInfo.AppVersion.IsNullOrEmpty() ?
            "XXX" : "v. {0}".SafeFormatTemplate(AppInfo.AppVersion);

        private string _progressDescription;
        /// <summary>
        /// Descripcion de las operaciones en progreso
        /// </summary>
        public string ProgressDescription
        {
            get => _progressDescription;
            set
            {
                // Notifies only on a real change, so assigning the same text again does not
                // refresh bound views.
                if (_progressDescription != value)
                {
                    _progressDescription = value;
                    RaisePropertyChanged(() => ProgressDescription);
                }
            }
        }

        private int _loadProgress;

        /// <summary>
        /// Progreso de la carga de datos
        /// </summary>
        public int LoadProgress
        {
            get => _loadProgress;
            set
            {
                // Same guard as ProgressDescription: an equal value raises no PropertyChanged.
                if (_loadProgress != value)
                {
                    _loadProgress = value;
                    RaisePropertyChanged(() => LoadProgress);
                }
            }
        }

        /// <summary>
        /// Maximo del progreso
        /// </summary>
        public int MaxProgress => 100;

        /// <summary>
        /// Integer division: 100 / 6 gives 16, so each UpdateLoadProgress call adds 16 and six
        /// calls bring LoadProgress to 96.
        /// </summary>
        private int IncrementFactor => MaxProgress / 6;

        #endregion

        #region Permisos

        /// <summary>
        /// Both permission services are resolved from the MvvmCross IoC container on first access
        /// and cached in their fields afterwards.
        /// </summary>
        private IPermissionsService _permissionsService;

        /// <summary>
        /// Gestor de permisos de la aplicacion
        /// </summary>
        public IPermissionsService PermissionsService => _permissionsService ??
            (_permissionsService = Mvx.IoCProvider.Resolve<IPermissionsService>());

        private ILocationPermissionService _locationPermissionService;

        /// <summary>
        /// Gestor de permisos para la ubicación
        /// </summary>
        public ILocationPermissionService LocationPermissionService => _locationPermissionService ??
            (_locationPermissionService = Mvx.IoCProvider.Resolve<ILocationPermissionService>());

        #endregion

        #endregion

        #region Constructores

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="InitializationViewModel"/>.
        /// </summary>
        public InitializationViewModel(IServicesFacade servicesFacade)
        {
            // A null facade is rejected here, since every service property above reads through it.
            ServicesFacade = servicesFacade ?? throw new ArgumentNullException(nameof(servicesFacade));
        }

        #endregion

        #region Metodos

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        protected override async Task OnViewShownAsync()
        {
            // The start-up work runs only while _hasStarted is false, inside DoWorkAsync with the
            // loading message as busy text.
            if (!_hasStarted)
                await DoWorkAsync(async () =>
                {
                    // CloseAppAsync is awaited and the code returns afterwards, so the
                    // location check below does not run after the close is requested.
                    if (!await EnsureGrantedPermissionsAsync())
                    {
                        await CloseAppAsync();
                        return;
                    }

                    // When location permission is missing, the request is made but
                    // InitializeAppAsync is not called from this path.
                    if (LocationPermissionService.CheckLocationPermissionStatus())
                    {
                        await InitializeAppAsync();
                    }
                    else
                    {
                        LocationPermissionService.RequestLocationPermission();
                    }
                }, TextSource.GetText("Message_Busy_Loading"), false);
        }

        /// <summary>
        /// Cierra la aplicación
        /// </summary>
        public async Task CloseAppAsync()
        {
            await CloseAsync();
        }

        /// <summary>
        /// Inicializa la aplicacion
        /// </summary>
        public async Task InitializeAppAsync()
        {
            // The value logged is Task.CurrentId, the id of the running task, which is null when
            // no task is executing.
            await LoggingManager.Instance.InfoAsync(string.Format("Entered initialization view (Current Thread Id: {0})", Task.CurrentId));

            #region Gestion de la apertura de la BBD


            // If the business layer fails to start, the error is logged as a database exception
            // and rethrown with its original stack trace, so none of the steps below run.
            try
            {
                UpdateLoadProgress(TextSource.GetText("Label_Progress_InitializingDB_Initialization"));

                await ServicesFacade.BusinessLogicBootstrapper.StartupBusinessLogicAsync();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogDBExceptionAsync("Open database", ex);
                throw;
            }
            #endregion

            #region Carga de gestores necesarios

            // These instances are obtained only after the business logic has started. The LogTypes
            // parameter is handed to the logger before the clean-up steps begin.
            IParametersManager parametersManager = await ParametersManagerFactory.LoadAndGetInstanceAsync();
            FileUploadList fileUploadList = await FileUploadList.Instance;
            AllServices allServices = await AllServices.Instance;
            LoggingManager.Instance.SetLogTypes(await parametersManager.GetTypedValueAsync<string>(ParametersEnum.LogTypes));
            #endregion

            // Each clean-up step is announced first through UpdateLoadProgress, so the text on
            // screen names the step that is currently running.
            UpdateLoadProgress(TextSource.GetText("Label_Progress_DeletingOldLogs_Initialization"));
            await fileUploadList.DeleteOldLogsAsync();
            
            UpdateLoadProgress(TextSource.GetText("Label_Progress_DeletingOldImages_Initialization"));
            await fileUploadList.DeleteOldFilesAsync();
            
            UpdateLoadProgress(TextSource.GetText("Label_Progress_DeletingOldOperations_Initialization"));
            await MobileOperationsList.Instance.RemoveOldOperationsAsync();
            
            UpdateLoadProgress(TextSource.GetText("Label_Progress_RemovingDeletedServices_Initialization"));
            // Only services in the Deleted state are removed.
            await allServices.RemoveServicesAsync(ServiceStateTypeEnum.Deleted);

            UpdateLoadProgress(TextSource.GetText("Label_Progress_Initializing_Initialization"));

            #region Pre-inicializacion de la aplicacion

            // Anadimos operacion de AppInit
            await AddAppInitializedOperationAsync();

            // Guardamos versión en configuración
            IConfigurationService configurationService = await ConfigurationServiceLoader.GetConfigurationServiceAsync();
            // The running app version is saved into the configuration after the AppInitialized
            // operation has been recorded.
            await configurationService.SetAppVersionAsync(AppInfo.AppVersion);
            #endregion

            UpdateLoadProgress(TextSource.GetText("Label_Progress_Initializing_Initialization"));
            //Borra el contexto de asignación si es que había quedado sin finalizar
            await ServiceAssignmentList.Instance.DeletePersistenceAsync();

            // InitializeAsync is awaited before ExecutionPending and GetExecutionParameters are
            // read, and their values decide the target screen.
            await PresentationContainer.Initialization.InitializeAsync();

            // Every branch navigates with NavigationStackModeEnum.Root, so the chosen screen
            // replaces this one as the root of the navigation stack.
            switch (PresentationContainer.Initialization.ExecutionPending)
            {
                case ExecutionPendingEnum.NormalList:
                    // Item1 of the tuple becomes the execution mode and Item2 the last selected
                    // service id. The services id JSON is left empty when resuming.
                    Tuple<ExecutionModeEnum, string> asparameters = PresentationContainer.Initialization.GetExecutionParameters();
                    await NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(
                        new ServicesDetailParameters
                        {
                            Mode = InitializeModeEnum.Resume,
                            JsonServicesId = string.Empty,
                            ExecutionMode = asparameters.Item1,
                            ServicePickType = ServicePickTypeEnum.ParcelAndEnvelopePickType,
                            LastSelectedServiceId = asparameters.Item2,
                        }, NavigationStackModeEnum.Root);
                    break;
                case ExecutionPendingEnum.SelfAssignment:
                    // Delivery and CustomerReturn executions resume as a Delivery assignment. Any
                    // other service type resumes as a Return assignment.
                    ServiceAssignmentTypeEnum serviceAssignmentType = CurrentExecution.Instance.Execution.ServiceType == ServiceTypeEnum.Delivery ||
                                                                      CurrentExecution.Instance.Execution.ServiceType == ServiceTypeEnum.CustomerReturn
                                                                        ? ServiceAssignmentTypeEnum.Delivery
                                                                        : ServiceAssignmentTypeEnum.Return;
                    await NavigateAsync<SelfAssignViewModel, SelfAssignParameters>(
                        new SelfAssignParameters
                        {
                            Mode = InitializeModeEnum.Resume,
                            AssignmentType = serviceAssignmentType,
                        }, NavigationStackModeEnum.Root);
                    break;
                case ExecutionPendingEnum.Courier:
                    // The pending courier execution's data is copied field by field into the
                    // parameters of the affected volumes screen.
                    CourierExecution courierInfo = CurrentExecution.Instance.Execution.CourierInfo;
                    await NavigateAsync<AffectedVolumesViewModel, AffectedVolumesParameters>(
                        new AffectedVolumesParameters
                        {
                            TrackingNumber = courierInfo.TrackingNumber,
                            LabelCode = courierInfo.LabelCode,
                            PhoneNumber = courierInfo.PhoneNumber,
                            Notes = courierInfo.Notes,
                            PickType = courierInfo.PickType,
                            SubTitle = courierInfo.SubTitle,
                        }, NavigationStackModeEnum.Root);
                    break;
                // Any value other than the three resume cases lands on login. ShowUnableToResume
                // is true only when the pending execution is Service, which has no resume branch
                // here.
                default:
                    await NavigateAsync<LoginViewModel, LoginParameters>(
                        new LoginParameters
                        {
                            KeepPreviousPassword = false,
                            ShowUnableToResume = PresentationContainer.Initialization.ExecutionPending == ExecutionPendingEnum.Service,
                        }, NavigationStackModeEnum.Root);
                    break;
            }
        }

        /// <summary>
        /// Anade una operacion de <see cref="OperationTypeEnum.AppInitialized"/>.
        /// </summary>
        private async Task AddAppInitializedOperationAsync()
        {
            // Available virtual memory is stored as text through string interpolation. It is sent
            // together with the OS version, the manufacturer and model joined by a space, and the
            // OS architecture.
            var memory = await Device.GetAvailableVirtualMemoryAsync();

            MobileOperationApplicationInitializedModel appInitMo = new MobileOperationApplicationInitializedModel
            {
                Version = AppInfo.AppVersion,
                Memory = $"{memory}",
                APi = Device.OSVersion,
                Model = "{0} {1}".SafeFormatTemplate(Device.DeviceManufacturer, Device.DeviceModel),
                Architecture = Device.OSArchitecture
            };

            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.AppInitialized, appInitMo);
        }

        /// <summary>
        /// Replaces the description and adds IncrementFactor to LoadProgress. Both setters raise
        /// their own change notifications.
        /// </summary>
        private void UpdateLoadProgress(string progressDescription)
        {
            ProgressDescription = progressDescription;
            LoadProgress += IncrementFactor;
        }

        /// <summary>
        /// Valida o solicita los permisos necesarios para la aplicación
        /// </summary>
        private async Task<bool> EnsureGrantedPermissionsAsync()
        {
            // Permissions that are already granted skip the request and return true.
            if (await PermissionsService.CheckPermissionsStatusAsync())
                return true;

            bool requestPermissionsResult = await PermissionsService.RequestPermissionsAsync();

            // A refusal publishes a critical warning and returns false, which makes
            // OnViewShownAsync close the app.
            if (!requestPermissionsResult)
                await NotificationManager.PublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Message_Error_Permissions"), NotificationModeEnum.Warning, NotificationSeverityEnum.Critical));

            return requestPermissionsResult;
        }

        #endregion

        /// <summary>
        /// Declared with new, so it hides the base member instead of overriding it. The value false
        /// is seen only through references typed as InitializationViewModel.
        /// </summary>
        public new bool EnsureFirstInitializationOnStart => false;
    }
}
