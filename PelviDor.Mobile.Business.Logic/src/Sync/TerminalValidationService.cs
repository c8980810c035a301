/*
 * Decides whether this terminal may keep working and reacts when it may not. ValidateVersionAsync
 * compares the app version with the DATA_VERSION parameter and its tolerance window.
 * SetTerminalValidationAsync stores a validation result in the configuration service; for a
 * logged-in user it can also queue an invalid-ESN upload operation and publish an invalid-terminal
 * notification. ValidateTerminalAsync turns a login response into a yes or no answer. Both
 * reacting methods act only when the ESN parameter reads true, and false is passed as its default.
 */
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class TerminalValidationService : ITerminalValidationService
    {
        #region Properties

        protected IAppInfo AppInfo { get; }
        protected IConfigurationServiceLoader ConfigurationServiceLoader { get; }
        protected IDevice Device { get; }
        protected INotificationService NotificationService { get; }
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }

        #endregion Properties

        #region Constructors

        public TerminalValidationService(IAppInfo appInfo, IConfigurationServiceLoader configurationServiceLoader, IDevice device,
            INotificationService notificationService, IAsyncLoadableFactory<IParametersManager> parametersManagerFactory)
        {
            AppInfo = appInfo;
            ConfigurationServiceLoader = configurationServiceLoader;
            Device = device;
            NotificationService = notificationService;
            // Only this dependency is checked here; a null factory throws ArgumentNullException at
            // construction.
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
        }

        #endregion Constructors

        #region Actions

        public async Task SetTerminalValidationAsync(TerminalValidationEnum terminalValidation, ILoggedUser loggedUser)
        {
            var configService = await GetConfigServiceAsync();
            // The value is stored before any other check, so it is saved even when no user is
            // logged in or the ESN parameter is off.
            await configService.SetTerminalValidationAsync((int)terminalValidation);

            var validateESN = await ValidateESNAsync();
            // Example: ESNNotValid with a logged-in user and ESN on both queues the operation and
            // publishes the notification. Valid, or ESN off, does neither.
            if (terminalValidation != TerminalValidationEnum.Valid && loggedUser.UserLoggedIn && validateESN)
            {
                if (terminalValidation == TerminalValidationEnum.ESNNotValid || terminalValidation == TerminalValidationEnum.LoginAsUnregistereDevice)
                    await CreateInvalidESNOperationAsync(loggedUser.User.Username);

                if (terminalValidation != TerminalValidationEnum.VersionToleranceOut)
                {
                    //Notificate erroneous login is not necessary when version tolerance is out, because app forces to refresh version immediatelly.
                    await NotificationService.PublishAsync(new NotificationInvalidTerminalMessage(terminalValidation), "DEFAULT");
                }
            }

        }

        public async Task<bool> ValidateTerminalAsync(ValidateLoginResponse response, string username)
        {
            var validateESN = await ValidateESNAsync();
            // VersionToleranceOut is treated as a pass here, and with ESN off every response
            // returns true.
            if (response.TerminalValidation != TerminalValidationEnum.Valid && response.TerminalValidation != TerminalValidationEnum.VersionToleranceOut && validateESN)
            {
                if (response.TerminalValidation == TerminalValidationEnum.ESNNotValid || response.TerminalValidation == TerminalValidationEnum.LoginAsUnregistereDevice)
                    await CreateInvalidESNOperationAsync(username);

                // Any other non-valid result fails the check, whether or not an operation was
                // queued.
                return false;
            }

            return true;
        }

        #region Validate terminal

        public async Task<TerminalValidationEnum> ValidateVersionAsync()
        {
            // Updated before each step so the log entry names the step that failed.
            String errorContext = "get version parameter";
            try
            {
                // A missing or invalid parameter means there is no version requirement.
                if (!await ParametersManagerFactory.IsParamValidAsync(ParametersEnum.DATA_VERSION))
                    return TerminalValidationEnum.Valid;

                errorContext = "get version parameter value";
                // The value is expected as version|yyyyMMdd end date|tolerance count. When the app
                // is older and there are fewer than three parts, indexing throws; the exception is
                // logged and rethrown.
                var data = (await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.DATA_VERSION, null)).Split('|');

                errorContext = "get version parameter value as int";
                int version = data[0].GetVersionAsInt();
                // Only an app older than the required version is checked further; an equal or
                // newer version gives Valid.
                if (AppInfo.GetAppVersionAsInt() < version)
                {
                    errorContext = "compare versions";
                    //If app version is older (lower) than required, validate that terminal tolerance time has not expired.
                    var currentDateTime = DateTime.Now;
                    // ParseExact yields midnight at the start of that date.
                    var dateEndTolerance = DateTime.ParseExact(data[1], "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);

                    // Compared below against TotalDays, so this value counts days.
                    int horasTolerancia = Convert.ToInt32(data[2]);

                    // Checked first: once the end date has passed, the result is VersionOut.
                    // Example with tolerance 5: an end date 3 days ahead gives
                    // VersionToleranceOut, and 10 days ahead gives Valid.
                    if (currentDateTime > dateEndTolerance)
                        return TerminalValidationEnum.VersionOut;
                    if (dateEndTolerance.Subtract(currentDateTime).TotalDays < horasTolerancia)
                        return TerminalValidationEnum.VersionToleranceOut;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"Error validation version ({errorContext})");
                // A bare throw rethrows the same exception with its stack trace after logging.
                throw;
            }

            return TerminalValidationEnum.Valid;
        }

        private Task<Boolean> ValidateESNAsync()
        {
            return ParametersManagerFactory.GetParamAsync<Boolean>(ParametersEnum.ESN, false);
        }
        #endregion Validate terminal

        #endregion Actions


        #region Private methods
        private Task CreateInvalidESNOperationAsync(string username)
        {
            // An empty userID lets UploadOperation take the user ID from the logged user.
            var operation = new UploadOperation(new MobileOperationInvalidESNModel(), "");
            operation.Details = username;
            operation.Information = Device.DeviceId;

            // Each call queues its operation under a new Guid.
            return MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.MOBILE_OPERATION_INVALID_ESN, operation, Guid.NewGuid());
        }


        private Task<IConfigurationService> GetConfigServiceAsync()
        {
            return ConfigurationServiceLoader.GetConfigurationServiceAsync();
        }
        #endregion Private methods

    }
}
