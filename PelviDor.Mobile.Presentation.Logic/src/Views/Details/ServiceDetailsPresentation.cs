/*
 * Builds and maintains the list of per-service detail presentations that the service-details
 * screen shows during one service execution. Initialization either starts a new execution from a
 * map of service numbers to scanned barcodes or rebuilds the list from the execution held by
 * CurrentExecution.Instance. Later barcode scans are routed to an offline path that validates the
 * service against local data, or to an online path that looks it up through Synchronization and
 * queues a service-info request. The caller owns the multipleDetails list and passes it into most
 * methods, which change it in place. The shared CurrentExecution singleton records services,
 * volumes, photos and pending issue data, and SetTitles is re-run after the list changes so the
 * "n/total" titles stay in step.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
    /// <summary>
    /// Presentation logic for one or more services handled together, with their volumes, titles,
    /// photos, cancel, submit and issue-acceptance steps.
    /// </summary>
    public class ServiceDetailsPresentation : PresentationBase, IBarcodeReaderPresentation
    {
        public const string IMAGEID_VOLUME_PICKED = "IMAGEID_VOLUME_PICKED";
        public const string IMAGEID_VOLUME_UNPICKED = "IMAGEID_VOLUME_UNPICKED";
        /// <summary>
        /// Used as both the id and the title key of the single group that
        /// GetOnlineDefaultPresentation builds.
        /// </summary>
        public const string GROUPID_FIRST = "GROUPID_FIRST";
        public const string GROUPID_SECOND = "GROUPID_SECOND";
        public const string GROUPID_THIRD = "GROUPID_THIRD";
        public const string GROUPID_FOURTH = "GROUPID_FOURTH";
        public const string GROUPID_VOLUMES = "GROUPID_VOLUMES";
        public const string GROUPID_EMPTY = "GROUPID_EMPTY";

        /// <summary>
        /// Resolved from the IoC container on every access, not cached in a field.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback => MvvmCross.Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();

        /// <summary>
        /// Only assigned here and by the parameterised InitializeAsync, from its barcodeReadType
        /// argument.
        /// </summary>
        public BarcodeReadTypeEnum BarcodeReadType { get; set; }

        public ServiceDetailsPresentation(string context) : base(context) { }

        /// <summary>
        /// Any mode other than Resume takes the normal path. The resume path ignores services,
        /// servicePickType, allStateParameters and pointCornerStates, because it rebuilds
        /// everything from the execution already held by CurrentExecution.Instance.
        /// </summary>
        public async Task<IEnumerable<IDetailsPresentation>> InitializeAsync(IDictionary<string, string> services, ServicePickTypeEnum servicePickType, ExecutionModeEnum executionMode, string lastSelectedServiceId, InitializeModeEnum mode, BarcodeReadTypeEnum barcodeReadType, IEnumerable<States> states, IEnumerable<StateParameters> allStateParameters, IEnumerable<PointCorner> pointCorners, IEnumerable<PointCornerState> pointCornerStates)
        {
            await InitializeAsync();
            BarcodeReadType = barcodeReadType;

            switch (mode)
            {
                case InitializeModeEnum.Resume:
                    return await InitializeResumeAsync(executionMode, lastSelectedServiceId, pointCorners, states);
                default:
                    return await InitializeNormalAsync(services, servicePickType, executionMode, lastSelectedServiceId, states, allStateParameters, pointCorners, pointCornerStates);
            }
        }

        /// <summary>
        /// The keys of services are service numbers and the values are the scanned barcodes. The
        /// first key fixes both the parent service number and the service type passed to
        /// BeginExecutionAsync, and that type governs the whole batch. logCheckPoint is updated
        /// before each risky step, so the error log names the step that failed. A null or empty
        /// services map makes First() throw; that exception is logged and rethrown like any other.
        /// </summary>
        private async Task<IEnumerable<IDetailsPresentation>> InitializeNormalAsync(IDictionary<string, string> services, ServicePickTypeEnum servicePickType, ExecutionModeEnum executionMode, string lastSelectedServiceId, IEnumerable<States> states, IEnumerable<StateParameters> allStateParameters, IEnumerable<PointCorner> pointCorners, IEnumerable<PointCornerState> pointCornerStates)
        {
            // Read before BeginExecutionAsync runs. It is written back onto Execution only when
            // one of the services turns out to be waiting.
            string serviceLateInfo = "";
            var multipleDetails = new List<IDetailsPresentation>();

            string logCheckPoint = $"Get parent service number. [{nameof(services)} null: {services == null}; {nameof(servicePickType)}: {servicePickType}; {nameof(executionMode)}: {executionMode}; {nameof(lastSelectedServiceId)}: {lastSelectedServiceId ?? ""}]";
            try
            {
                await base.InitializeAsync();

                var allServices = await AllServices.Instance;

                var currentExecution = CurrentExecution.Instance;
                if (currentExecution.Execution?.OperationLate ?? false)
                {
                    serviceLateInfo = currentExecution.Execution.ServiceLateInfo;
                }

                var serviceType = (await allServices.GetServiceAsync(services.First().Key)).ServiceType;
                var serviceNumber = services.First().Key;
                logCheckPoint = $"Begin execution: {serviceNumber}; {serviceType.ToString()}; {LoggedUser.User.Username}";
                await currentExecution.BeginExecutionAsync(serviceNumber, serviceType, LoggedUser.User.Username, lastSelectedServiceId, pointCornerStates, pointCorners, executionMode);

                // Indexed by number for the lookup in the loop. A number that GetServices does not
                // return makes servicesList[serviceNumberTmp] throw KeyNotFoundException, which
                // the catch logs and rethrows.
                var servicesList = allServices.GetServices(services.Keys.ToList()).ToDictionary(s => s.Number, s => s);
                foreach (var serv in services)
                {
                    logCheckPoint = $"Get service details: {serv.Key}";
                    var barcode = serv.Value;
                    var serviceNumberTmp = serv.Key;
                    var service = servicesList[serviceNumberTmp];

                    // The list built so far is passed in so that the offline builder can reuse the
                    // picked volumes of an existing entry for the same number.
                    var multipleDetail = await GetDetailsPresentationAsync(multipleDetails, service.Number, executionMode, servicePickType, pointCorners, states, barcode);
                    multipleDetail.PickType = servicePickType;
                    // serviceType belongs to the first service, so for an Exchange batch every
                    // detail copies its own service's envelope number.
                    if (serviceType == ServiceTypeEnum.Exchange)
                        multipleDetail.EnvelopeNumber = service.EnvelopeNumber;

                    // The detail is added before the volume step because ToggleVolumeAsync
                    // receives the whole list and a service number rather than the detail itself.
                    multipleDetails.Add(multipleDetail);

                    if (multipleDetail.IsNonDocumented)
                    {
                        multipleDetail.AddNonDocumentedVolume(service, barcode);
                    }
                    else
                    {
                        await multipleDetails.ToggleVolumeAsync(serviceNumberTmp, barcode, executionMode);
                    }

                    // With several waiting services, each one overwrites Date in turn, so the last
                    // waiting service in dictionary order sets the final value.
                    if (await service.IsWaitingAsync(states, allStateParameters))
                    {
                        currentExecution.Execution.OperationLate = true;
                        // Execution.Date is the waiting date of the service whenever a service
                        // is waiting.
                        currentExecution.Execution.Date = await service.WaitingDatetimeAsync(states, allStateParameters);
                        currentExecution.Execution.ServiceLateInfo = serviceLateInfo;
                    }
                    logCheckPoint = $"Add service execution: {serv.Key}";
                    // Each service is registered with its own barcode as a one-element array,
                    // after its volume has been set.
                    await currentExecution.AddServiceExecutionAsync(serviceNumberTmp, servicePickType, pointCornerStates, pointCorners, new[] { barcode });
                }

                SetTitles(multipleDetails, executionMode);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"ServiceDetailsPresentation.InitializeNormalAsync ({logCheckPoint})");
                throw;
            }

            return multipleDetails;
        }

        /// <summary>
        /// Walks the saved ServicesExecution entries and rebuilds one detail per service. Every
        /// rebuilt detail is marked selected, keeps its saved pick type and gets its saved volumes
        /// back.
        /// </summary>
        private async Task<IEnumerable<IDetailsPresentation>> InitializeResumeAsync(ExecutionModeEnum executionMode, string lastSelectedServiceId, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            await base.InitializeAsync();

            const string LOG_METHOD = "InitializeResume";
            await LogMethodEnterAsync(LOG_METHOD, $"LastSelectedServiceID: {lastSelectedServiceId}");

            CurrentExecution currentExecution = CurrentExecution.Instance;

            var multipleDetails = new List<IDetailsPresentation>();
            foreach (var serviceExecution in currentExecution.Execution.ServicesExecution)
            {
                await LogMethodPointAsync(LOG_METHOD, $"Get service details: {serviceExecution.Key}");
                var serviceNumber = serviceExecution.Key;

                var serviceDetails = await GetDetailsPresentationAsync(multipleDetails, serviceNumber, executionMode, serviceExecution.Value.PickType, pointCorners, states);
                serviceDetails.PickType = serviceExecution.Value.PickType;
                serviceDetails.IsSelected = true;
                // Only the thumbnail is reloaded, from the Temporals storage location where
                // AddPhotoAsync stored it. A missing or unreadable file yields null, and the
                // detail is then left without a photo.
                if (serviceExecution.Value.HasAssociatedDetailPhoto)
                {
                    byte[] contents = await StorageManager.TryReadBinaryFileAsync(JalvaNex.Plugins.Storage.Core.StorageLocation.Temporals, serviceExecution.Value.AssociatedDetailPhoto.ThumbnailPath);
                    if (contents != null)
                        serviceDetails.Photo = new MemoryStream(contents);
                }

                multipleDetails.Add(serviceDetails);

                if (serviceDetails.IsNonDocumented)
                {
                    // For non-documented services, the saved volume objects are appended as they
                    // are and the displayed count is refreshed from the new total.
                    serviceDetails.NonDocumentedVolumes.AddRange(serviceExecution.Value.Volumes);
                    serviceDetails.UpdateNonDocumentedVolumes(serviceDetails.NonDocumentedVolumes.Count, TextSource);
                }
                else
                {
                    foreach (var volume in serviceExecution.Value.Volumes)
                    {
                        // For documented services, each saved volume number is replayed through
                        // ToggleVolumeAsync, the same call used when a barcode is scanned.
                        await multipleDetails.ToggleVolumeAsync(serviceNumber, volume.Number, executionMode);
                    }
                }
            }
            SetTitles(multipleDetails, executionMode);

            await LogMethodExitAsync(LOG_METHOD, $"Service details: {string.Join(";", multipleDetails.Select(k => k.Service.Number).ToArray())}");

            return multipleDetails;
        }

        /// <summary>
        /// Delegates to the base overload, which takes the online flag instead of an execution
        /// mode.
        /// </summary>
        public Task TryCancelAsync(bool gotoMain, IList<IDetailsPresentation> multipleDetails, bool online)
        {
            return base.TryCancelAsync(gotoMain, multipleDetails, online);
        }

        /// <summary>
        /// Skips any confirmation and calls DoCancelAsync directly. Because only two parameters are
        /// passed, the third-parameter check in DoCancelAsync fails and no cancel notification is
        /// published.
        /// </summary>
        public Task TryCancelWithoutConfirmationAsync(bool gotoMain, IList<IDetailsPresentation> multipleDetails, ExecutionModeEnum executionMode)
        {
            return DoCancelAsync(gotoMain, new List<object> { multipleDetails, executionMode });
        }

        /// <summary>
        /// Expects parameters[0] to be the detail list, parameters[1] an ExecutionModeEnum and an
        /// optional parameters[2] bool. If parameters[0] is not a list, an empty list is used and
        /// no envelope numbers are written back. Exceptions are logged and rethrown, so the exit
        /// log is written only on success.
        /// </summary>
        protected override async Task DoCancelAsync(bool gotoMain, List<object> parameters)
        {
            const string LOG_METHOD = nameof(DoCancelAsync);
            await LogMethodEnterAsync(LOG_METHOD);
            try
            {
                var multipleDetails = parameters[0] as IList<IDetailsPresentation> ?? new List<IDetailsPresentation>();
                var executionMode = (ExecutionModeEnum)parameters[1];

                await LogMethodPointAsync(LOG_METHOD, $"Service ids: {string.Join(";", multipleDetails.Select(s => s.Service != null ? s.Service.Number : "").ToArray())}");

                // Outside online mode, each detail's envelope number is copied back onto the
                // stored service entity before the execution is cancelled.
                if (executionMode != ExecutionModeEnum.Online)
                {
                    var allServices = await AllServices.Instance;
                    if (multipleDetails != null)
                    {
                        foreach (var multipleDetail in multipleDetails)
                        {
                            var serviceCanceled = await allServices.GetServiceAsync(multipleDetail.Service.Number);
                            if (serviceCanceled != null)
                            {
                                serviceCanceled.EnvelopeNumber = multipleDetail.EnvelopeNumber;
                            }
                        }
                    }
                }

                await CurrentExecution.Instance.CancelExecutionAsync();

                // Photos are disposed before the list is cleared, while the details that own them
                // can still be reached.
                await DisposePhotosAsync(multipleDetails);

                // Empties the caller's list in place, so every holder of that list sees it empty
                // afterwards.
                multipleDetails.Clear();

                // Only a call with exactly three parameters can publish NotificationCancelMessage,
                // and only when the third one is true. gotoMain is passed along in the message.
                if (parameters != null && parameters.Count() == 3)
                {
                    if ((bool) parameters[2])
                        await NotificationService.PublishAsync(new NotificationCancelMessage(null, gotoMain), Context);
                }
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync(LOG_METHOD, ex);
                throw;
            }
            await LogMethodExitAsync(LOG_METHOD);
        }

        /// <summary>
        /// Returns true only when the list is non-empty, every service whose volume management is
        /// VolumesNeeded has at least one picked volume, every detail is selected, and the profile
        /// allows finalizing the first service's type. For example, two selected details where one
        /// needs volumes and has none picked give false, plus an unable-to-submit notification. An
        /// empty or missing list returns false without that notification.
        /// </summary>
        public override async Task<bool> CanSubmitAsync(params object[] parameters)
        {
            if (parameters == null || parameters.Length < 1)
            {
                return false;
            }

            var multipleDetails = parameters[0] as IList<IDetailsPresentation>;
            if (multipleDetails == null || multipleDetails.Count == 0)
            {
                return false;
            }

            bool hasVolumeSelected = true;
            // The loop does not stop early; GetVolumesManagement is awaited for every service even
            // after a failure is found.
            foreach (var item in multipleDetails)
            {
                if (await item.Service.GetVolumesManagement() == VolumesManagementEnum.VolumesNeeded)
                {
                    hasVolumeSelected &= item.GetPickedVolumesIds().Count > 0;
                }
                else
                {
                    hasVolumeSelected &= true;
                }
            }

            bool allServicesSelected = multipleDetails.All(d => d.IsSelected);

            // Permission is checked only for the first detail's service type, which the batch
            // shares.
            var serviceType = multipleDetails.First().Service.ServiceType;
            var hasServicesFinalizePermission = await ProfileLogic.Instance.FinalizeServicesAllowedAsync(serviceType);
            bool canSubmit = hasServicesFinalizePermission && hasVolumeSelected && allServicesSelected;

            if (!canSubmit)
            {
                await NotificationService.PublishAsync(new NotificationUnableToSubmitMessage(this, TextSource.GetText("Common_UnableToSubmit")));
            }

            return canSubmit;
        }

        /// <summary>
        /// The details go on to the pre-check list when the execution has its assistant, as the
        /// signatures go on to the post-check list; otherwise they are concluded.
        /// </summary>
        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            var hasPreCheckList = await CurrentExecution.Instance.Assistant.HasAssistantAsync(Business.Entities.Operation.Assistants.ScreenEnum.PreCheckList);
            await PublishSubmitMessageAsync(hasPreCheckList ? SubmitResultEnum.GotoPreCheckList : SubmitResultEnum.Concluded);
        }

        /// <summary>
        /// With no parameters, this returns a completed task and stores nothing. Otherwise it
        /// records each service's pick type and picked volume ids, keyed by service number, before
        /// the base class runs. Duplicate service numbers or a detail with a null Service make
        /// ToDictionary throw.
        /// </summary>
        public override Task AcceptChangesAsync(params object[] parameters)
        {
            if (parameters == null || parameters.Length < 1)
            {
                //multipleDetails is always needed
                return Task.FromResult(true);
            }

            var multipleDetails = parameters[0] as IList<IDetailsPresentation>;
            CurrentExecution.Instance.Execution.GenericIssuePickTypes = multipleDetails.ToDictionary(k => k.Service.Number, v => v.PickType);
            CurrentExecution.Instance.Execution.GenericIssueVolumes = multipleDetails.ToDictionary(k => k.Service.Number, v => v.GetPickedVolumesIds());

            return base.AcceptChangesAsync(parameters);
        }

        /// <summary>
        /// Also records which service is current, and persists the execution directly instead of
        /// going through the base AcceptChangesAsync.
        /// </summary>
        public Task AcceptChangesAsync(string currentService, IList<IDetailsPresentation> multipleDetails)
        {
            CurrentExecution.Instance.Execution.GenericIssuePickTypes = multipleDetails.ToDictionary(k => k.Service.Number, v => v.PickType);
            CurrentExecution.Instance.Execution.GenericIssueCurrentServiceNumber = currentService;
            CurrentExecution.Instance.Execution.GenericIssueVolumes = multipleDetails.ToDictionary(k => k.Service.Number, v => v.GetPickedVolumesIds());

            return PersistExecutionAsync();
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failing Dispose stops the remaining
        /// disposals but does not abort the cancel that called this.
        /// </summary>
        private async Task DisposePhotosAsync(IList<IDetailsPresentation> multipleDetails)
        {
            try
            {
                foreach (var presentation in multipleDetails)
                {
                    if (presentation != null && presentation.HasPhoto)
                    {
                        presentation.Photo.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                await LogMethodErrorAsync("ServiceDetailsPresentation.DisposePhotosAsync", ex);
            }
        }

        /// <summary>
        /// Returns the number of the first remaining service. In online mode this is null when only
        /// the placeholder is left, because its Service is null. The execution entry is removed
        /// whether or not a matching detail was found in the list.
        /// </summary>
        public async Task<string> RemoveAsync(string serviceNumber, IList<IDetailsPresentation> multipleDetails, ExecutionModeEnum executionMode)
        {
            var detail = multipleDetails.FirstOrDefault(s => s.Service.Number == serviceNumber);
            if (detail != null)
            {
                multipleDetails.Remove(detail);

                if (executionMode == ExecutionModeEnum.Online)
                {
                    // Online mode never leaves the list empty; removing the last service puts back
                    // the placeholder that InitializeOnlineAsync builds.
                    if (multipleDetails.Count == 0)
                    {
                        multipleDetails.SafeAddRange(await InitializeOnlineAsync());
                    }
                }

                SetTitles(multipleDetails, executionMode);
            }

            // Online details are tracked in the execution only while an execution is active, so
            // removal from it happens only then. Offline details are always removed, and the
            // parent service number moves to the first remaining entry.
            if (executionMode != ExecutionModeEnum.Online || CurrentExecution.Instance.ExecutionActive)
            {
                await CurrentExecution.Instance.RemoveServiceExecutionAsync(serviceNumber);

                CurrentExecution.Instance.Execution.ParentServiceNumber = multipleDetails.First().Service?.Number;
                await PersistExecutionAsync();
            }
            return multipleDetails.First().Service?.Number;
        }

        /// <summary>
        /// Keeps each detail object, with its selection, pick type and volumes, and swaps in a
        /// freshly built Presentation. Placeholders, whose Service is null, are skipped. In online
        /// mode each rebuild queries Synchronization again and queues another ServInfo operation
        /// through GetOnlineDetailsPresentationAsync.
        /// </summary>
        public async Task UpdateAsync(IList<IDetailsPresentation> multipleDetails, ExecutionModeEnum executionMode, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            foreach (var presentationItem in multipleDetails)
            {
                if (presentationItem.Service != null)
                {
                    var newPresentation = await GetDetailsPresentationAsync(multipleDetails, presentationItem.Service.Number, executionMode, presentationItem.PickType, pointCorners, states, presentationItem.ServiceBarcode);
                    presentationItem.Presentation = newPresentation.Presentation;

                    presentationItem.UpdateNonDocumentedVolumes(presentationItem.NonDocumentedVolumes?.Count ?? 0, TextSource);
                }
            }
        }

        /// <summary>
        /// Online titles get an index suffix unless the list is just the placeholder. For example,
        /// three details produce "… 1/3", "… 2/3" and "… 3/3". Offline titles are chosen from the
        /// first service's type: Delivery and Return get the delivery text and other types get the
        /// picking text. That text is still passed through string.Format with index and total.
        /// </summary>
        public void SetTitles(IEnumerable<IDetailsPresentation> multipleDetails, ExecutionModeEnum executionMode)
        {
            int total = multipleDetails.Count();
            string title = "";

            if (executionMode == ExecutionModeEnum.Online)
            {
                // The lone placeholder built by InitializeOnlineAsync gets the plain title with no
                // counter.
                if (total == 1 && multipleDetails.First().Service == null)
                {
                    title = TextSource.GetText("MainMenuItemPresentation_ServicesInformation_Title");
                }
                else
                {
                    title = TextSource.GetText("MainMenuItemPresentation_ServicesInformation_Title") + " {0}/{1}";
                }
            }
            else
            {
                var serviceType = multipleDetails.First().Service.ServiceType;
                title = serviceType == ServiceTypeEnum.Delivery || serviceType == ServiceTypeEnum.Return ?
                    TextSource.GetText("ServiceDetailsView_SpinControl_Title_Delivery") :
                    TextSource.GetText("ServiceDetailsView_SpinControl_Title_Picking");
            }

            int index = 1;
            foreach (var multipleDetail in multipleDetails)
            {
                string newTitle = string.Format(title, index++, total);
                multipleDetail.Title = newTitle;
            }
        }

        /// <summary>
        /// True only when the stored service has a non-empty envelope number.
        /// </summary>
        public async Task<bool> HasEnvelopeAsync(string serviceNumber)
        {
            var service = await (await AllServices.Instance).GetServiceAsync(serviceNumber);
            return serviceNumber != null && !string.IsNullOrEmpty(service.EnvelopeNumber);
        }

        /// <summary>
        /// Returns the service number that the barcode resolved to, or "" when the scan was
        /// rejected. Titles are recomputed in both cases.
        /// </summary>
        public async Task<string> ProcessBarcodeAsync(string barcode, ServicePickTypeEnum pickType, IList<IDetailsPresentation> multipleDetails, ExecutionModeEnum executionMode, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, IEnumerable<PointCornerState> pointCornerStates)
        {
            var serviceNumber = executionMode == ExecutionModeEnum.Online ?
                await ProcessOnlineServiceBarcodeAsync(barcode, pickType, multipleDetails, pointCorners, states, pointCornerStates) :
                await ProcessOfflineServiceBarcodeAsync(barcode, pickType, multipleDetails, pointCorners, states, pointCornerStates);

            SetTitles(multipleDetails, executionMode);
            return serviceNumber;
        }
    
        /// <summary>
        /// Ignored unless an execution is active and already holds the service. The photo and
        /// thumbnail are moved and their relative paths stored, replacing any earlier photo info.
        /// InitializeResumeAsync later reads the stored thumbnail path back.
        /// </summary>
        public async Task AddPhotoAsync(string serviceNumber, TakePhotoResult photoResult)
        {
            if (CurrentExecution.Instance.ExecutionActive && CurrentExecution.Instance.Execution.ServicesExecution != null && CurrentExecution.Instance.Execution.ServicesExecution.ContainsKey(serviceNumber))
            {
                var relativePhotoPath = await TryMovePhotoAsync(photoResult.PhotoPath);
                var relativeThumbnailPath = await TryMovePhotoAsync(photoResult.ThumbnailPath);

                CurrentExecution.Instance.Execution.ServicesExecution[serviceNumber].AssociatedDetailPhoto = new PhotoInfo
                {
                    Path = relativePhotoPath,
                    ThumbnailPath = relativeThumbnailPath
                };
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order. The first failure plays the error sound, queues a
        /// notification and returns "". A scan of a service that is already listed refreshes its
        /// volumes and returns its number. A new service must also match the first listed service
        /// on document capture, assistant and multiple-selection rules before it is added and
        /// registered with the execution.
        /// </summary>
        private async Task<string> ProcessOfflineServiceBarcodeAsync(string barcode, ServicePickTypeEnum pickType, IList<IDetailsPresentation> multipleDetails, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, IEnumerable<PointCornerState> pointCornerStates)
        {
            if (!ServiceBarcodeLogic.Instance.Validate(barcode))
            {
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Message_Info_InvalidBarcode")), "DEFAULT", true);
                return "";
            }

            // The limit comes from MAXNUMBER_SERVICES_SELECTED_APP, with 180 as the fallback. It
            // is checked before the duplicate test, so with 180 details and a limit of 180 (181 >
            // 180) even a rescan of an already-listed service is rejected.
            const int maxNumerOfServices = 180;
            var serviceMax = await ParametersManagerFactory.GetParamAsync(ParametersEnum.MAXNUMBER_SERVICES_SELECTED_APP, maxNumerOfServices);
            if (multipleDetails.Count + 1 > serviceMax)
            {
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_MaxNumberOfServicesSelected")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);

            var allServices = await AllServices.Instance;

            if (!allServices.Contains(serviceNumber))
            {
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("ServiceDetailsController_NonExistingService")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            // The service is marked as read before the remaining checks, so a service rejected
            // further down still ends up marked read.
            await allServices.MarkAsReadAsync(new List<string> { serviceNumber });
            var service = await allServices.GetServiceAsync(serviceNumber);

            if (service.MustBeAssigned())
            {
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("BarcodeRead_Notification_UnexistingService")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            if (!service.IsServiceTypeAllowedToFinish())
            {
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, service.GetNonDocumentedTitle()), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            if (service.UpToDateState == ServiceStateTypeEnum.Terminated || service.UpToDateState == ServiceStateTypeEnum.Finished)
            {
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("BarcodeRead_Notification_UnexistingService")), "DEFAULT", true);
                return "";
            }

            // Compatibility is judged against the first detail's service type, so the list must
            // already hold a detail that has a Service.
            var serviceType = multipleDetails.First().Service.ServiceType;
            if (!service.IsServiceTypeCompatible(serviceType))
            {
                string message = TextSource.GetText(serviceType == ServiceTypeEnum.Delivery || serviceType == ServiceTypeEnum.Return ?
                    "ServiceDetailsController_Notification_PendingDeliveries" : "ServiceDetailsController_Notification_PendingPickings");

                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, message), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            // The fiscal-id check compares the scanned service with the services currently in the
            // list.
            List<ServiceEntity> allSelectedServices = allServices.GetServices(multipleDetails.Select(s => s.Service.Number).ToList());

            if (!CheckCustomerFiscalID(service, allSelectedServices))
            {
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("MainController_MsgBoxDifferentVAT")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                return "";
            }

            // A repeated scan of a listed service only updates its volumes. It gets the neutral
            // feedback sound instead of the success sound.
            var servicePresentation = multipleDetails.FirstOrDefault(s => s.Service.Number == serviceNumber);
            if (servicePresentation != null)
            {
                await UpdateVolumesAsync(barcode, multipleDetails, service);
                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_RepeatedBarcode")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Feedback);
            }
            else
            {
                // The four checks below compare the new service only with the first listed
                // service, re-read from AllServices.
                ServiceEntity previousService = await allServices.GetServiceAsync(multipleDetails.First().Service.Number);

                bool hasSameDocumentCapture = await CheckDocumentCapture(service, previousService);
                if (!hasSameDocumentCapture)
                {
                    string captureErrorMessage = previousService.IsDeliveryType() ? TextSource.GetText("MainController_MsgBoxDeliveryWithCap") : TextSource.GetText("MainController_MsgBoxPickingWithCap");
                    await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, captureErrorMessage), "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return "";
                }

                bool hasSameAssistant = await CheckAssistantAsync(service, previousService);
                if (!hasSameAssistant)
                {
                    var assistantErrorMessage = service.ServiceType == ServiceTypeEnum.Delivery ? "Message_Error_Delivery_DifferentAssistantSelected" : "Message_Error_Picking_DifferentAssistantSelected";
                    await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText(assistantErrorMessage)), "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return "";
                }

                bool allowServicesSelection = await CheckAllowMultipleServicesSelection(service, previousService, ServiceReturnTypesListService);
                if (!allowServicesSelection)
                {
                    var multipleServiceNotAllowedErrorMessage = TextSource.GetText(previousService.ServiceType == ServiceTypeEnum.Delivery ? "Message_Error_MultipleDeliveriesNotAllowed" : "Message_Error_MultiplePickingsNotAllowed");
                    await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, multipleServiceNotAllowedErrorMessage), "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return "";
                }

                bool allowMultipleServicesWithDocumentCapture = await CheckAllowMultipleServiceWithDocumentCapture(service, previousService);
                if (!allowMultipleServicesWithDocumentCapture)
                {
                    var captureAndReturnErrorMessage = previousService.IsDeliveryType() ? TextSource.GetText("MainController_MsgBoxDeliveryWithCapAndReturn") : TextSource.GetText("MainController_MsgBoxPickingWithCapAndReturn");
                    await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, captureAndReturnErrorMessage), "DEFAULT", true);
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return "";
                }

                // Built with the execution's own Mode rather than an argument. The barcode is
                // passed as "" and assigned just after.
                var presentation = await GetDetailsPresentationAsync(multipleDetails, service.Number, CurrentExecution.Instance.Execution.Mode, pickType, pointCorners, states, "");
                presentation.ServiceBarcode = barcode;
                presentation.PickType = pickType;

                multipleDetails.Add(presentation);

                // After the detail is added, its pick type becomes FromServices, the same value
                // recorded in the execution below, so the pickType argument does not persist on
                // the detail.
                presentation.PickType = ServicePickTypeEnum.FromServices;

                await UpdateVolumesAsync(barcode, multipleDetails, service);
                await CurrentExecution.Instance.AddServiceExecutionAsync(service.Number, ServicePickTypeEnum.FromServices, pointCornerStates, pointCorners, new[] { barcode });

                await NotificationService.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")), "DEFAULT", true);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
            }
            return serviceNumber;
        }

        /// <summary>
        /// Callers add the service's detail before calling this. For non-documented services, the
        /// volume number taken from the barcode is added unless a volume with that number is
        /// already listed; a barcode with no volume part always adds one. Convert.ToInt32 throws on
        /// a volume part that is not numeric.
        /// </summary>
        private async Task UpdateVolumesAsync(string barcode, IList<IDetailsPresentation> multipleDetails, ServiceEntity service)
        {
            var presentation = multipleDetails.FirstOrDefault(s => s.Service.Number == service.Number);
            
            if (presentation.IsNonDocumented)
            {
                string volumeNumber = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
                if (volumeNumber.IsNullOrEmpty() || (!volumeNumber.IsNullOrEmpty() && !presentation.NonDocumentedVolumes.Any(v => v.Number == Convert.ToInt32(volumeNumber))))
                {
                    presentation.AddNonDocumentedVolume(service, barcode);
                }

                presentation.UpdateNonDocumentedVolumes(presentation.NonDocumentedVolumes.Count, TextSource);
            }
            else
            {
                await multipleDetails.ToggleVolumeAsync(service.Number, barcode, CurrentExecution.Instance.Execution.Mode);
            }
        }

        /// <summary>
        /// When the list already holds this service, its picked volume ids, pick type and barcode
        /// are carried into the new detail. Otherwise the detail starts with no picked volumes,
        /// FromServices and the given barcode. Non-documented services start unselected; all others
        /// start selected.
        /// </summary>
        private async Task<IDetailsPresentation> GetOfflineDetailsPresentationAsync(IList<IDetailsPresentation> multipleDetails, string serviceNumber, string barcode, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            var currentDetails = multipleDetails.FirstOrDefault(s => s.Service.Number == serviceNumber);
            var pickedVolumes = currentDetails != null ? currentDetails.GetPickedVolumesIds() : new List<int>();

            var service = await (await AllServices.Instance).GetServiceAsync(serviceNumber);
            var presentation = new ObservableCollection<GroupItem<IServicePresentation>>(await service.GetDetailsPresentationAsync(textSource: TextSource, pickedVolumesIDs: pickedVolumes, pointCorners: pointCorners, states: states, returnTypes: ServiceReturnTypesListService));

            IDetailsPresentation newPresentation = MvvmCross.Mvx.IoCProvider.Resolve<IDetailsPresentation>();
            newPresentation.Presentation = presentation;
            newPresentation.Service = service;
            newPresentation.PickType = currentDetails != null ? currentDetails.PickType : ServicePickTypeEnum.FromServices;
            newPresentation.ServiceBarcode = currentDetails != null ? currentDetails.ServiceBarcode : barcode;
            newPresentation.ServiceNumber = serviceNumber;
            newPresentation.IsNonDocumented = service.IsNonDocumented();
            newPresentation.IsSelected = !service.IsNonDocumented();
            return newPresentation;
        }

        /// <summary>
        /// Only the offline builder uses multipleDetails. The online builder also queues a ServInfo
        /// request.
        /// </summary>
        private async Task<IDetailsPresentation> GetDetailsPresentationAsync(IList<IDetailsPresentation> multipleDetails, string serviceNumber, ExecutionModeEnum executionMode, ServicePickTypeEnum pickType, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, string serviceBarcode = "")
        {
            return executionMode == ExecutionModeEnum.Online ?
                await GetOnlineDetailsPresentationAsync(serviceNumber, serviceBarcode, pickType, pointCorners, states) :
                await GetOfflineDetailsPresentationAsync(multipleDetails, serviceNumber, serviceBarcode, pointCorners, states);
        }

        /// <summary>
        /// Builds the online starting state: one placeholder with no Service, an Unknown pick type,
        /// an empty presentation, and selection off. Because it is a lone entry with a null
        /// Service, SetTitles gives it the plain title.
        /// </summary>
        public async Task<IEnumerable<IDetailsPresentation>> InitializeOnlineAsync()
        {
            await base.InitializeAsync();

            IDetailsPresentation newPresentation = MvvmCross.Mvx.IoCProvider.Resolve<IDetailsPresentation>();
            newPresentation.Presentation = new ObservableCollection<GroupItem<IServicePresentation>>();
            newPresentation.Service = null;
            newPresentation.PickType = ServicePickTypeEnum.Unknown;
            newPresentation.ServiceBarcode = "";
            newPresentation.IsNonDocumented = false;
            newPresentation.IsSelected = false;

            var tmpMultipleDetails = new List<IDetailsPresentation> { newPresentation };
            SetTitles(tmpMultipleDetails, ExecutionModeEnum.Online);

            return tmpMultipleDetails;
        }

        /// <summary>
        /// The new detail is built, which also calls Synchronization and queues a ServInfo
        /// operation, before the duplicate check, so a repeated barcode costs the same lookup.
        /// </summary>
        private async Task<string> ProcessOnlineServiceBarcodeAsync(string barcode, ServicePickTypeEnum pickType, IList<IDetailsPresentation> multipleDetails, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, IEnumerable<PointCornerState> pointCornerStates)
        {
            if (!ServiceBarcodeLogic.Instance.Validate(barcode))
            {
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                await NotificationService.PublishInfoNotificationAsync(TextSource.GetText("ServiceDetails_InvalidBarcode"), NotificationModeEnum.NonBlocking);
                return "";
            }

            var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
            IDetailsPresentation newPresentation = await GetDetailsPresentationAsync(multipleDetails, serviceNumber, ExecutionModeEnum.Online, pickType, pointCorners, states, barcode);
            newPresentation.ServiceBarcode = barcode;
            newPresentation.PickType = pickType;


            // Matched on ServiceNumber rather than Service.Number, since online entries can hold a
            // null Service.
            IDetailsPresentation currentPresentation = multipleDetails.FirstOrDefault(s => s.ServiceNumber == serviceNumber);
            if (currentPresentation != null)
            {
                // The existing object is kept, so its selection and pick type survive. Its
                // barcode, number, service and presentation are taken from the fresh lookup.
                await multipleDetails.ToggleVolumeAsync(serviceNumber, barcode, ExecutionModeEnum.Online);
                currentPresentation.ServiceBarcode = newPresentation.ServiceBarcode;
                currentPresentation.ServiceNumber = newPresentation.ServiceNumber;
                currentPresentation.Service = newPresentation.Service;
                currentPresentation.Presentation = newPresentation.Presentation;

                await NotificationService.PublishInfoNotificationAsync(TextSource.GetText("Common_Notification_RepeatedBarcode"), NotificationModeEnum.NonBlocking);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Feedback);
            }
            else
            {
                var firstDetail = multipleDetails.FirstOrDefault();
                // Any first entry whose Service is null, such as the InitializeOnlineAsync
                // placeholder, is dropped before the real detail is added.
                if (firstDetail != null && firstDetail.Service == null)    //Remove the first detail
                {
                    multipleDetails.Remove(firstDetail);
                }

                multipleDetails.Add(newPresentation);
                // Online services are registered with the execution only while one is active.
                if (CurrentExecution.Instance.ExecutionActive)
                {
                    await CurrentExecution.Instance.AddServiceExecutionAsync(newPresentation.Service, pickType, pointCornerStates, pointCorners, new[] { barcode });
                }

                await NotificationService.PublishInfoNotificationAsync(TextSource.GetText("Common_Notification_BarcodeCorrect"), NotificationModeEnum.NonBlocking);
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
            }

            return serviceNumber;
        }

        /// <summary>
        /// Item1 of the sync result is the service and Item2 is the status. OK with an empty number
        /// marks the detail as empty with a "does not exist" line. OK with a number replaces the
        /// default group with the full presentation. NoAcess and WithoutConnection keep the default
        /// group with a connection message. Any other status keeps the default group with no
        /// message.
        /// </summary>
        private async Task<IDetailsPresentation> GetOnlineDetailsPresentationAsync(string serviceNumber, string serviceBarcode, ServicePickTypeEnum pickType, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            var defaultPresentation = GetOnlineDefaultPresentation(serviceNumber);
            var firstPresentation = defaultPresentation.ChildrenAsObservable.First();
            var presentationList = new ObservableCollection<GroupItem<IServicePresentation>>();
            presentationList.Add(defaultPresentation);

            var serviceInfoResult = await (await Synchronization.Instance).GetServiceAsync(serviceNumber);

            var isEmpty = false;
            switch (serviceInfoResult.Item2)
            {
                case SyncResultEnum.OK:
                    if (string.IsNullOrEmpty(serviceInfoResult.Item1.Number))
                    {
                        firstPresentation.Info2 = TextSource.GetText("ServiceDetails_Info2_ServiceDoesNotExist");
                        isEmpty = true;
                    }
                    else
                    {
                        var completeDefaultPresentation = await serviceInfoResult.Item1.GetDetailsPresentationAsync(isOnline: true, pickedVolumesIDs: new List<int>(), textSource: TextSource, pointCorners: pointCorners, states: states, returnTypes: ServiceReturnTypesListService);
                        presentationList = new ObservableCollection<GroupItem<IServicePresentation>>(completeDefaultPresentation);
                    }
                    break;
                case SyncResultEnum.NoAcess:
                case SyncResultEnum.WithoutConnection:
                    firstPresentation.Info2 = TextSource.GetText("ServiceDetails_Info2_WithoutConnection");
                    break;
            }

            // Queued after the lookup whatever its result, including a failed connection.
            await CreateServiceInfoRequestOperationAsync(serviceNumber, serviceBarcode, pickType);

            IDetailsPresentation newPresentation = MvvmCross.Mvx.IoCProvider.Resolve<IDetailsPresentation>();
            newPresentation.Presentation = presentationList;
            newPresentation.Service = serviceInfoResult.Item1;
            newPresentation.ServiceNumber = serviceNumber;
            newPresentation.IsNonDocumented = false;
            newPresentation.IsSelected = true;
            newPresentation.IsEmpty = isEmpty;
            return newPresentation;
        }

        /// <summary>
        /// Packs the pick type as an int, the number, the barcode and the volume info parsed from
        /// that barcode. The operation's G3 code comes from the loaded operation types, and a new
        /// Guid tags each submission.
        /// </summary>
        private static async Task CreateServiceInfoRequestOperationAsync(string serviceNumber, string serviceBarcode, ServicePickTypeEnum pickType)
        {
            var model = new MobileOperationServiceInfoRequestModel
            {
                PickType = Convert.ToInt32(pickType),
                ServiceNumber = serviceNumber,
                Barcode = serviceBarcode,
                Volumes = VolumesManagementBase.GetVolumesInfo(new List<string> { serviceBarcode })
            };

            var operationsLogic = await MvvmCross.Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllOperationTypes>>().LoadAndGetInstanceAsync();
            model.G3code = operationsLogic.GetMobileOperationG3Code(OperationTypeEnum.ServInfo);

            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.ServInfo, model, System.Guid.NewGuid());
        }

        /// <summary>
        /// Produces a detail with no Service whose single item reads as "solicited". It is wrapped
        /// in a completed task; selection and the non-documented and empty flags are left at
        /// whatever the resolved instance holds.
        /// </summary>
        public Task<IDetailsPresentation> GetDownloadingOnlinePresentationAsync(string serviceNumber)
        {
            var defaultPresentation = GetOnlineDefaultPresentation(serviceNumber);
            var firstPresentation = defaultPresentation.ChildrenAsObservable.First();
            firstPresentation.Info2 = TextSource.GetText("ServiceDetails_Info2_ServiceSolicited");

            var presentationList = new ObservableCollection<GroupItem<IServicePresentation>>();
            presentationList.Add(defaultPresentation);

            IDetailsPresentation multipleDetail = MvvmCross.Mvx.IoCProvider.Resolve<IDetailsPresentation>();
            multipleDetail.Service = null;
            multipleDetail.Presentation = presentationList;
            multipleDetail.ServiceNumber = serviceNumber;

            return Task.FromResult(multipleDetail);
        }

        /// <summary>
        /// One expanded group whose only item uses the service number as both id and first line,
        /// with the default service image and a hidden group title.
        /// </summary>
        private DetailGroupItem GetOnlineDefaultPresentation(string serviceNumber)
        {
            var item1 = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
            item1.Category = ServiceEntityExtensions.GetMainDetailCategory(true);
            item1.Info1 = serviceNumber;
            item1.Id = serviceNumber;
            item1.ImageId = ServiceLogicBaseClass.ServiceCodeDefaultValue;

            var groupItem = new DetailGroupItem(GROUPID_FIRST, GROUPID_FIRST, new List<IServicePresentation> { item1 }, false);
            groupItem.IsTitleVisible = false;
            groupItem.IsExpanded = true;
            groupItem.IsInitiallyExpanded = true;
            return groupItem;
        }
    }
}
