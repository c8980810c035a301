using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Common
{
    /// <summary>
    /// Base of the screens' presentation models. Each one publishes its results (submit, cancel,
    /// messages) in its own notification context, named at construction; it offers the services
    /// the presentations use, the submit pipeline (can submit → accept changes → submit), the
    /// cancel, and the persistence and finishing of the current execution.
    /// </summary>
    public abstract class PresentationBase : Model
    {
        #region Fields

        private INotificationService _notificationService;
        private ITextLanguageBinder _textSource;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PresentationBase"/> class.
        /// </summary>
        /// <param name="context">Notification context of the presentation (the screen listens in it).</param>
        protected PresentationBase(string context)
        {
            Context = context;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Notification context in which the presentation publishes its results.
        /// </summary>
        public string Context { get; }

        /// <summary>
        /// Whether <see cref="InitializeAsync"/> makes sure the current execution is loaded.
        /// </summary>
        public virtual bool EnsureCurrentExecutionIsLoadedOnInitialize => true;

        /// <summary>
        /// Service type of the current execution, if one is loaded.
        /// </summary>
        protected ServiceTypeEnum? CurrentServiceType => CurrentExecution.Instance.Execution?.ServiceType;

        /// <summary>
        /// Notifications of the application.
        /// </summary>
        protected INotificationService NotificationService => _notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());

        /// <summary>
        /// Texts of the application.
        /// </summary>
        protected new ITextLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

        /// <summary>
        /// The user logged in.
        /// </summary>
        protected ILoggedUser LoggedUser => Mvx.IoCProvider.Resolve<ILoggedUser>();

        /// <summary>
        /// The general configuration.
        /// </summary>
        protected IGeneralConfiguration GeneralConfiguration => Mvx.IoCProvider.Resolve<IGeneralConfiguration>();

        /// <summary>
        /// The device's storage.
        /// </summary>
        protected IStorageManager StorageManager => Mvx.IoCProvider.Resolve<IStorageManager>();

        /// <summary>
        /// The parameters, loaded on demand.
        /// </summary>
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>();

        /// <summary>
        /// The profile parameters, loaded on demand.
        /// </summary>
        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersListFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>();

        /// <summary>
        /// The service return types, loaded on demand.
        /// </summary>
        protected IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceReturnTypes>>();

        /// <summary>
        /// The service return types.
        /// </summary>
        protected IServiceReturnTypes ServiceReturnTypesListService => Mvx.IoCProvider.Resolve<IServiceReturnTypes>();

        #endregion

        #region Lifecycle

        /// <summary>
        /// Prepares the presentation; unless told otherwise, the current execution is loaded first.
        /// </summary>
        public virtual async Task InitializeAsync()
        {
            if (EnsureCurrentExecutionIsLoadedOnInitialize && !CurrentExecution.Instance.ExecutionActive)
            {
                await CurrentExecution.Instance.ReloadAsync(GetType().Name);
            }
        }

        #endregion

        #region Submit and cancel

        /// <summary>
        /// Submits: when the presentation can submit, its changes are accepted and the submit is done.
        /// </summary>
        /// <param name="parameters">What the screen hands in.</param>
        public virtual async Task TrySubmitAsync(params object[] parameters)
        {
            if (await CanSubmitAsync(parameters))
            {
                await AcceptChangesAsync(parameters);
                await DoSubmitAsync(parameters);
            }
        }

        /// <summary>
        /// Whether the presentation can submit now.
        /// </summary>
        /// <param name="parameters">What the screen hands in.</param>
        public virtual Task<bool> CanSubmitAsync(params object[] parameters)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Keeps the changes made on the screen.
        /// </summary>
        /// <param name="parameters">What the screen hands in.</param>
        public virtual Task AcceptChangesAsync(params object[] parameters)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does the submit; by default it is concluded.
        /// </summary>
        /// <param name="parameters">What the screen hands in.</param>
        protected virtual Task DoSubmitAsync(params object[] parameters)
        {
            return PublishSubmitMessageAsync(SubmitResultEnum.Concluded);
        }

        /// <summary>
        /// Cancels what the screen does.
        /// </summary>
        /// <param name="gotoMain">Whether the application goes back to the main screen.</param>
        /// <param name="parameters">What the screen hands in.</param>
        /// <returns>Whether the cancel was done.</returns>
        public virtual async Task<bool> TryCancelAsync(bool gotoMain, params object[] parameters)
        {
            await DoCancelAsync(gotoMain, parameters?.ToList() ?? new List<object>());
            return true;
        }

        /// <summary>
        /// Does the cancel: the screen is told, in the presentation's context.
        /// </summary>
        /// <param name="gotoMain">Whether the application goes back to the main screen.</param>
        /// <param name="parameters">What the screen handed in.</param>
        protected virtual Task DoCancelAsync(bool gotoMain, List<object> parameters)
        {
            return NotificationService.PublishAsync(new NotificationCancelMessage(this, gotoMain), Context);
        }

        #endregion

        #region Execution

        /// <summary>
        /// Saves the current execution.
        /// </summary>
        public virtual Task PersistExecutionAsync()
        {
            return CurrentExecution.Instance.SerializeAsync();
        }

        /// <summary>
        /// Finishes the current execution and tells what the screen must do next, with its text.
        /// </summary>
        /// <returns>The submit result and its message.</returns>
        protected async Task<Tuple<SubmitResultEnum, string>> FinishExecutionAsync()
        {
            var result = await CurrentExecution.Instance.FinishExecutionAsync();

            if (result.Has(FinishExecutionResultEnum.ErrorMissingPhotoFiles) || result.Has(FinishExecutionResultEnum.MissingPhotoFile))
            {
                return new Tuple<SubmitResultEnum, string>(SubmitResultEnum.ErrorMissingFiles, result.GetText());
            }

            if (result.Has(FinishExecutionResultEnum.Error))
            {
                return new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Error, result.GetText());
            }

            if (result.Has(FinishExecutionResultEnum.RequestConfirmation))
            {
                return new Tuple<SubmitResultEnum, string>(SubmitResultEnum.ProcessUnconfirmedServices, result.GetText());
            }

            if (result.Has(FinishExecutionResultEnum.Cancel))
            {
                return new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Cancelled, result.GetText());
            }

            return new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Concluded, result.GetText());
        }

        /// <summary>
        /// Moves a photo just taken into the temporal storage of the application.
        /// </summary>
        /// <param name="fullPath">Where the camera left the photo.</param>
        /// <returns>The photo's path, relative to the temporal storage; empty when there is none.</returns>
        protected async Task<string> TryMovePhotoAsync(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return string.Empty;
            }

            try
            {
                var relativePath = Path.GetFileName(fullPath);
                if (!await StorageManager.FileExistsAsync(fullPath))
                {
                    return relativePath;
                }

                using (var content = File.OpenRead(fullPath))
                {
                    await StorageManager.WriteFileAsync(StorageLocation.Temporals, StorageMode.Write, relativePath, content);
                }

                await StorageManager.DeleteFileAsync(fullPath);
                return relativePath;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, "{0}.TryMovePhotoAsync: {1}", GetType().Name, fullPath);
                return string.Empty;
            }
        }

        #endregion

        #region Selection rules

        /// <summary>
        /// Whether two services may be selected together: both allow several services.
        /// </summary>
        protected bool CheckAllowMultipleServicesSelection(IServicePresentation service, IServicePresentation previousService)
        {
            return service.AllowsMultipleServicesSelected && previousService.AllowsMultipleServicesSelected;
        }

        /// <summary>
        /// Whether two services may be selected together: both allow several services.
        /// </summary>
        protected async Task<bool> CheckAllowMultipleServicesSelection(ServiceEntity service, ServiceEntity previousService, IServiceReturnTypes serviceReturnTypes)
        {
            return await service.AllowsMultipleServices(serviceReturnTypes) && await previousService.AllowsMultipleServices(serviceReturnTypes);
        }

        /// <summary>
        /// Whether two services agree on capturing a document: both do or neither does.
        /// </summary>
        protected bool CheckDocumentCapture(IServicePresentation service, IServicePresentation previousService)
        {
            return service.HasDocumentCapture == previousService.HasDocumentCapture;
        }

        /// <summary>
        /// Whether two services agree on capturing a document: both do or neither does.
        /// </summary>
        protected async Task<bool> CheckDocumentCapture(ServiceEntity service, ServiceEntity previousService)
        {
            return await service.HasDocumentCapture() == await previousService.HasDocumentCapture();
        }

        /// <summary>
        /// Whether two services may go together when a document is captured: without a document
        /// they may; with one, both must allow several services with document capture.
        /// </summary>
        protected bool CheckAllowMultipleServiceWithDocumentCapture(IServicePresentation service, IServicePresentation previousService)
        {
            if (!service.HasDocumentCapture && !previousService.HasDocumentCapture)
            {
                return true;
            }

            return service.AllowMultipleServiceWithDocumentCapture && previousService.AllowMultipleServiceWithDocumentCapture;
        }

        /// <summary>
        /// Whether two services may go together when a document is captured: without a document
        /// they may; with one, both must allow several services with document capture.
        /// </summary>
        protected async Task<bool> CheckAllowMultipleServiceWithDocumentCapture(ServiceEntity service, ServiceEntity previousService)
        {
            if (!await service.HasDocumentCapture() && !await previousService.HasDocumentCapture())
            {
                return true;
            }

            return await service.AllowMultipleServiceWithDocumentCapture() && await previousService.AllowMultipleServiceWithDocumentCapture();
        }

        /// <summary>
        /// Whether two services are worked with the same assistant.
        /// </summary>
        protected Task<bool> CheckAssistantAsync(ServiceEntity service, ServiceEntity previousService)
        {
            return Task.FromResult(string.Equals((service?.Assistant ?? string.Empty).Trim(),
                                                 (previousService?.Assistant ?? string.Empty).Trim(),
                                                 StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether a service may join the selected ones by its customer's fiscal ID: the services
        /// that have one must all have the same.
        /// </summary>
        protected bool CheckCustomerFiscalID(ServiceEntity service, IEnumerable<ServiceEntity> selectedServices)
        {
            var fiscalIds = (selectedServices ?? Enumerable.Empty<ServiceEntity>())
                .Concat(new[] { service })
                .Where(s => s != null && !string.IsNullOrWhiteSpace(s.CustomerFiscalID))
                .Select(s => s.CustomerFiscalID.Trim().ToUpperInvariant())
                .Distinct();

            return fiscalIds.Count() <= 1;
        }

        #endregion

        #region Messages

        /// <summary>
        /// Tells the screen the result of a submit, in the presentation's context.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="message">Its text.</param>
        protected Task PublishSubmitMessageAsync(SubmitResultEnum result, string message = "")
        {
            return NotificationService.PublishAsync(new NotificationSubmitMessage(this, result, message), Context);
        }

        /// <summary>
        /// Tells the screen the result of a submit and its text.
        /// </summary>
        /// <param name="result">The result and its text.</param>
        protected Task PublishSubmitMessageAsync(Tuple<SubmitResultEnum, string> result)
        {
            return PublishSubmitMessageAsync(result.Item1, result.Item2);
        }

        /// <summary>
        /// Shows a message to the user, in the presentation's context.
        /// </summary>
        /// <param name="message">The message.</param>
        protected Task PublishMessageAsync(string message)
        {
            return NotificationService.PublishAsync(new NotificationGenericMessage(this, message), Context);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logs the start of a method, with its values.
        /// </summary>
        protected Task LogMethodEnterAsync(string methodName, params object[] values)
        {
            return LoggingManager.Instance.InfoAsync("{0}.{1} enter {2}", GetType().Name, methodName, string.Join(" | ", values ?? new object[0]));
        }

        /// <summary>
        /// Logs a point reached in a method.
        /// </summary>
        protected Task LogMethodPointAsync(string methodName, params object[] values)
        {
            return LoggingManager.Instance.InfoAsync("{0}.{1}: {2}", GetType().Name, methodName, string.Join(" | ", values ?? new object[0]));
        }

        /// <summary>
        /// Logs the end of a method, with its values.
        /// </summary>
        protected Task LogMethodExitAsync(string methodName, params object[] values)
        {
            return LoggingManager.Instance.InfoAsync("{0}.{1} exit {2}", GetType().Name, methodName, string.Join(" | ", values ?? new object[0]));
        }

        /// <summary>
        /// Logs a failure of a method.
        /// </summary>
        protected Task LogMethodErrorAsync(string methodName, Exception ex)
        {
            return LoggingManager.Instance.ErrorAsync(ex, "{0}.{1} failed", GetType().Name, methodName);
        }

        #endregion
    }
}
