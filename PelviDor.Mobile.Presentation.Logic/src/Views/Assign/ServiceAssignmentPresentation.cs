/*
 * Runs a barcode-driven screen that gathers service assignments of one type, shows per-type
 * counters and submits the gathered work. InitializeAsync resets state and may log the last user
 * back in and restore saved data. It then builds the visible list from the shared
 * ServiceAssignmentList singleton, creates one presentation object per related assignment type,
 * recomputes the counters and replays any barcodes passed in as JSON. Each barcode either becomes
 * a franchise choice or goes to a processor from ServiceBarcodeProcessorFactory. A
 * NotificationProcessBarcodeCompleteMessage on this context saves the list to a JSON file.
 * Assignments, DefaultFranchise, AnyFranchiseOptionSelected and IsInFranchiseSelectionMode carry
 * state between these calls, and a static AsyncLock orders file access across instances.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.PhoneCall;

using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Device.Core;

using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using PelviDor.Mobile.Libraries.Utilities;
using Nito.AsyncEx;
using System.Collections.ObjectModel;
using System;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class ServiceAssignmentPresentation : PresentationBase, IBarcodeReaderPresentation
    {
        /// <summary>
        /// Static, so every instance shares it; it serializes reading, writing and deleting the
        /// presentation JSON file, while the ServiceAssignmentList persistence calls run outside
        /// it.
        /// </summary>
        private static readonly AsyncLock _persistenceLock = new AsyncLock();

        private IAsyncLoadableFactory<IPathManager> _pathManagerFactory;

        /// <summary>
        /// Resolved from the IoC container on first use and cached in the field; the properties
        /// below resolve again on every access instead.
        /// </summary>
        private IAsyncLoadableFactory<IPathManager> PathManagerFactory
        {
            get
            {
                return _pathManagerFactory ?? (_pathManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IPathManager>>());
            }
        }

        protected IBarcodeReadFeedback BarcodeReadFeedback
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();
            }
        }

        protected IMvxJsonConverter JsonConverter
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
            }
        }

        protected IStorageManager StorageManager
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IStorageManager>();
            }
        }

        public BarcodeReadTypeEnum BarcodeReadType { get; set; }

        /// <summary>
        /// Cleared on initialization, on every franchise change and by ClearAsync; nothing else in
        /// this class reads it.
        /// </summary>
        internal List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> Answers { get; set; }

        internal ServiceAssignmentTypeEnum ServiceAssignmentType { get; set; }
        /// <summary>
        /// Starts as the logged user's StoreID and is replaced by the franchise read from a barcode
        /// while in franchise selection mode; it filters both the rebuilt list and the set of
        /// assignments submitted.
        /// </summary>
        internal string DefaultFranchise { get; set; }
        public Dictionary<ServiceAssignmentTypeEnum, IAssignmentTypePresentation> AssignmentTypes { get; set; }
        /// <summary>
        /// Returns null before LoadAssignmentTypesAsync has filled the dictionary or when the
        /// current type is not among the loaded related types; the Can* properties below check for
        /// that null.
        /// </summary>
        public IAssignmentTypePresentation CurrentAssignmentType
        {
            get
            {
                if (AssignmentTypes.IsNullOrEmpty() || !AssignmentTypes.ContainsKey(ServiceAssignmentType))
                {
                    return null;
                }

                return AssignmentTypes[ServiceAssignmentType];
            }
        }

        /// <summary>
        /// Keys come from ServiceAssignmentList or the persisted JSON; TryAdd keeps the first entry
        /// for a key, so later inserts never overwrite an existing one.
        /// </summary>
        public ConcurrentDictionary<string, IAssignmentPresentation> Assignments { get; set; }

        public bool CanAddPhotos
        {
            get
            {
                return CurrentAssignmentType != null && CurrentAssignmentType.AssignmentTypeManager.CanAddPhotos;
            }
        }

        public bool CanDeleteAllAssignments
        {
            get
            {
                if (CurrentAssignmentType == null)
                {
                    return false;
                }

                // False on an empty list even when the manager allows deleting all, so the action
                // is only offered when there is something to delete.
                return CurrentAssignmentType.AssignmentTypeManager.CanDeleteAllAssignments && !Assignments.IsNullOrEmpty();
            }
        }

        public bool CanConfirmAllAssignments
        {
            get
            {
                if (CurrentAssignmentType == null)
                {
                    return false;
                }

                return CurrentAssignmentType.AssignmentTypeManager.CanConfirmAllAssignments && !Assignments.IsNullOrEmpty();
            }
        }

        public bool CanSelectFranchise
        {
            get
            {
                return CurrentAssignmentType != null && CurrentAssignmentType.AssignmentTypeManager.CanSelectFranchise;
            }
        }

        public bool CanUseUsualExpressions
        {
            get
            {
                return CurrentAssignmentType != null && CurrentAssignmentType.AssignmentTypeManager.CanUseUsualExpressions;
            }
        }

        /// <summary>
        /// True means no franchise filter is active; GetProcessorAsync sets it to false once a
        /// franchise has been scanned, and SetSelectedFranchiseAsync sets it back to true.
        /// </summary>
        public bool AnyFranchiseOptionSelected = true;
        /// <summary>
        /// Set by SetSelectedFranchiseAsync so that the next barcode is read as a franchise rather
        /// than as a service.
        /// </summary>
        internal bool IsInFranchiseSelectionMode;
        public string ScannerNotificationsContext { get; private set; }

        public bool CanChooseToPersistInLocalStore { get; set; }

        private SubscriptionToken _barcodeProcessedToken;

        private ServiceBarcodeProcessorFactory _processorFactory;

        public ServiceAssignmentPresentation(string context)
            : base(context)
        {
            Answers = new List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>>();
            ServiceAssignmentType = ServiceAssignmentTypeEnum.Service;
            Assignments = new ConcurrentDictionary<string, IAssignmentPresentation>();
            AssignmentTypes = new Dictionary<ServiceAssignmentTypeEnum, IAssignmentTypePresentation>();
            // Handler runs for completion messages published on this presentation's Context; the
            // token is kept in a field for the lifetime of the instance.
            _barcodeProcessedToken = NotificationService.Subscribe<NotificationProcessBarcodeCompleteMessage>(OnBarcodeProcessedAsync, Context);
        }

        public async Task InitializeAsync(ServiceAssignmentTypeEnum assignmentType, string scannerNotificationsContext, BarcodeReadTypeEnum barcodeReadType, string barcodes = null)
        {
            var logMethod = "Initialize";

            await LogMethodEnterAsync(logMethod, $"Assignment Type: {assignmentType.ToString()}");

            try
            {
                // A new factory is created on each initialization and bound to this presentation,
                // so processors see its current state.
                _processorFactory = new ServiceBarcodeProcessorFactory(this);
                ScannerNotificationsContext = scannerNotificationsContext;
                // Franchise selection state is reset first, so a reused instance starts
                // unfiltered, on the user's own store.
                IsInFranchiseSelectionMode = false;
                AnyFranchiseOptionSelected = true;
                Answers.Clear();
                await base.InitializeAsync();

                BarcodeReadType = barcodeReadType;
                ServiceAssignmentType = assignmentType;
                // Cleared before the optional restore below; the restored entries are added first
                // and therefore win over same-keyed entries rebuilt in
                // InitializeAssignmentsListAsync.
                Assignments.Clear();
                bool loadFromPersistedInfo = false;

                await LogMethodPointAsync(logMethod, $"User logged in: {LoggedUser.UserLoggedIn}");
                if (!LoggedUser.UserLoggedIn)
                {
                    // Only reached when nobody is logged in; persisted data is restored only when
                    // this automatic login succeeds.
                    var loginSuccess = await LoggedUser.TryLoginLastUserAsync(GeneralConfiguration, ProfileParametersListFactory);
                    await LogMethodPointAsync(logMethod, $"Try login sucess: {loginSuccess}");
                    if (loginSuccess)
                    {
                        // se pudo hacer login automático.. y además hay persistencia para cargar..
                        await LoadPersistedAssignmentsAsync();
                        loadFromPersistedInfo = true;
                    }
                }

                DefaultFranchise = LoggedUser.User.StoreID;

                var assignmentTypeManager = AssignmentTypeFactory.GetAssignmetType(assignmentType);

                await assignmentTypeManager.LoadAsync(DefaultFranchise, true);

                var hasPreviousAssignments = await InitializeAssignmentsListAsync(assignmentTypeManager);

                await LogMethodPointAsync(logMethod, "LoadAssignmentTypesAsync");
                await LoadAssignmentTypesAsync(assignmentTypeManager);

                await LogMethodPointAsync(logMethod, "SetTotalsInfo");
                // Counters are zeroed only when nothing was restored and no earlier Service
                // assignments were found.
                SetTotalsInfo(!loadFromPersistedInfo && !hasPreviousAssignments);

                if (!barcodes.IsNullOrEmpty())
                {
                    await LogMethodPointAsync(logMethod, "Load barcodes");
                    // The JSON is an object mapping each barcode to its pick type; each pair is
                    // replayed through ProcessBarcodeAsync exactly as a scan would be.
                    var barcodesPickTypes = JsonConverter.DeserializeObject<Dictionary<string, ServicePickTypeEnum>>(barcodes);

                    foreach (var barcodeData in barcodesPickTypes)
                    {
                        await ProcessBarcodeAsync(barcodeData.Key, barcodeData.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown; any state already changed in the steps above stays as it
                // was at the failure.
                await LogMethodErrorAsync(logMethod, ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the visible list from the singleton, taking only entries whose operation is
        /// Service and, when franchise filtering applies, only those of DefaultFranchise. Order
        /// counts only the entries added, so with three entries where the second is skipped, the
        /// orders are 0 and 1. Returns true when at least one entry was added.
        /// </summary>
        private async Task<bool> InitializeAssignmentsListAsync(IAssignmentType assignmentTypeManager)
        {
            bool hasPreviousAssignments = false;
            int order = 0;

            foreach (var previousAssignment in ServiceAssignmentList.Instance.Assignments)
            {
                if (previousAssignment.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Service)
                {
                    // si el tipo de assignment se filtra por la franquicia del usuario logado, 
                    // y la opción de "cualquier franquicia" está desactivada y
                    // la franquicia del assignemnt restaurado de BBDD no coincide con la franquicia seleccionada: skip... 
                    if (MustFilterBySelectedFranchise(assignmentTypeManager)
                        && DefaultFranchise != previousAssignment.Value.Franchise)
                    {
                        continue;
                    }

                    var assignmentImageId = await assignmentTypeManager.GetImageIdAsync(previousAssignment.Value.ServiceNumber);

                    Assignments.TryAdd(previousAssignment.Key, new AssignmentPresentation(assignmentTypeManager.AssignmentType)
                    {
                        AddedService = true,
                        LoadedFromPreviousAssignment = true,
                        Barcode = (previousAssignment.Value.Barcodes.SafeCount() > 0) ? previousAssignment.Value.Barcodes.First() : "",
                        IsSelected = false,
                        Order = order,
                        ServiceNumber = previousAssignment.Value.ServiceNumber,
                        ShowVolumeInfo = true,
                        VolumesRead = previousAssignment.Value.AssignedVolumes,
                        VolumesTotal = previousAssignment.Value.TotalVolumes,
                        Franchise = previousAssignment.Value.Franchise,
                        FranchiseFormatted = assignmentTypeManager.GetFranchiseDescription(previousAssignment.Value.Franchise),
                        ShowFranchise = assignmentTypeManager.ShowFranchise,
                        ImageId = Common.Constants.AssignmentsImageMapping.ContainsKey(assignmentImageId) ? Common.Constants.AssignmentsImageMapping[assignmentImageId] : "",
                    });

                    order++;
                    hasPreviousAssignments = true;
                }
            }

            return hasPreviousAssignments;
        }

        /// <summary>
        /// Each number is deleted through the manager first and then dropped from the view; numbers
        /// absent from Assignments are ignored by TryRemove. Counters are recomputed, not zeroed.
        /// </summary>
        public async Task DeleteSelectedAssignmentsAsync(IEnumerable<string> deletedAssignmentsNumbers)
        {
            foreach (var assignmentNumber in deletedAssignmentsNumbers)
            {
                await CurrentAssignmentType.AssignmentTypeManager.DeleteAssignmentAsync(assignmentNumber);
                IAssignmentPresentation removedAssignment;
                Assignments.TryRemove(assignmentNumber, out removedAssignment);
            }

            SetTotalsInfo(false);
        }

        /// <summary>
        /// ClearAsync also removes both persisted files, so nothing is restored after this;
        /// counters are zeroed.
        /// </summary>
        public async Task DeleteAllAssignmentsAsync()
        {
            await CurrentAssignmentType.AssignmentTypeManager.DeleteAllAssignmentsAsync();
            await ClearAsync();
            SetTotalsInfo(true);
        }

        /// <summary>
        /// Does nothing when the type is unchanged; otherwise the type is set before ReloadAsync,
        /// so CurrentAssignmentType already points at the new type while it runs.
        /// </summary>
        public async Task ChangeAssignmentTypeAsync(ServiceAssignmentTypeEnum assignmentType)
        {
            if (assignmentType == ServiceAssignmentType)
            {
                return;
            }

            ServiceAssignmentType = assignmentType;

            await ReloadAsync(assignmentType, true);
        }

        /// <summary>
        /// Clears the view and the persisted files, then rebuilds the list. Without resetValues the
        /// current presentation's manager is reused, which is how franchise changes refilter the
        /// list. With it, a manager for the given type is taken from the factory and loaded for
        /// DefaultFranchise. AssignmentTypes is not rebuilt here.
        /// </summary>
        private async Task ReloadAsync(ServiceAssignmentTypeEnum assignmentType, bool resetValues = false)
        {
            await ClearAsync();
            IAssignmentType assignmentTypeManager = CurrentAssignmentType.AssignmentTypeManager;

            if (resetValues)
            {
                assignmentTypeManager = AssignmentTypeFactory.GetAssignmetType(assignmentType);
                await assignmentTypeManager.LoadAsync(DefaultFranchise, true);
            }

            var hasPreviousAssignments = await InitializeAssignmentsListAsync(assignmentTypeManager);

            SetTotalsInfo(!hasPreviousAssignments);
        }

        /// <summary>
        /// A null processor means the barcode was used as a franchise choice, so there is nothing
        /// left to process.
        /// </summary>
        public async Task ProcessBarcodeAsync(string barcode, ServicePickTypeEnum pickType)
        {
            var processor = await GetProcessorAsync(barcode, pickType);
            if (processor == null)
            {
                return;
            }

            await processor.ProcessAsync(ServiceAssignmentType, barcode, pickType);
        }

        /// <summary>
        /// Copies the concurrent dictionary into a plain snapshot before persisting, so changes
        /// made while serializing do not reach the saved file. A non-empty plate from the message
        /// then becomes every type's LicensePlate, with manual input turned off.
        /// </summary>
        public async Task OnBarcodeProcessedAsync(NotificationProcessBarcodeCompleteMessage msg)
        {
            await PersistAssignmentsAsync(new Dictionary<string, IAssignmentPresentation>(Assignments));

            if (!msg.CurrentBarcodeLicensePlate.IsNullOrEmpty())
            {
                foreach (var assignmentTypePresentation in AssignmentTypes.Values)
                {
                    assignmentTypePresentation.LicensePlate = msg.CurrentBarcodeLicensePlate;
                    assignmentTypePresentation.LicensePlateManualInput = false;
                }
            }
        }

        /// <summary>
        /// In franchise selection mode the barcode is turned into a franchise instead of being
        /// processed. The mode is left, filtering is switched on, the subtitle is updated after the
        /// new values are set, a success sound plays and the list is reloaded for the new
        /// franchise, and then the change is published. Null is returned so callers stop. Otherwise
        /// the factory picks a processor for the current type and filter state.
        /// </summary>
        private async Task<ServiceBarcodeProcessorBase> GetProcessorAsync(string barcode, ServicePickTypeEnum pickType)
        {
            if (CanSelectFranchise && IsInFranchiseSelectionMode)
            {
                var franchiseObtained = ServiceBarcodeLogic.Instance.GetFranchise(barcode, ServiceAssignmentType);

                AnyFranchiseOptionSelected = false;
                IsInFranchiseSelectionMode = false;
                Answers.Clear();
                DefaultFranchise = franchiseObtained;
                UpdateFrachinseSelectionTitle(CurrentAssignmentType);

                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                await ReloadAsync(ServiceAssignmentType);

                await NotificationService.PublishAsync(new NotificationDefaultFranchiseChangedMessage(this));
                return null;
            }

            return _processorFactory.GetBarcodeProcessor(ServiceAssignmentType, CurrentAssignmentType.AssignmentTypeManager, AnyFranchiseOptionSelected);
        }

        /// <summary>
        /// In franchise selection mode calling this consumes the barcode as a franchise choice and
        /// returns false, the same side effect as a scan.
        /// </summary>
        public async Task<bool> CheckFranchiseQuestionExistsAsync(string barcode, ServicePickTypeEnum pickType)
        {
            var processor = await GetProcessorAsync(barcode, pickType);
            if (processor == null)
            {
                return false;
            }

            return await processor.MustAskForFranchiseAsync(barcode);
        }

        public override async Task<bool> CanSubmitAsync(params object[] parameters)
        {
            // Checks the whole singleton list, not the filtered view: any Service-operation entry
            // allows submission.
            var canSubmit = ServiceAssignmentList.Instance.Assignments.Values.SafeAny(s => s.AssingmentOperation == ServiceAssignmentOperationEnum.Service);

            // es necesario validar que los servicios no puedan ser enviados si es modo check service y no se ha hecho delivery/pickup
            if (CurrentAssignmentType.AssignmentTypeManager.MustValidateChangesOnSubmit)
            {
                // The non-short-circuit & means HasChangesAsync is awaited even when canSubmit is
                // already false.
                canSubmit = canSubmit & await CurrentAssignmentType.AssignmentTypeManager.HasChangesAsync(ServiceAssignmentList.Instance.Assignments);
            }

            if (!canSubmit)
            {
                await NotificationService.PublishAsync(new NotificationUnableToSubmitMessage(this, TextSource.GetText("Common_UnableToSubmit")));
            }

            return canSubmit;
        }

        /// <summary>
        /// Missing photo files stop the submission with an error result. Otherwise notes are copied
        /// into every singleton entry, the local persistence choice is applied, and the subset to
        /// send is chosen. The anomaly dictionary comes from the first parameter, or null when it
        /// is absent or of another type.
        /// </summary>
        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            if (await ServiceAssignmentList.Instance.CheckForMissingPhotoFilesAsync())
            {
                await PublishSubmitMessageAsync(SubmitResultEnum.ErrorMissingFiles, "");
            }
            else
            {
                foreach (var assignment in ServiceAssignmentList.Instance.Assignments)
                {
                    // hay que actualizar las notas con el editText final, por si se han hecho cambios tras la última adición de assignment...
                    assignment.Value.Notes = CurrentAssignmentType.Notes;
                }

                // SETEAR PERSISTENCIA A LOCAL
                await CurrentAssignmentType.AssignmentTypeManager.SetLocalStorePersistenceAsync(CurrentAssignmentType.PersistInLocalStore);

                var finishedAssignments = new Dictionary<string, ServiceAssignment>();

                // check if only a franchise will be submitted
                if (MustFilterBySelectedFranchise(CurrentAssignmentType.AssignmentTypeManager))
                {
                    finishedAssignments = ServiceAssignmentList.Instance.Assignments.Where(a => a.Value.Franchise == DefaultFranchise).ToDictionary(k => k.Key, v => v.Value);
                }
                else
                {
                    finishedAssignments = ServiceAssignmentList.Instance.Assignments;
                }

                // PROCESAR ASSIGNMENTS
                await CurrentAssignmentType.AssignmentTypeManager.ProcessAssignmentsAsync(finishedAssignments,
                                                                                     ServiceAssignmentList.Instance.Photos,
                                                                                     CurrentAssignmentType.SelectedAssignmentOperation,
                                                                                     parameters.Length > 0 ? parameters[0] as Dictionary<string, AnomalyItemOutput> : null);
                // Equal counts mean the whole list was sent, either because no franchise filter
                // applied or because every entry matched it; only then is FinishAssignmentsAsync
                // called and a result published.
                if (finishedAssignments.Count == ServiceAssignmentList.Instance.Assignments.Count)
                {
                    await CurrentAssignmentType.AssignmentTypeManager.FinishAssignmentsAsync();
                    // The result depends only on the manager's MustFinishServiceAssignments flag.
                    var submitResult = CurrentAssignmentType.AssignmentTypeManager.MustFinishServiceAssignments ? SubmitResultEnum.SuccessWithMissingServices : SubmitResultEnum.Success;
                    await PublishSubmitMessageAsync(submitResult);

                    if (submitResult == SubmitResultEnum.Concluded)
                    {
                        await ServiceAssignmentList.Instance.ClearAsync();
                        await ClearAsync();
                    }
                }
                else
                {
                    // se remueven de la lista los enviados
                    foreach (var assignment in finishedAssignments)
                    {
                        IAssignmentPresentation removedAssignment;
                        Assignments.TryRemove(assignment.Key, out removedAssignment);
                        ServiceAssignmentList.Instance.Assignments.Remove(assignment.Key);
                    }

                    SetTotalsInfo(false);
                }
            }
        }

        /// <summary>
        /// Empties only this presentation's in-memory collections and the persisted files; entries
        /// in ServiceAssignmentList memory are left in place unless the caller clears them.
        /// </summary>
        private Task ClearAsync()
        {
            Answers.Clear();
            Assignments.Clear();
            return DeletePersistedAssignmentsAsync();
        }

        /// <summary>
        /// Works as a toggle. With no filter active it enters selection mode and prompts, and the
        /// next barcode finishes the choice in GetProcessorAsync. With a filter active it goes back
        /// to the user's store without a filter, reloads the list and publishes the change.
        /// </summary>
        public async Task SetSelectedFranchiseAsync()
        {
            if (AnyFranchiseOptionSelected)
            {
                IsInFranchiseSelectionMode = true;
                await PublishMessageAsync(TextSource.GetText("ServiceAssignmentView_MsgBoxSelectFranchise_Text"));
            }
            else
            {
                DefaultFranchise = LoggedUser.User.StoreID;
                AnyFranchiseOptionSelected = true;
                Answers.Clear();
                UpdateFrachinseSelectionTitle(CurrentAssignmentType);
                await ReloadAsync(ServiceAssignmentType);

                await NotificationService.PublishAsync(new NotificationDefaultFranchiseChangedMessage(this));
            }
        }

        /// <summary>
        /// Fills the text counters of every type presentation from the same Assignments set.
        /// resetValues zeroes most numbers; the complete-services numerator, the undocumented count
        /// and the question mark are still computed.
        /// </summary>
        public void SetTotalsInfo(bool resetValues)
        {
            foreach (var assignmentTypePresentation in AssignmentTypes)
            {
                // casos particulares... 
                if (assignmentTypePresentation.Value.AssignmentTypeManager.ShowsCompleteServicesCounter)
                {
                    // Counts entries added this session or already complete; for example, 5
                    // entries where 3 came from earlier assignments and 1 of those is complete
                    // gives 3, shown as "3/5", or "3/0" when reset.
                    var totalAssignmentsCount = Assignments.Values.Count(v => !v.LoadedFromPreviousAssignment || v.IsComplete);
                    var totalAssignmentsCountCounter = resetValues ? 0 : Assignments.Values.Count();
                    assignmentTypePresentation.Value.NewServicesInfo = TextSource.GetText("ServiceAssignmentView_AdvancedList_TotalServices").SafeFormatTemplate($"{totalAssignmentsCount}/{totalAssignmentsCountCounter}");
                }
                else
                {
                    var totalAssignmentsCount = resetValues ? 0 : Assignments.Values.Count(s => s.AddedService);
                    assignmentTypePresentation.Value.NewServicesInfo = TextSource.GetText("ServiceAssignmentView_AdvancedList_TotalServices").SafeFormatTemplate(totalAssignmentsCount);
                }

                // casos particulares... 
                if (!assignmentTypePresentation.Value.AssignmentTypeManager.HandlesVolumes)
                {
                    assignmentTypePresentation.Value.VolumesInfo = "";
                }
                else
                {
                    // Read volumes sum over added entries; totals sum only positive VolumesTotal
                    // values. Reads 2 and 3 with totals 4 and -1 give "5/4?", because any total of
                    // -1 appends the question mark.
                    var assignedAssignmentsVolumesCount = resetValues ? 0 : Assignments.Values.Where(s => s.AddedService).Sum(v => v.VolumesRead);
                    var totalAssignmentsVolumesCount = resetValues ? 0 : Assignments.Values.Where(s => s.AddedService && s.VolumesTotal > 0).Sum(v => v.VolumesTotal);
                    var questionMark = Assignments.Values.Where(s => s.AddedService).Any(v => v.VolumesTotal == -1) ? "?" : "";
                    var volumesInfo = assignmentTypePresentation.Value.AssignmentTypeManager.ShowsTotalVolumes ? $"{assignedAssignmentsVolumesCount}/{totalAssignmentsVolumesCount}{questionMark}" : $"{assignedAssignmentsVolumesCount}";
                    assignmentTypePresentation.Value.VolumesInfo = TextSource.GetText("ServiceAssignmentView_AdvancedList_TotalVolumes").SafeFormatTemplate(volumesInfo);
                }

                // casos particulares...
                if (assignmentTypePresentation.Value.AssignmentTypeManager.HandlesNonDocumentedServices)
                {
                    // Entries rebuilt by InitializeAssignmentsListAsync are always marked
                    // AddedService, so only entries added another way show up here.
                    var notDocumentedCount = Assignments.Count(s => !s.Value.AddedService);
                    assignmentTypePresentation.Value.NotDocumentedInfo = TextSource.GetText("ServiceAssignmentView_AdvancedList_TotalUndocumented").SafeFormatTemplate(notDocumentedCount);
                }

                assignmentTypePresentation.Value.BarcodeLabel = assignmentTypePresentation.Value.AssignmentTypeManager.BarcodeLabel;
            }
        }

        /// <summary>
        /// Replaces AssignmentTypes with a fresh dictionary holding one presentation for each
        /// related type. Each type's manager is taken from the factory again and loaded with an
        /// empty franchise; the flag is true only for the current type's own entry.
        /// </summary>
        private async Task LoadAssignmentTypesAsync(IAssignmentType currentAssignmentTypeManager)
        {
            var assignmentTypes = new List<ServiceAssignmentTypeEnum>();
            foreach (var assignmentType in currentAssignmentTypeManager.RelatedAssignmentTypes)
            {
                assignmentTypes.Add(assignmentType);
            }

            AssignmentTypes = new Dictionary<ServiceAssignmentTypeEnum, IAssignmentTypePresentation>();
            foreach (var assignmentType in assignmentTypes)
            {
                var assignmentTypeManager = AssignmentTypeFactory.GetAssignmetType(assignmentType);

                // The manager passed in is not stored, so the current type's presentation holds
                // the manager loaded here.
                await assignmentTypeManager.LoadAsync("", assignmentType == currentAssignmentTypeManager.AssignmentType);

                var assignPresentation = Mvx.IoCProvider.Resolve<IAssignmentTypePresentation>();
                assignPresentation.AssignmentTypeManager = assignmentTypeManager;
                assignPresentation.Title = assignmentType.GetStringVal();
                assignPresentation.SubTitle = "";
                assignPresentation.Notes = "";
                assignPresentation.AssignmentType = assignmentType;
                assignPresentation.CanAddNotes = assignmentTypeManager.CanAddNotes;
                assignPresentation.CanAddReason = assignmentTypeManager.CanAddReason;
                assignPresentation.CanSubmit = assignmentTypeManager.CanSubmit;
                assignPresentation.HasAssignmentsList = assignmentTypeManager.HasAssignmentsList;
                assignPresentation.ShowPersistInLocalStore = assignmentTypeManager.CanChooseIfLocalPersistenceIsUsed;
                assignPresentation.PersistInLocalStore = await assignmentTypeManager.GetPersistsAssignmentsInLocalStoreAsync();
                assignPresentation.PersistInLocalStoreDescription = assignmentTypeManager.CanChooseIfLocalPersistenceIsUsedDescription;
                assignPresentation.ShowAssignmentOperations = assignmentTypeManager.MustPickOperation;
                assignPresentation.AssignmentOperations = new ObservableCollection<AssignmentOperation>(assignmentTypeManager.AvailableOperations);
                // Left null so an operation has to be picked before it is used at submit time.
                assignPresentation.SelectedAssignmentOperation = null;
                assignPresentation.CanAddLicensePlate = assignmentTypeManager.CanAddLicensePlate;
                assignPresentation.LicensePlate = assignmentTypeManager.LicensePlate;

                // Only types that allow franchise selection get a subtitle; the others keep the
                // empty one set above.
                if (assignmentTypeManager.CanSelectFranchise)
                {
                    UpdateFrachinseSelectionTitle(assignPresentation);
                }

                // When the related types contain a duplicate, the first presentation is kept and
                // later ones are dropped, although their managers were still loaded.
                if (!AssignmentTypes.ContainsKey(assignPresentation.AssignmentType))
                {
                    AssignmentTypes.Add(assignPresentation.AssignmentType, assignPresentation);
                }
            }
        }

        /// <summary>
        /// Subtitle text comes from the manager, given the filter flag and DefaultFranchise, so it
        /// has to be called after either of them changes.
        /// </summary>
        private void UpdateFrachinseSelectionTitle(IAssignmentTypePresentation assignPresentation)
        {
            assignPresentation.SubTitle = assignPresentation.AssignmentTypeManager.GetFranchisePickDescription(AnyFranchiseOptionSelected, DefaultFranchise);
        }

        /// <summary>
        /// Loads the path manager on each call and points to assignmentsPresentation.json in its
        /// assignments location.
        /// </summary>
        private async Task<string> GetPresentationPathAsync()
        {
            var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
            return StorageManager.PathCombine(pathManager.GetAssignmentsLocation(), "assignmentsPresentation.json");
        }

        /// <summary>
        /// Equalizes volumes in the singleton list only; the view and the counters are not
        /// refreshed here.
        /// </summary>
        public Task ConfirmAllAssignmentsAsync()
        {
            ServiceAssignmentList.Instance.EqualizeAllVolumes(ServicePickTypeEnum.ConfirmAll);
            return Task.FromResult(true);
        }

        /// <summary>
        /// A filter applies only when the manager filters by franchise and a specific franchise has
        /// been chosen.
        /// </summary>
        private bool MustFilterBySelectedFranchise(IAssignmentType assignmentTypeManager)
        {
            return assignmentTypeManager.FilterByFranchise && !AnyFranchiseOptionSelected;
        }

        private async Task PersistAssignmentsAsync(Dictionary<string, IAssignmentPresentation> assignments)
        {
            // The lock covers serialization, path lookup and the overwrite, so concurrent saves
            // write whole files one after another; the singleton then persists itself after the
            // lock is released.
            using (await _persistenceLock.LockAsync())
            {
                // Serialization runs on the thread pool to keep it off the calling thread.
                var serializedPresentation = await Task.Run(() => JsonConverter.SerializeObject(assignments));
                await StorageManager.WriteFileAsync(StorageLocation.Folder, StorageMode.Overwrite, await GetPresentationPathAsync(), serializedPresentation);
            }

            await ServiceAssignmentList.Instance.PersistAsync();
        }

        /// <summary>
        /// Reads the file under the lock and adds its entries, deserialized as the concrete
        /// AssignmentPresentation type, without replacing existing keys. It then loads the
        /// singleton's own persisted list. When that list has entries, the current type becomes the
        /// type of the first one enumerated.
        /// </summary>
        private async Task LoadPersistedAssignmentsAsync()
        {
            var serializedPresentation = "";
            using (await _persistenceLock.LockAsync())
            {
                serializedPresentation = await StorageManager.TryReadTextFileAsync(StorageLocation.Folder, await GetPresentationPathAsync());
            }

            // An empty or missing file leaves Assignments untouched, but the singleton is still
            // loaded.
            if (!string.IsNullOrEmpty(serializedPresentation))
            {
                var tmpAssignments = JsonConverter.DeserializeObject<Dictionary<string, AssignmentPresentation>>(serializedPresentation);
                foreach (var assignment in tmpAssignments)
                {
                    Assignments.TryAdd(assignment.Key, assignment.Value);
                }
            }

            await ServiceAssignmentList.Instance.LoadPersistedAsync();

            if (ServiceAssignmentList.Instance.Assignments.Count > 0)
            {
                ServiceAssignmentType = ServiceAssignmentList.Instance.Assignments.First().Value.AssignmentType;
            }
        }

        /// <summary>
        /// Deletes the singleton's persisted data first, outside the lock, then the presentation
        /// file under the lock, only if it exists, so a missing file is not an error.
        /// </summary>
        private async Task DeletePersistedAssignmentsAsync()
        {
            await ServiceAssignmentList.Instance.DeletePersistenceAsync();

            using (await _persistenceLock.LockAsync())
            {
                var presentationPath = await GetPresentationPathAsync();
                if (await StorageManager.FileExistsAsync(StorageLocation.Folder, presentationPath))
                {
                    await StorageManager.DeleteFileAsync(StorageLocation.Folder, presentationPath);
                }
            }
        }
    }
}
