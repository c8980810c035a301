/*
 * Brings up the business layer once per process. When the app was launched for recovery or by a
 * push notification, it then tries a quick login. SetInitializationMode records the launch mode
 * and arms a one-shot flag. StartupBusinessLogicAndLoginAsync consumes that flag, runs the shared
 * startup sequence and decides whether to log in, while StartupBusinessLogicAsync runs only the
 * sequence. All three public methods take one static semaphore, so calls from any instance are
 * serialized, and the private sequence never takes it itself but relies on its callers holding it.
 */
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic
{
    public class BusinessLogicBootstrapper : IBusinessLogicBootstrapper
    {
        #region Static attributes

        /// <summary>
        /// Static, so one lock covers every instance; SemaphoreSlim is not reentrant, so code
        /// holding it must not call back into these public methods.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// One-shot request, set by SetInitializationMode and cleared in the finally of
        /// StartupBusinessLogicAndLoginAsync whatever the outcome.
        /// </summary>
        private static bool _startupIsNeeded = false;
        /// <summary>
        /// Set only after every startup step succeeds; while it stays false, each call reruns the
        /// whole sequence from its first step.
        /// </summary>
        private static bool _startupCompleted = false;

        #endregion

        #region Protected properties

        protected IBarcodeReader BarcodeReader { get; }
        protected IBluetoothManager BluetoothManager { get; }
        protected IDevice Device { get; }
        protected IAsyncLoadableFactory<IDeviceModelsConfigurationsList> DeviceModelsConfigsFactory { get; }
        protected IGeneralConfiguration GeneralConfiguration { get; }
        protected Resources.Local.Store LocalStore { get; }
        protected ILoggedUser LoggedUser { get; }

        #endregion

        #region Public properties

        public IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }
        public IParametersManager ParametersManager { get; }
        public AppInitializeModeEnum AppInitializationMode { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException naming that
        /// parameter.
        /// </summary>
        public BusinessLogicBootstrapper(
            IBarcodeReader barcodeReader,
            IBluetoothManager bluetoothManager,
            IDevice device,
            IAsyncLoadableFactory<IDeviceModelsConfigurationsList> deviceModelsConfigsFactory,
            IGeneralConfiguration generalConfiguration,
            Resources.Local.Store localStore,
            ILoggedUser loggedUser,
            IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory,
            IParametersManager parametersManager)
        {
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
            BluetoothManager = bluetoothManager ?? throw new ArgumentNullException(nameof(bluetoothManager));
            Device = device ?? throw new ArgumentNullException(nameof(device));
            DeviceModelsConfigsFactory = deviceModelsConfigsFactory ?? throw new ArgumentNullException(nameof(deviceModelsConfigsFactory));
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
            LocalStore = localStore ?? throw new ArgumentNullException(nameof(localStore));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
            ProfileParametersFactory = profileParametersFactory ?? throw new ArgumentNullException(nameof(profileParametersFactory));
            ParametersManager = parametersManager ?? throw new ArgumentNullException(nameof(parametersManager));
        }

        #endregion

        #region Public methods

        public void SetInitializationMode(AppInitializeModeEnum initializationMode)
        {
            try
            {
                _semaphore.Wait();
                _ = LoggingManager.Instance.InfoAsync($"{nameof(BusinessLogicBootstrapper)}.{nameof(SetInitializationMode)}: Initialization? {0}", initializationMode);
                AppInitializationMode = initializationMode;
                // Only Recovery and PushNotification request startup plus login; setting any other
                // mode clears a pending request, e.g. Recovery followed by another mode leaves
                // nothing to do.
                _startupIsNeeded = (AppInitializationMode == AppInitializeModeEnum.Recovery || AppInitializationMode == AppInitializeModeEnum.PushNotification);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns false only when no startup was requested. Otherwise it returns true, including
        /// when startup or login throws, because the exception is logged here and not rethrown.
        /// </summary>
        public async Task<bool> StartupBusinessLogicAndLoginAsync()
        {
            // Names the step in progress, so the error log shows whether startup or the quick
            // login failed.
            string context = "";

            try
            {
                await _semaphore.WaitAsync();
                await LoggingManager.Instance.InfoAsync(
                    $"{nameof(BusinessLogicBootstrapper)}.{nameof(StartupBusinessLogicAndLoginAsync)}: Reinitializing? {_startupIsNeeded}");

                if (!_startupIsNeeded)
                {
                    return false;
                }

                context = "FirstInitializeAsync";

                // Start business logic objects

                await StartupBusinessLogicInternal();

                // Check the push notification login parameter

                if (AppInitializationMode == AppInitializeModeEnum.PushNotification)
                {
                    // For a push-notification launch, login goes ahead only if the parameter
                    // exists and reads true; a missing parameter counts as false and the method
                    // returns true without logging in. Recovery launches skip this check and
                    // always try the quick login.
                    if (!(await ParametersManager.ExistsAsync(ParametersEnum.PushNotificationLoginAtReceptionOrDelivery) &&
                        await ParametersManager.GetTypedValueAsync<bool>(ParametersEnum.PushNotificationLoginAtReceptionOrDelivery, false)))
                    {
                        return true;
                    }
                }

                context = nameof(LoggedUser.TryQuickLoginAsync);

                // Try the quick login

                await LoggedUser.TryQuickLoginAsync(GeneralConfiguration);
                return true;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(BusinessLogicBootstrapper)}.{nameof(StartupBusinessLogicAndLoginAsync)}: {context}");
                return true;
            }
            finally
            {
                // Cleared on every path, including the early false return and failures, so later
                // calls return false until SetInitializationMode arms it again.
                _startupIsNeeded = false;
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Runs the startup sequence without login and without checking the launch mode; exceptions
        /// from the sequence reach the caller.
        /// </summary>
        public async Task StartupBusinessLogicAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                await StartupBusinessLogicInternal();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Callers must hold the semaphore. Steps run in a fixed order: configuration, local store,
        /// the two factories, then the service, upload and operation objects. A failure logs the
        /// current step name and rethrows, leaving _startupCompleted false so the next call starts
        /// over.
        /// </summary>
        private async Task StartupBusinessLogicInternal()
        {
            if (_startupCompleted)
            {
                return;
            }

            string context = "";

            try
            {
                // Initialize some static objects

                context = "initialize general configuration";

                // Runs first and receives the barcode reader, Bluetooth manager and logged user
                // before any data is loaded.
                await GeneralConfiguration.InitializeAsync(
                    BarcodeReader,
                    BluetoothManager,
                    LoggedUser);

                context = "OpenLocalStore";

                await LocalStore.OpenAsync();

                // Load the Device Models Configurations.

                context = "load device models configs ";

                await DeviceModelsConfigsFactory.LoadAndGetInstanceAsync();

                // Load the Profile Parameters Types

                context = "load profile parameters";

                await ProfileParametersFactory.LoadAndGetInstanceAsync();

                // Load All the services.

                context = "LoadAllServices";

                // Awaited, so the services finish loading before the upload list is loaded.
                await AllServices.Instance;

                // Load the files to upload.

                context = "load file upload";

                await FileUploadList.Instance;

                // Load the operations to execute. 

                context = "LoadMobileOperationsList";

                // These two instances are read and discarded, with nothing awaited.
                _ = MobileOperationsList.Instance;

                // Create the operation logic factory

                context = "ServiceLogicFactory";

                _ = ServiceFactory.Instance;

                _startupCompleted = true;
            }
            catch (Exception ex)
            {
                // Rethrowing lets StartupBusinessLogicAsync's caller see the failure, while
                // StartupBusinessLogicAndLoginAsync catches and logs it again.
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(BusinessLogicBootstrapper)}.{nameof(StartupBusinessLogicAsync)}: {0}", context);
                throw;
            }
        }

        #endregion
    }
}
