/*
 * Gathers the application's services, configuration objects and async-loadable factories behind
 * one object, so callers need a single dependency. It is built through its only constructor, which
 * takes every dependency as a parameter. The constructor rejects a null for any of them and stores
 * each one in a get-only property, so the set of services stays fixed for the facade's lifetime.
 * The facade holds references only: no member performs work or loads data itself.
 */
using System;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Services;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Plugins.Image;

namespace PelviDor.Mobile.Application.Core.Services
{
    /// <summary>
    /// Acts as a Facade for accessing any Service in the project, it is to be through a IoC container.
    /// </summary>
    internal class ServicesFacade : IServicesFacade
    {
        #region Services part

        #region Public properties

        /// <summary>
        /// The IAssistantsCaptureTypesList service instance.
        /// </summary>
        public IAsyncLoadableFactory<IAssistantsCaptureTypesList> AssistantsCaptureTypesFactory { get; }

        /// <summary>
        /// Like AssistantsCaptureTypesFactory, each factory property holds the factory object
        /// passed to the constructor; the facade does not call or load it.
        /// </summary>
        public IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory { get; }

        public IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory { get; }

        public IAsyncLoadableFactory<IDeviceModelsConfigurationsList> DeviceModelsConfigurationFactory { get; }

        public IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }

        public IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory { get; }

        public IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }

        public IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }

        /// <summary>
        /// Unlike its neighbors in this region, ServiceBitFieldsManager is injected directly rather
        /// than through an IAsyncLoadableFactory.
        /// </summary>
        public IServiceBitFieldsManager ServiceBitFieldsManager { get; }
        
        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Get-only auto-properties can be assigned only in the constructor, so none of the
        /// references below can be replaced after construction.
        /// </summary>
        public IBarcodeReader BarcodeReader { get; }

        public IDevice Device { get; }

        public IGeneralConfiguration GeneralConfiguration { get; }

        /// <summary>
        /// Store is a concrete class rather than an interface, so whoever builds the facade must
        /// supply an instance of that class or a subclass.
        /// </summary>
        public Store LocalStore { get; }

        public ILoggedUser LoggedUser { get; }

        public IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        /// <summary>
        /// Gets the service for supporting bluetooth comunication.
        /// </summary>
        public IBluetoothManager BluetoothManager { get; }

        /// <summary>
        /// Gets the lists definitions instance
        /// </summary>
        public IAllServiceListsDefinitions ServicesListsDefinitions { get; }

        /// <summary>
        /// Gets the lists definitions instance
        /// </summary>
        public IAllServiceListsDefinitions AllServiceListsDefinitions { get; }

        /// <summary>
        /// Gets the analytics manager
        /// </summary>
        public IAnalyticsManager AnalyticsManager { get; }

        /// <summary>
        /// Like every other dependency, AppCenterManager, AppInfo, BusinessLogicBootstrapper,
        /// GpsManager and ImageGenerator are required, non-null and set once.
        /// </summary>
        public IAppCenterManager AppCenterManager { get; }

        public IAppInfo AppInfo { get; }

        public IBusinessLogicBootstrapper BusinessLogicBootstrapper { get; }

        public IGpsManager GpsManager { get; }

        public IImageGenerator ImageGenerator { get; }

        #endregion

        #region ConstructorS

        /// <summary>
        /// Parameters are ordered mostly by parameter name, not by property order. Resolution by
        /// type does not care about position, but a caller passing arguments by position must match
        /// them exactly. This matters most for the two IAllServiceListsDefinitions parameters,
        /// which the compiler cannot tell apart.
        /// </summary>
        public ServicesFacade(IAsyncLoadableFactory<IAllOperationTypes> allOperationTypesFactory,
            IAllServiceListsDefinitions allServiceListsDefinitions, IAnalyticsManager analyticsManager,
            IAppCenterManager appCenterManager, IAppInfo appInfo,
            IAsyncLoadableFactory<IAssistantsCaptureTypesList> assistantsCaptureTypesFactory,
            IBarcodeReader barcodeReader,
            IBluetoothManager bluetoothManager, IBusinessLogicBootstrapper businessLogicBootstrapper,
            IConfigurationServiceLoader configurationServiceLoader,
            IAsyncLoadableFactory<ICredentialsList> credentialsListFactory, IDevice device,
            IAsyncLoadableFactory<IDeviceModelsConfigurationsList> deviceModelsConfigurationFactory, IImageGenerator imageGenerator,
            IGeneralConfiguration generalConfiguration, IGpsManager gpsManager,
            Store localStore, ILoggedUser loggedUser,
            IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
            IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory,
            IServiceBitFieldsManager serviceBitFieldsManager, IAllServiceListsDefinitions servicesListsDefinitions,
            IAsyncLoadableFactory<IServiceReturnTypes> serviceReturnTypesFactory,
            IAsyncLoadableFactory<IUsualExpressionsManager> usualExpressionsFactory)
        {
            // The null checks run in assignment order, so when several arguments are null the
            // ArgumentNullException names the first one checked, starting with
            // allOperationTypesFactory. Properties assigned before the throw do not matter,
            // because the half-built object is never returned.
            AllOperationTypesFactory = allOperationTypesFactory ??
                                       throw new ArgumentNullException(nameof(allOperationTypesFactory));
            AllServiceListsDefinitions = allServiceListsDefinitions ??
                                         throw new ArgumentNullException(nameof(allServiceListsDefinitions));
            AnalyticsManager = analyticsManager ?? throw new ArgumentNullException(nameof(analyticsManager));
            AppCenterManager = appCenterManager ?? throw new ArgumentNullException(nameof(appCenterManager));
            AppInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            AssistantsCaptureTypesFactory = assistantsCaptureTypesFactory ??
                                            throw new ArgumentNullException(nameof(assistantsCaptureTypesFactory));
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
            BluetoothManager = bluetoothManager ?? throw new ArgumentNullException(nameof(bluetoothManager));
            BusinessLogicBootstrapper = businessLogicBootstrapper ??
                                        throw new ArgumentNullException(nameof(businessLogicBootstrapper));

            ConfigurationServiceLoader = configurationServiceLoader ??
                                         throw new ArgumentNullException(nameof(configurationServiceLoader));
            CredentialsListFactory = credentialsListFactory ??
                                     throw new ArgumentNullException(nameof(credentialsListFactory));
            Device = device ?? throw new ArgumentNullException(nameof(device));
            DeviceModelsConfigurationFactory = deviceModelsConfigurationFactory ??
                                               throw new ArgumentNullException(
                                                   nameof(deviceModelsConfigurationFactory));
            ImageGenerator = imageGenerator ?? throw new ArgumentNullException(nameof(imageGenerator));
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
            GpsManager = gpsManager ?? throw new ArgumentNullException(nameof(gpsManager));
            LocalStore = localStore ?? throw new ArgumentNullException(nameof(localStore));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
            ParametersManagerFactory = parametersManagerFactory ??
                                       throw new ArgumentNullException(nameof(parametersManagerFactory));
            ProfileParametersFactory = profileParametersFactory ??
                                       throw new ArgumentNullException(nameof(profileParametersFactory));
            ServiceBitFieldsManager = serviceBitFieldsManager ??
                                      throw new ArgumentNullException(nameof(serviceBitFieldsManager));
            // ServicesListsDefinitions and AllServiceListsDefinitions come from separate
            // parameters of the same type. Nothing here requires them to be the same instance, so
            // code reading one of them cannot rely on seeing the object passed for the other.
            ServicesListsDefinitions = servicesListsDefinitions ??
                                       throw new ArgumentNullException(nameof(servicesListsDefinitions));
            ServiceReturnTypesFactory = serviceReturnTypesFactory ??
                                        throw new ArgumentNullException(nameof(serviceReturnTypesFactory));
            // The last check: once it passes, every property of the facade holds a non-null
            // reference.
            UsualExpressionsFactory = usualExpressionsFactory ??
                                      throw new ArgumentNullException(nameof(usualExpressionsFactory));
            
        }

        #endregion
    }
}
