using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Plugins.Image;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;

namespace PelviDor.Mobile.Application.Core.Services
{
    /// <summary>
    /// Services facade to handle IoC resolution shortcuts.
    /// <br />
    /// All new services should be added to facade to keep view models constructors cleaner.
    /// </summary>
    public interface IServicesFacade
    {
        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IAllOperationTypes"/>.
        /// </summary>
        IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory { get; }

        /// <summary>
        /// Gets <see cref="IAllServiceListsDefinitions"/>.
        /// </summary>
        IAllServiceListsDefinitions AllServiceListsDefinitions { get; }

        /// <summary>
        /// Gets <see cref="IAppCenterManager"/>.
        /// </summary>
        IAppCenterManager AppCenterManager { get; }

        /// <summary>
        /// Gets <see cref="IAppInfo"/>.
        /// </summary>
        IAppInfo AppInfo { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IAssistantsCaptureTypesList"/>.
        /// </summary>
        IAsyncLoadableFactory<IAssistantsCaptureTypesList> AssistantsCaptureTypesFactory { get; }

        /// <summary>
        /// Gets <see cref="IBarcodeReader"/>.
        /// </summary>
        IBarcodeReader BarcodeReader { get; }

        /// <summary>
        /// Gets <see cref="IBluetoothManager"/>.
        /// </summary>
        IBluetoothManager BluetoothManager { get; }

        /// <summary>
        /// Gets <see cref="IBusinessLogicBootstrapper"/>.
        /// </summary>
        IBusinessLogicBootstrapper BusinessLogicBootstrapper { get; }

        /// <summary>
        /// Gets <see cref="IConfigurationServiceLoader"/>.
        /// </summary>
        IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        /// <summary>
        /// Gets <see cref="IDevice"/>.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IDeviceModelsConfigurationsList"/>.
        /// </summary>
        IAsyncLoadableFactory<IDeviceModelsConfigurationsList> DeviceModelsConfigurationFactory { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="ICredentialsList"/>.
        /// </summary>
        IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }   

        /// <summary>
        /// Gets <see cref="IImageGenerator"/>.
        /// </summary>
        IImageGenerator ImageGenerator { get; }

        /// <summary>
        /// Gets <see cref="IGeneralConfiguration"/>.
        /// </summary>
        IGeneralConfiguration GeneralConfiguration { get; }

        /// <summary>
        /// Gets <see cref="IGpsManager"/>.
        /// </summary>
        IGpsManager GpsManager { get; }

        /// <summary>
        /// Gets <see cref="Store"/>.
        /// </summary>
        Store LocalStore { get; }

        /// <summary>
        /// Gets <see cref="ILoggedUser"/>.
        /// </summary>
        ILoggedUser LoggedUser { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IParametersManager"/>.
        /// </summary>
        IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IProfileParametersList"/>.
        /// </summary>
        IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }

        /// <summary>
        /// Gets <see cref="IServiceBitFieldsManager"/>.
        /// </summary>
        IServiceBitFieldsManager ServiceBitFieldsManager { get; }

        /// <summary>
        /// Gets <see cref="IAllServiceListsDefinitions"/>.
        /// </summary>
        IAllServiceListsDefinitions ServicesListsDefinitions { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IServiceReturnTypes"/>.
        /// </summary>
        IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory { get; }

        /// <summary>
        /// Gets <see cref="IAsyncLoadableFactory{T}"/> of <see cref="IUsualExpressionsManager"/>.
        /// </summary>
        IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory { get; }

        /// <summary>
        /// Gets <see cref="IAnalyticsManager"/>.
        /// </summary>
        Analytics.IAnalyticsManager AnalyticsManager { get; }
    }
}
