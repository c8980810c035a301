/*
 * Handles one scanned service barcode from scan to completion for an assignment screen, and
 * subclasses supply the franchise rule through the abstract MustAskForFranchise. ProcessAsync
 * turns the barcode into a service number, checks the service type and whether the service can
 * still be assigned, then works out which franchise it goes to. That choice reuses a memorized
 * answer, asks the user through a notification, or falls back to the default franchise.
 * FinishBarcodeProcessAsync then updates the shared Assignments dictionary and
 * ServiceAssignmentList and always ends by publishing a completion message. State flows through
 * QuestionParams, _pickType and the shared BarcodeProcessorParameters, so each step relies on the
 * earlier steps of the same scan having set them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using static PelviDor.Mobile.Presentation.Logic.Common.Constants;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors;
using PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using MvvmCross;
using JalvaNex.Plugins.Device;
using System;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using System.Collections.Concurrent;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{

    internal abstract class ServiceBarcodeProcessorBase
    {
        #region Variables

        /// <summary>
        /// Set on every ProcessAsync call and read later by RejectFranchiseAsync,
        /// ProcessExistingServiceAsync and ProcessNewServiceAsync, so those methods record the pick
        /// type of the most recent scan.
        /// </summary>
        ServicePickTypeEnum _pickType; // will be assigned by the iterface/view to insert the service in the db with the correct picktype.

        /// <summary>
        /// Resolved on first use by LoggedUser and then reused, unlike the other service
        /// properties.
        /// </summary>
        ILoggedUser _loggedUser;
        BarcodeProcessorParameters _processorParameters;

        #endregion

        #region Services

        /// <summary>
        /// Each of these service properties resolves from the MvvmCross container on every access,
        /// so nothing is cached and registration must exist before first use.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback {

            get { return Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>(); }
        }
        public INotificationService NotificationManager {

            get { return Mvx.IoCProvider.Resolve<INotificationService>(); }
        }

        public ITextLanguageBinder TextSource {

            get { return Mvx.IoCProvider.Resolve<ITextLanguageBinder>(); }
        }

        protected IDevice Device {

            get { return Mvx.IoCProvider.Resolve<IDevice>(); }
        }
        protected IBarcodeReader BarcodeReader {

            get { return Mvx.IoCProvider.Resolve<IBarcodeReader>(); }
        }

        protected ILoggedUser LoggedUser {
            get
            {
                if (_loggedUser == null)
                {
                    _loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>();
                }
                return _loggedUser;
            }
        }

        #endregion

        #region Assignment Params
        protected bool MemorizePreviousAnswers { get; set; }

        protected FranchiseQuestionParams QuestionParams { get; set; }
        #endregion

        #region Abstract methods
        /// <summary>
        /// Subclass rule that decides whether a franchise question is needed at all; the
        /// memorized-answer and default-franchise shortcuts in the other overload apply only when
        /// this returns true.
        /// </summary>
        protected abstract bool MustAskForFranchise(FranchiseQuestionParams questionParams);
        #endregion

        #region Constructor

        /// <summary>
        /// Holds the shared parameters by reference, so every derived property below reads the
        /// current parameter object each time it is used.
        /// </summary>
        public ServiceBarcodeProcessorBase(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
        {
            _processorParameters = processorParameters;
            AssignmentTypeManager = assignmentTypeManager;
            // Starts with an empty QuestionParams so MustAskForFranchise(QuestionParams) has an
            // object to inspect even before any scan has built one.
            QuestionParams = new FranchiseQuestionParams();
        }
        #endregion

        #region BarcodeProcessorParameters

        /// <summary>
        /// Class used as a manager for the current assignment type operation
        /// </summary>
        protected IAssignmentType AssignmentTypeManager { get; private set; }

        protected string CurrentBarcode { get; set; }

        /// <summary>
        /// Type of the current assignment being managed
        /// </summary>
        protected ServiceAssignmentTypeEnum AssignmentType => AssignmentTypeManager.AssignmentType;

        /// <summary>
        /// The shared processor parameters to share amongst all assignment types
        /// </summary>
        protected BarcodeProcessorParameters ProcessorParameters => _processorParameters;

        /// <summary>
        /// Processed services keyed by service number. FinishBarcodeProcessAsync checks this first
        /// to detect a repeat scan, and new entries are added here with an increasing Order.
        /// </summary>
        protected ConcurrentDictionary<string, IAssignmentPresentation> Assignments => ProcessorParameters.Assignments;

        protected string DefaultFranchise => ProcessorParameters.DefaultFranchise;

        protected List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> Answers => ProcessorParameters.Answers;

        protected string NotificationsContext => ProcessorParameters.NotificationsContext;

        protected Action<bool> UpdateTotalsAction => ProcessorParameters.UpdateTotalsAction;

        protected string ScannerNotificationsContext => ProcessorParameters.ScannerNotificationsContext;
        protected BarcodeReadTypeEnum BarcodeReadType => ProcessorParameters.BarcodeReadType;

        protected string CurrentNotes => ProcessorParameters.CurrentNotes;

        protected bool AnyFranchiseOptionSelected => ProcessorParameters.AnyFranchiseOptionSelected;

        #endregion

        /// <summary>
        /// Subclasses can override this to false to skip the lookup that rejects services which
        /// already exist and report that they cannot be assigned.
        /// </summary>
        protected virtual bool ValidateIfServiceCanBeAssigned => true;

        /// <summary>
        /// Method called once when the barcode has been successfully read by the scanner
        /// </summary>
        public async Task ProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode, ServicePickTypeEnum pickType)
        {
            // Stored first so that overrides running later in the same scan can read the raw
            // barcode.
            CurrentBarcode = barcode;
            _pickType = pickType;

            string serviceNumber = await GetServiceNumberFromBarcodeAsync(barcode);

            await DoProcessAsync(assignmentType, barcode, serviceNumber, pickType);
        }

        protected virtual Task<string> GetServiceNumberFromBarcodeAsync(string barcode)
        {
            // Wraps the synchronous lookup in a completed task so subclasses can replace it with a
            // lookup that really is asynchronous.
            return Task.FromResult(ServiceBarcodeLogic.Instance.GetServiceNumber(barcode));
        }

        protected virtual async Task DoProcessAsync(ServiceAssignmentTypeEnum assignmentType, string barcode, string serviceNumber, ServicePickTypeEnum pickType)
        {
            // A service type that does not fit this assignment type ends the scan here with an
            // error sound and a message naming the assignment type; no completion message is
            // published on this path.
            if (!(await AssignmentTypeManager.ValidateServiceTypeAsync(serviceNumber)))
            {
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                await NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(this, string.Format(
                        TextSource.GetText("ServiceAssignmentController_InvalidServiceType"), AssignmentTypeManager.AssignmentType.GetStringVal())));
                return;
            }

            if (ValidateIfServiceCanBeAssigned)
            {
                // AllServices.Instance is itself awaited before the lookup. A null result means
                // the service is unknown locally and is let through so it can be created as new
                // later.
                ServiceEntity service = await (await AllServices.Instance).GetServiceAsync(serviceNumber);
                if (service != null && !service.CanBeAssigned())
                {
                    await NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(this, TextSource.GetText("ServiceAssignmentController_ServiceAlreadyAssigned")));
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    return;
                }
            }

            // The franchise is read from the barcode for this assignment type and passed on as the
            // barcode franchise option of any question.
            string barcodeFranchise = ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentTypeManager.AssignmentType);
            await GetAssignmentFranchiseAsync(serviceNumber, barcodeFranchise, barcode);
        }

        protected virtual async Task GetAssignmentFranchiseAsync(string serviceNumber, string barcodeFranchise, string barcode)
        {
            QuestionParams = await GetQuestionParamsAsync(serviceNumber, barcodeFranchise);
            await AskForFranchiseAsync(QuestionParams, barcode);
        }

        /// <summary>
        /// Builds the inputs for the franchise decision. A locally known service supplies its
        /// stored corrected and previous franchises. An unknown one gets empty strings, so no
        /// corrected-franchise option can appear for it.
        /// </summary>
        async Task<FranchiseQuestionParams> GetQuestionParamsAsync(string serviceNumber, string barcodeFranchise)
        {
            FranchiseQuestionParams questionParams = new FranchiseQuestionParams();
            AllServices services = await AllServices.Instance;
            if (services.Contains(serviceNumber))
            {
                ServiceEntity service = await services.GetServiceAsync(serviceNumber);
                questionParams.HasCorrectedFranchise = service.HasCorrectedFranchise();
                questionParams.ServiceNumber = service.Number;
                questionParams.NewFranchiseId = service.AssignedFranchiseID;
                questionParams.BarcodeFranchise = barcodeFranchise;
                questionParams.PreviousFranchiseId = service.PreviousFranchiseID;
                questionParams.DefaultFranchiseID = DefaultFranchise;
            }
            else
            {
                questionParams.HasCorrectedFranchise = false;
                questionParams.ServiceNumber = serviceNumber;
                questionParams.BarcodeFranchise = barcodeFranchise;
                questionParams.NewFranchiseId = "";
                questionParams.PreviousFranchiseId = "";
                questionParams.DefaultFranchiseID = DefaultFranchise;
            }
            return questionParams;
        }

        /// <summary>
        /// A corrected franchise is passed on only when the service reports one; otherwise the
        /// four-argument overload receives an empty new franchise.
        /// </summary>
        protected virtual Task AskForFranchiseAsync(FranchiseQuestionParams questionParams, string barcode)
        {
            if (questionParams.HasCorrectedFranchise)
            {
                return AskForFranchiseAsync(questionParams.ServiceNumber, questionParams.BarcodeFranchise,
                    questionParams.NewFranchiseId, barcode);
            }
            return AskForFranchiseAsync(questionParams.ServiceNumber, questionParams.BarcodeFranchise, barcode);
        }

        protected Task AskForFranchiseAsync(string serviceNumber, string barcodeFranchise, string barcode)
        {
            return AskForFranchiseAsync(serviceNumber, barcodeFranchise, "", barcode);
        }

        /// <summary>
        /// Three outcomes. A memorized answer is replayed without asking, a question is shown when
        /// required, and otherwise the service goes straight to the default franchise.
        /// </summary>
        protected async Task AskForFranchiseAsync(string serviceNumber, string barcodeFranchise, string newFranchiseId, string barcode)
        {
            bool useMemorizedAnswer = false;
            // Whether a question is needed is decided by MustAskForFranchise, which reads
            // QuestionParams rather than these arguments, so QuestionParams must already hold this
            // scan's values.
            bool result = MustAskForFranchise(barcodeFranchise, newFranchiseId, out useMemorizedAnswer);
            if (useMemorizedAnswer)
            {
                // Answers memorized by OnAskFranchiseResult store an empty FranchiseChosen for
                // Refuse. After the rejection is recorded, FinishBarcodeProcessAsync therefore
                // takes its empty-franchise path and only publishes completion.
                FranchiseAssignmentAnswer answer = Answers.GetAnswer(barcodeFranchise, newFranchiseId);
                if (answer.AnswerType == FranchiseAssignAnswerTypeEnum.Refuse)
                {
                    await RejectFranchiseAsync(serviceNumber, answer.FranchiseChosen, barcode);
                }

                await FinishBarcodeProcessAsync(answer.FranchiseChosen, serviceNumber, barcode);
            }
            else if (result)
            {
                // The default franchise is offered as the user's own franchise;
                // OnAskFranchiseResult maps a UserFranchise answer back to DefaultFranchise.
                await GetAnswerAsync(serviceNumber, barcodeFranchise, newFranchiseId, DefaultFranchise, barcode);
            }
            else
            {
                await FinishBarcodeProcessAsync(DefaultFranchise, serviceNumber, barcode);
            }
        }

        /// <summary>
        /// Tells the caller whether a question would be shown for this barcode without processing
        /// it. It also overwrites QuestionParams as a side effect, and the memorized-answer flag it
        /// computes is discarded.
        /// </summary>
        public async Task<bool> MustAskForFranchiseAsync(string barcode)
        {
            string serviceNumber = await GetServiceNumberFromBarcodeAsync(barcode);
            QuestionParams = await GetQuestionParamsAsync(serviceNumber, ServiceBarcodeLogic.Instance.GetFranchise(barcode, AssignmentType));
            bool useMemorizedAnswer = false;
            return MustAskForFranchise(QuestionParams.BarcodeFranchise, QuestionParams.NewFranchiseId, out useMemorizedAnswer);
        }

        /// <summary>
        /// Memorized answers and the default-franchise shortcut can only turn a required question
        /// into no question. If the subclass rule says no, the result is false whatever is
        /// memorized.
        /// </summary>
        protected virtual bool MustAskForFranchise(string barcodeFranchise, string newFranchiseId, out bool useMemorizedAnswer)
        {
            useMemorizedAnswer = false;
            bool baseMustAsk = MustAskForFranchise(QuestionParams);
            if (baseMustAsk)
            {
                if (MemorizePreviousAnswers)
                {
                    // A stored answer for the same barcode and corrected franchise pair is reused.
                    // The method then returns false with useMemorizedAnswer true, which the caller
                    // checks before the result.
                    if (Answers.AnswerExists(barcodeFranchise, newFranchiseId))
                    {
                        useMemorizedAnswer = true;
                        return false;
                    }
                }
                // Skips the question when the barcode, the correction and the default all agree.
                // With default "A", barcode "A" and correction "A" this returns false; with
                // correction "" it falls through and returns the subclass result.
                if ((barcodeFranchise == DefaultFranchise)
                    && (!string.IsNullOrEmpty(newFranchiseId))
                    && (newFranchiseId == DefaultFranchise))
                {
                    return false;
                }
            }
            return baseMustAsk;
        }

        /// <summary>
        /// Builds the option list in a fixed order: user franchise, barcode franchise, the
        /// corrected franchise only when one is given, then refuse. Each enum value is what
        /// OnAskFranchiseResult later switches on.
        /// </summary>
        protected virtual FranchiseAssignmentQuestion GetQuestion(string serviceNumber, string barcodeFranchise,
                                                string newFranchise, string userFranchise)
        {
            var title = TextSource.GetText("ServiceAssignmentController_Common_DestinationFranchise_Question");
            FranchiseAssignmentQuestion result = new FranchiseAssignmentQuestion()
            {
                BarcodeFranchise = barcodeFranchise,
                UserFranchise = userFranchise,
                NewFranchise = newFranchise,
                Title = title,
                ServiceNumber = serviceNumber,
                Options = new List<KeyValuePair<string, FranchiseAssignAnswerTypeEnum>>()
            };
            // The "{0} " prefix puts the franchise id before the localized text. For a user
            // franchise "X" the option reads "X " followed by the text for the user's own
            // franchise.
            result.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_Common_MyFranchise_Question"), userFranchise),
                           FranchiseAssignAnswerTypeEnum.UserFranchise);
            result.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_Barcode_Answer"), barcodeFranchise),
                           FranchiseAssignAnswerTypeEnum.BarcodeFranchise);
            if (!string.IsNullOrEmpty(newFranchise))
            {
                result.Options.Add(string.Format("{0} " + TextSource.GetText("ServiceAssignmentController_Correction_Answer"), newFranchise),
                               FranchiseAssignAnswerTypeEnum.NewFranchise);
            }
            result.Options.Add(TextSource.GetText("ServiceAssignmentController_Common_Refuse_Answer"),
                           FranchiseAssignAnswerTypeEnum.Refuse);

            return result;
        }


        /// <summary>
        /// Plays the error sound to draw attention, waits for the user's choice through a
        /// notification in NotificationsContext, records the chosen option text on the assignment
        /// manager, then hands the result on.
        /// </summary>
        async Task GetAnswerAsync(string serviceNumber, string barcodeFranchise,
                                      string newFranchise, string userFranchise, string barcode)
        {
            var question = GetQuestion(serviceNumber, barcodeFranchise,
                                newFranchise, userFranchise);

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);

            var response = await NotificationManager.PublishAsync<NotificationAskFranchiseResult>(
                    new NotificationAskFranchiseMessage(this, question), NotificationsContext);

            // Picks the option text whose value matches the chosen answer. If the returned answer
            // is not among the question's options, for example NoAnswer, the option text is empty.
            AssignmentTypeManager.FranchiseQuestionResponse = $"Franquicia destino no coincide: Seleccionado {response.Question.Options.FirstOrDefault(a => a.Value == response.AssignAnswer).Key}";

            // OnAskFranchiseResult returns void, so it is not awaited here and this method can
            // complete before the franchise handling and the completion message have run.
            OnAskFranchiseResult(response, barcode);
        }

        /// <summary>
        /// Records a refused service operation for a single-barcode volume set, using the service
        /// type from an empty service built for this number and franchise, the last scan's pick
        /// type and the assignment type's name, then plays the error sound.
        /// </summary>
        protected async Task RejectFranchiseAsync(string serviceNumber, string franchiseID, string barcode)
        {
            ServiceEntity service = AssignmentTypeManager.GetEmptyService(serviceNumber, franchiseID);
            byte[] volumesInfo = VolumesManagementBase.GetVolumesInfo(new List<string>() { barcode });

            await MobileOperationsFactory.ProcessRefusedServiceOperationAsync(serviceNumber,
                service.ServiceType, _pickType, franchiseID, volumesInfo, AssignmentTypeManager.AssignmentType.ToString());

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
        }

        /// <summary>
        /// Turns the user's answer into a franchise id, memorizes it when enabled, and finishes the
        /// scan. An empty resulting franchise makes FinishBarcodeProcessAsync only publish
        /// completion.
        /// </summary>
        protected virtual async void OnAskFranchiseResult(NotificationAskFranchiseResult result, string barcode)
        {
            FranchiseAssignmentAnswer answer = new FranchiseAssignmentAnswer()
            {
                AnswerType = result.AssignAnswer,
            };

            //Obtenemos la franquicia seleccionada
            string franchise = "";
            switch (answer.AnswerType)
            {
                case FranchiseAssignAnswerTypeEnum.UserFranchise:
                    franchise = DefaultFranchise;
                    break;
                case FranchiseAssignAnswerTypeEnum.BarcodeFranchise:
                    franchise = result.Question.BarcodeFranchise;
                    break;
                case FranchiseAssignAnswerTypeEnum.NoAnswer:
                case FranchiseAssignAnswerTypeEnum.Refuse:
                    // At this point franchise is still empty, so the refusal is recorded with an
                    // empty franchise id. It is then set empty again so the scan finishes without
                    // an assignment.
                    await RejectFranchiseAsync(result.Question.ServiceNumber, franchise, barcode);
                    franchise = "";
                    break;
                case FranchiseAssignAnswerTypeEnum.NewFranchise:
                    franchise = result.Question.NewFranchise;
                    break;
            }
            answer.FranchiseChosen = franchise;

            // NoAnswer is never memorized, so the same barcode and correction pair is asked again
            // next time. Refuse is memorized and is replayed as a rejection.
            if ((MemorizePreviousAnswers) && (answer.AnswerType != FranchiseAssignAnswerTypeEnum.NoAnswer))
            {
                Answers.Add(result.Question, answer);
            }
            await FinishBarcodeProcessAsync(answer.FranchiseChosen, result.Question.ServiceNumber, barcode);
        }

        /// <summary>
        /// Every path publishes NotificationProcessBarcodeCompleteMessage exactly once. A non-empty
        /// franchise first goes to one of three handlers in priority order: already listed in
        /// Assignments, known locally, or unknown.
        /// </summary>
        protected virtual async Task FinishBarcodeProcessAsync(string franchise, string serviceNumber, string barcode)
        {
            if (string.IsNullOrEmpty(franchise))
            {
                await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this),
                                                   NotificationsContext);
            }
            else
            {
                // The numbered trace messages mark which branch and which result a given scan
                // took.
                PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"serviceNumber: {serviceNumber}");
                PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 1");
                ServiceEntity service = await (await AllServices.Instance).GetServiceAsync(serviceNumber);

                bool ok = false;

                if (Assignments.ContainsKey(serviceNumber))
                {
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 2");
                    ok = await ProcessExistingAssignmentAsync(serviceNumber, barcode);
                }
                else if (service != null)
                {
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 3");
                    ok = await ProcessExistingServiceAsync(service, franchise, barcode);
                }
                else
                {
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 4");
                    ok = await ProcessNewServiceAsync(serviceNumber, franchise, barcode);
                }

                // The handlers return false when they added a new entry, which triggers the totals
                // refresh. A repeat scan of an entry whose AddedService is false returns true and
                // skips the refresh.
                if (ok)
                {
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 5");
                    await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this),
                        NotificationsContext);
                }
                else
                {
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 6");
                    UpdateTotalsAction.Invoke(false);
                    PelviDorPresentationLogicLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"barcode: {barcode} 7");
                    await NotificationManager.PublishAsync(new NotificationProcessBarcodeCompleteMessage(this),
                                                       NotificationsContext);
                }
            }
        }

        /// <summary>
        /// A repeat scan of a listed service adds volumes to an entry this screen added. An entry
        /// with AddedService false is reported as already assigned and returns true, so no totals
        /// refresh follows.
        /// </summary>
        protected virtual async Task<bool> ProcessExistingAssignmentAsync(string serviceNumber, string barcode)
        {
            //servicio ya asignad
            IAssignmentPresentation existingAssignment = Assignments[serviceNumber];
            if (existingAssignment.AddedService) //Si ya estaba asignado el servicio solo Incrementamos el número de volúmenes.
            {
                // The increment comes from ServiceAssignmentList for this barcode and assignment
                // type rather than being a fixed 1.
                existingAssignment.VolumesRead += ServiceAssignmentList.Instance.GetVolumesToAdd(serviceNumber, barcode, AssignmentTypeManager.AssignmentType);
                SoundTypeEnum soundT = SoundTypeEnum.ServiceLoad;
                // VolumesTotal of -1 means no expected count, so the overflow check is skipped.
                // With a total of 3, reading a fourth volume plays the error sound instead of
                // ServiceLoad.
                if ((existingAssignment.VolumesTotal != -1) && (existingAssignment.VolumesRead > existingAssignment.VolumesTotal))
                {
                    soundT = SoundTypeEnum.Error;
                }
                Mobile.Business.Entities.Operation.ServiceAssignment serviceAssignment = ServiceAssignmentList.Instance.Assignments[serviceNumber];
                // The existing list entry is added again with the new barcode, so the barcode is
                // recorded against the same service.
                ServiceAssignmentList.Instance.Add(serviceAssignment, barcode); //Todo se Save en el AllServices
                await BarcodeReadFeedback.FeedbackAsync(soundT);
            }
            else
            {
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);

                // Stock picking gets its own already-assigned text; every other assignment type
                // uses the delivery text.
                var notificationText = AssignmentTypeManager.AssignmentType == ServiceAssignmentTypeEnum.StockPickingDelivered ?
                                        TextSource.GetText("ServiceAssignmentController_PickingAlreadyAssigned") :
                                        TextSource.GetText("ServiceAssignmentController_DeliveryAlreadyAssigned");

                await NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(this, notificationText));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a locally known service that is not yet listed, taking the volume count from the
        /// service unless it is a stock entry or exit.
        /// </summary>
        protected async Task<bool> ProcessExistingServiceAsync(ServiceEntity service, string franchise, string barcode)
        {
            //servicio que hemos creado nosotros pero que todavía no se ha asignado.
            int order = Assignments.Values.Count == 0 ? 0 : Assignments.Values.Max(s => s.Order) + 1;
            // Stock entries and exits get -1, which disables the volume overflow check in
            // ProcessExistingAssignmentAsync.
            int totalVolumes = (service.ServiceType == ServiceTypeEnum.StockEntry || service.ServiceType == ServiceTypeEnum.StockExit) ? -1 : service.NumberOfVolumes;

            string imageId = await AssignmentTypeManager.GetImageIdAsync(service.Number);

            // The image id is mapped through AssignmentsImageMapping, and an unmapped id yields an
            // empty ImageId.
            Assignments.TryAdd(service.Number, new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
            {
                AddedService = true,
                Order = order,
                ServiceNumber = service.Number,
                VolumesRead = 1,
                VolumesTotal = totalVolumes,
                Barcode = barcode,
                Franchise = franchise,
                ShowFranchise = AssignmentTypeManager.ShowFranchise,
                FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(franchise),
                ImageId = AssignmentsImageMapping.ContainsKey(imageId) ? AssignmentsImageMapping[imageId] : "",
            });

            Mobile.Business.Entities.Operation.ServiceAssignment serviceAssignment = new Mobile.Business.Entities.Operation.ServiceAssignment()
            {
                AssignmentType = AssignmentTypeManager.AssignmentType,
                AssingmentOperation = ServiceAssignmentOperationEnum.Add,
                Franchise = franchise,
                PickType = _pickType,
                ServiceNumber = service.Number,
            };

            ServiceAssignmentList.Instance.Add(serviceAssignment, barcode); //Todo se Save en el AllServices

            // Sets the total on the list entry stored under this service number after Add, because
            // the new ServiceAssignment was created without TotalVolumes.
            ServiceAssignmentList.Instance.Assignments[service.Number].TotalVolumes = totalVolumes;

            await NotificationManager.DelayedPublishAsync(
                new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")));

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.AlternativeReading);
            // Returns false so FinishBarcodeProcessAsync refreshes the totals for the newly added
            // entry.
            return false;
        }

        /// <summary>
        /// Adds a service that is unknown locally. With no known volume count it starts with one
        /// read volume, a total of -1, and volume info shown.
        /// </summary>
        protected async Task<bool> ProcessNewServiceAsync(string serviceNumber, string franchise, string barcode)
        {
            // Same ordering rule as ProcessExistingServiceAsync: the largest existing Order plus
            // one, or 0 when the dictionary is empty.
            int order = Assignments.Values.Count == 0 ? 0 : Assignments.Values.Max(s => s.Order) + 1;
            string imageId = await AssignmentTypeManager.GetImageIdAsync(serviceNumber);

            Assignments.TryAdd(serviceNumber, new AssignmentPresentation(AssignmentTypeManager.AssignmentType)
            {
                ShowVolumeInfo = true,
                AddedService = true,
                Order = order,
                ServiceNumber = serviceNumber,
                VolumesRead = 1,
                VolumesTotal = -1,
                Barcode = barcode,
                Franchise = franchise,
                ShowFranchise = AssignmentTypeManager.ShowFranchise,
                FranchiseFormatted = AssignmentTypeManager.GetFranchiseDescription(franchise),
                ImageId = AssignmentsImageMapping.ContainsKey(imageId) ? AssignmentsImageMapping[imageId] : "",
            });

            // Unlike the existing-service path, the volume counts are set directly on the new
            // ServiceAssignment, so no later update of the list entry is needed.
            Business.Entities.Operation.ServiceAssignment serviceAssignment = new Mobile.Business.Entities.Operation.ServiceAssignment()
            {
                AssignmentType = AssignmentTypeManager.AssignmentType,
                AssingmentOperation = ServiceAssignmentOperationEnum.Add,
                Franchise = franchise,
                PickType = _pickType,
                ServiceNumber = serviceNumber,
                AssignedVolumes = 1,
                TotalVolumes = -1,
            };

            ServiceAssignmentList.Instance.Add(serviceAssignment, barcode);

            await NotificationManager.DelayedPublishAsync(
                new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")));

            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.AlternativeReading);
            // Returns false so the caller refreshes the totals for the newly added entry.
            return false;
        }

        /// <summary>
        /// Replacing the parameter object redirects Assignments, Answers, DefaultFranchise and the
        /// other derived properties for later scans, because they all read through this field.
        /// </summary>
        public void UpdateProcessorParameters(BarcodeProcessorParameters processorParameters)
        {
            _processorParameters = processorParameters;
        }
    }
}
