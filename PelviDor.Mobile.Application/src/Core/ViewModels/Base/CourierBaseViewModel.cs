/*
 * Deposits a parcel in a Citibox locker through the injected courier service and records the
 * outcome as mobile operations queued for upload. DepositSimpleParcelAsync reads the first service
 * execution from the CurrentExecution singleton and chooses a detailed or simple deposit. It then
 * either stores the box data and navigates to the box-opening screen, or queues a failure
 * operation and hands the error to ProcessCourierServiceErrorAsync. The cancellation source is
 * shared instance state, so CancelDepositParcel acts on the most recent deposit. Configuration
 * comes from stored parameters and the logged user on each call.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Plugins.Courier.Common;
using PelviDor.Mobile.Plugins.Courier.Models;
using PelviDor.Mobile.Presentation.Logic.Common;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.Base
{
    /// <summary>
    /// Base view model for screens that talk to the courier plugin. It shares deposit,
    /// error-reporting and operation-queuing logic through protected and public helpers.
    /// </summary>
    public class CourierBaseViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Token handed to the courier call. It is copied from _cancellationTokenSource each time a
        /// deposit starts.
        /// </summary>
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Replaced on every deposit without disposing the previous one. CancelDepositParcel
        /// therefore only reaches the latest request.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        protected String _trackingNumber;
        protected String _labelCode;
        protected String _phoneNumber;
        protected String _notes;
        protected ServicePickTypeEnum _pickType;
        
        private string _depositParcelBusyMessage;
        /// <summary>
        /// Holds the text key "DepositParcel" while a deposit runs and is empty otherwise. The
        /// setter raises a change notification only when the value actually differs, so repeated
        /// clears are silent.
        /// </summary>
        public string DepositParcelBusyMessage
        {
            get => _depositParcelBusyMessage;
            set
            {
                if (_depositParcelBusyMessage != value)
                {
                    _depositParcelBusyMessage = value;
                    RaisePropertyChanged(() => DepositParcelBusyMessage);
                }
            }
        }

        private static ICourierService _courierService;
        /// <summary>
        /// Resolved lazily from the MvvmCross IoC container on first access and kept in a static
        /// field. All instances of every subclass then use the same service object.
        /// </summary>
        protected ICourierService CourierService => _courierService ?? (_courierService = Mvx.IoCProvider.Resolve<ICourierService>());

        public CourierBaseViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        /// <summary>
        /// The whole deposit runs inside Task.Run, so the courier call, operation queuing and
        /// navigation happen off the calling thread. The finally block clears the busy message even
        /// when the work throws. Only the Success and Error statuses are acted on; any other status
        /// just ends with the busy message cleared.
        /// </summary>
        protected async Task DepositSimpleParcelAsync(System.String trackingNumber, System.String labelCode, System.String phoneNumber, System.String notes, ServicePickTypeEnum pickType, System.String subTitle, Boolean isAffectedVolumesContext = false, string volumeNumber = "")
        {
            try
            {
                DepositParcelBusyMessage = "DepositParcel";

                await System.Threading.Tasks.Task.Run(async () =>
                {
                    // Starts the cancelation token
                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;

                    // First() throws InvalidOperationException when there are no service
                    // executions, so a current execution must exist before this is called.
                    var serviceExecution = (CurrentExecution.Instance.Execution.ServicesExecution.Values).First();
                    var volumeManagement = serviceExecution.VolumeManagement;
                    
                    // These stay 0 unless management is Total, and they are passed to the
                    // navigation parameters either way.
                    Int32 height = 0;
                    Int32 width = 0;
                    Int32 depth = 0;
                    Int32 weight = 0;

                    CourierServiceResponse<BoxInfo> courierServiceResult = null;

                    // Citibox Configuration
                    CourierConfiguration courierConfiguration = await GetCourierConfigurationAsync();

                    // Deposit
                    if (volumeManagement == VolumesManagementEnum.Total) // Complete Volume-Parent
                    {
                        var volume = (serviceExecution.Parent.VolumesList).First();

                        // The cast binds before the multiplication, so a height of 12.7 becomes 12
                        // and then 120. Weight uses a factor of 100, so 3.4 becomes 300.
                        height = (Int32)volume.Height * 10;
                        width = (Int32)volume.Width * 10;
                        depth = (Int32)volume.Depth * 10;
                        weight = (Int32)volume.Weight * 100;

                        ParcelDetailedInfo parcelDetailedInfo = new ParcelDetailedInfo(trackingNumber, labelCode, phoneNumber, true, height, width, depth, weight);

                        courierServiceResult = await CourierService.DepositDetailedParcelAsync(courierConfiguration, parcelDetailedInfo, _cancellationToken);
                    }
                    else
                    {
                        // Non-Total management sends only identifiers and the phone number,
                        // without dimensions.
                        var parcelInfo = new ParcelInfo(trackingNumber, labelCode, phoneNumber);
                        courierServiceResult = await CourierService.DepositParcelAsync(courierConfiguration, parcelInfo, _cancellationToken);
                    }

                    if (courierServiceResult.Status == ResponseStatusEnum.Success)
                    {
                        DepositParcelBusyMessage = String.Empty;

                        // Box number and deposited volume are kept on the CurrentExecution
                        // singleton so that later screens can read them.
                        CurrentExecution.Instance.CitiboxBoxNumber = courierServiceResult.Object.BoxNumber;
                        // The ":000" format pads to three digits, so a volumeNumber of "7" gives
                        // "007". When volumeNumber is empty, the Number of the first volume of the
                        // first service execution is used. Convert.ToInt32 throws if the chosen
                        // value is not numeric.
                        CurrentExecution.Instance.CitiboxDepositedVolume = $"{(!String.IsNullOrEmpty(volumeNumber) ? Convert.ToInt32(volumeNumber) : Convert.ToInt32(CurrentExecution.Instance.Execution.ServicesExecution.Values?.First()?.Volumes?.First()?.Number))  :000}";

                        // Queues the success record with the returned box number converted to an
                        // integer. Retry and finishVolume are false, so the action and endpoint
                        // arguments do not affect the model here.
                        await CreateAndSendServiceCitiboxMobileOperationAsync(serviceExecution, trackingNumber, labelCode, phoneNumber, Convert.ToInt32(courierServiceResult.Object.BoxNumber), notes, pickType, true, "", false, "", Constants.CITIBOX_SERVICE_ACTION_ASK_MAILBOX, Constants.CITIBOX_SERVICE_ENDPOINT_DELIVERIES);

                        DepositParcelBusyMessage = String.Empty;

                        // The opening code returned by the service is forwarded so the next screen
                        // can open the box. IsCompleteParcelDelivery mirrors the same Total check
                        // used to choose the deposit call.
                        await NavigateAsync<OpenCitiboxBoxViewModel, OpenCitiboxBoxParameters>(new OpenCitiboxBoxParameters()
                        {
                            BoxCode = courierServiceResult.Object.OpeningCode,
                            BoxNumber = courierServiceResult.Object.BoxNumber,
                            IsCompleteParcelDelivery = (serviceExecution.VolumeManagement == VolumesManagementEnum.Total),
                            ServiceResumeInformation = subTitle,
                            PhoneNumber = phoneNumber,
                            LabelCode = labelCode,
                            Notes = notes,
                            TrackingNumber = trackingNumber,
                            PickType = pickType,
                            Depth = depth,
                            Height = height,
                            Weight = weight,
                            Width = width,
                            IsAffectedVolumesContext = isAffectedVolumesContext,
                            VolumeNumber = volumeNumber
                        });
                    }
                    else
                    {
                        if (courierServiceResult.Status == ResponseStatusEnum.Error)
                        {
                            // The failure record uses box number 0, which leaves BoxNumber unset
                            // in the model. It also carries the error code as its message code.
                            await CreateAndSendServiceCitiboxMobileOperationAsync(serviceExecution, trackingNumber, labelCode, phoneNumber, 0, notes, pickType, false, courierServiceResult?.Error?.Code, false, "", Constants.CITIBOX_SERVICE_ACTION_ASK_MAILBOX, Constants.CITIBOX_SERVICE_ENDPOINT_DELIVERIES);

                            await ProcessCourierServiceErrorAsync(serviceExecution, courierServiceResult);
                        }
                    }
                });
            }
            finally
            {
                DepositParcelBusyMessage = String.Empty;
            }
        }

        /// <summary>
        /// The null-conditional makes this a no-op before any deposit has started. Otherwise it
        /// signals the token passed to the courier deposit call.
        /// </summary>
        public void CancelDepositParcel()
        {
            // Cancela la peticion en caso de estar en curso.
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Builds a MobileOperationServiceCitiboxModel and queues it as a RetryCitiboxService
        /// upload operation. The action argument is applied only when retry or finishVolume is
        /// true; otherwise Action stays ASK_MAILBOX.
        /// </summary>
        public async Task CreateAndSendServiceCitiboxMobileOperationAsync(ServiceExecution serviceExecution, string tracking, string labelCode, string phoneNumber, Int32 boxNumber, string notes, ServicePickTypeEnum pickType, Boolean success = true, String errorMessage = "", Boolean retry = false, String retryReasonDescritpion = "", String action = "", String endpoint = "", Boolean finishVolume = false)
        {
            var serviceNumber = serviceExecution.ServiceNumber;

            MobileOperationServiceCitiboxModel model = new MobileOperationServiceCitiboxModel();

            // Status records only whether the call succeeded; error details go into MessageCode
            // further down.
            model.Status = (success) ? Constants.CITIBOX_SERVICE_RESULT_SUCESS : Constants.CITIBOX_SERVICE_RESULT_ERROR;
            model.ParentServiceNumber = serviceNumber;
            model.Tracking = tracking;
            model.LabelCode = labelCode;
            model.PickType = pickType.GetIntValue();

            model.RecipientPhone = phoneNumber;
            model.Action = Constants.CITIBOX_SERVICE_ACTION_ASK_MAILBOX;
            // The endpoint follows the parent's delivery or picking type, not the endpoint
            // argument. Only cancel uses that argument, and because cancel is checked after retry,
            // it overrides the retry endpoint.
            model.EndPoint = serviceExecution.Parent.IsDeliveryType() ? Constants.CITIBOX_SERVICE_ENDPOINT_DELIVERIES : Constants.CITIBOX_SERVICE_ENDPOINT_PICKINGS;
            // Delivery-type parents are tagged "E" and all others "R", matching the same
            // IsDeliveryType test used for the endpoint.
            model.ServiceType = serviceExecution.Parent.IsDeliveryType() ? "E" : "R";
            model.Notes = notes;

            // Zero means no box was assigned, so the model's BoxNumber keeps its default.
            if (boxNumber != 0)
                model.BoxNumber = boxNumber;

            if (retry)
            {
                model.EndPoint = serviceExecution.Parent.IsDeliveryType() ? Constants.CITIBOX_SERVICE_ENDPOINT_RETRY_DELIVERIES : Constants.CITIBOX_SERVICE_ENDPOINT_RETRY_PICKINGS;
                // A retry reason is recorded only for a successful retry; failed retries keep
                // Action and the retry endpoint but no Reason.
                if (success)
                    model.Reason = retryReasonDescritpion;
                model.Action = action;
            }

            // Dimensions here are the raw truncated values. With 12.7 the model gets 12, not the
            // scaled 120 sent in the detailed deposit.
            if (serviceExecution.VolumeManagement == VolumesManagementEnum.Total)
            {
                var volume = (serviceExecution.Parent.VolumesList).First();

                model.Lenght = ((Int32)volume.Depth);
                model.Height = (Int32)volume.Height;
                model.Weight = (Int32)volume.Weight;
                model.Width = (Int32)volume.Width;
            }

            // Checked after the retry block, so with both flags set the explicit endpoint and
            // action replace the retry ones.
            if (finishVolume)
            {
                model.EndPoint = endpoint;
                model.Action = action;
            }

            if (!success)
            {
                model.MessageCode = errorMessage;
            }

            // AllServices.Instance is itself awaited before the lookup, so the service is fetched
            // by number from the loaded service set.
            var service = await (await AllServices.Instance).GetServiceAsync(serviceNumber);

            // Each call creates a new operation Guid, and AddOperationAsync receives another fresh
            // Guid. Details and AuxId both carry the parent service number, and Information
            // carries the assigned messenger.
            UploadOperation uploadOperation = await MobileOperationsFactory.GetUploadOperationAsync(service, OperationTypeEnum.RetryCitiboxService, model, Guid.NewGuid());
            uploadOperation.Details = serviceNumber;
            uploadOperation.Information = service.AssignedMessengerID;
            uploadOperation.AuxId = serviceNumber;

            await MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.RetryCitiboxService, uploadOperation, Guid.NewGuid());
        }

        /// <summary>
        /// Stores a Citibox error through MobileOperationsList. The model carries the service
        /// number, summary message and stack trace, while code and description are passed
        /// separately.
        /// </summary>
        private async Task CreateAndSendCitiboxErrorMobileOperationAsync(ServiceExecution serviceExecution, string message, string stackTrace, string code, string description)
        {
            var serviceNumber = serviceExecution.ServiceNumber;

            MobileOperationApplicationErrorModel citiboxErrorModel = new MobileOperationApplicationErrorModel()
            {
                Services = serviceNumber,
                Message = message,
                StackTrace = stackTrace
            };

            UploadOperation uploadOperation = new UploadOperation(citiboxErrorModel, "");

            await MobileOperationsList.Instance.AddCitiboxErrorOperationAsync(citiboxErrorModel, code, description); //Store error
        }

        /// <summary>
        /// Logs the error first, then builds a summary, queues it as a Citibox error, and publishes
        /// one error notification. Api errors get a code-specific label; every other error type
        /// gets the generic label.
        /// </summary>
        protected async Task ProcessCourierServiceErrorAsync(ServiceExecution serviceExecution, CourierServiceResponse courierServiceResult, string boxNotAvailableErrorMessage = "")
        {
            Exception exception = new Exception(courierServiceResult.Error.Message);

            await LoggingManager.Instance.ErrorAsync(exception);

            StringBuilder stringBuilder = new StringBuilder();

            String message;

            switch (courierServiceResult.Error.ErrorType)
            {
                case ErrorTypeEnum.Api:

                    // http_status is omitted when empty, so the summary then starts with a space,
                    // for example " code=X description=Y".
                    if (!String.IsNullOrEmpty(courierServiceResult.Error.HttpStatus))
                    {
                        stringBuilder.Append($"http_status={courierServiceResult.Error.HttpStatus}");
                    }

                    stringBuilder.Append($" code={courierServiceResult.Error.Code} description={courierServiceResult.Error.Message}");

                    // Guardar en bandeja sync para subida 
                    await CreateAndSendCitiboxErrorMobileOperationAsync(serviceExecution, stringBuilder.ToString(), courierServiceResult.Error.Detail?.ToString() ?? "", courierServiceResult.Error.Code, courierServiceResult.Error.Message);

                    // The label key is built from the error code. Code "X" looks up
                    // "Label_MessageCitibox_X", and an empty result falls back to the generic
                    // label below.
                    message = TextSource.GetText($"Label_MessageCitibox_{courierServiceResult.Error.Code}");

                    if (!string.IsNullOrEmpty(boxNotAvailableErrorMessage))
                    {
                        message = $"{message} {boxNotAvailableErrorMessage}";
                    }

                    if (string.IsNullOrEmpty(message))
                    {
                        message = TextSource.GetText($"Label_MessageCitibox_GenericError");
                        await NotificationManager.PublishAsync(new NotificationShowErrorMessage(this, message));
                    }
                    else
                    {
                        await NotificationManager.PublishAsync(new NotificationShowErrorMessage(this, message));
                    }

                    break;
                default:

                    // Unlike the Api branch, http_status is always written here, even when it is
                    // empty.
                    stringBuilder.Append($"http_status={courierServiceResult.Error.HttpStatus} code={courierServiceResult.Error.Code} description={courierServiceResult.Error.Message}");

                    // Guardar en bandeja sync para subida 
                    await CreateAndSendCitiboxErrorMobileOperationAsync(serviceExecution, stringBuilder.ToString(), courierServiceResult.Error.Detail?.ToString() ?? "", courierServiceResult.Error.Code, courierServiceResult.Error.Message);

                    message = TextSource.GetText($"Label_MessageCitibox_GenericError");
                    await NotificationManager.PublishAsync(new NotificationShowErrorMessage(this,  message));

                    break;
            }
        }

        /// <summary>
        /// Reads each Citibox parameter with a separate sequential await and builds a new
        /// configuration on every call. ExternalId and Username both come from the logged user's
        /// name; only Username falls back to empty when the user is null.
        /// </summary>
        public async Task<CourierConfiguration> GetCourierConfigurationAsync()
        {
            CourierConfiguration courierConfiguration = new CourierConfiguration
            {
                AuthorizationURI = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxAuthorizationURI),
                BaseURI = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxBaseURI),
                DeliveryParcelURI = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxDeliveryParcelURI),
                DeliveryParcelEventsURI = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxDeliveryParcelEventsURI),
                DeliveryParcelCancelURI = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxDeliveryParcelCancelURI),
                DeliveryParcelRetryURI =  await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxDeliveryParcelRetryURI),
                ClientId = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxClientId),
                ClientSecretId = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.CitiboxClientSecretId),
                ExternalId = LoggedUser.User.Username,
                PhoneSupport = await ParametersManagerFactory.GetParamAsync<String>(ParametersEnum.SupportPhone),
                Username = LoggedUser.User?.Username ?? ""
            };

            return courierConfiguration;
        }

        /// <summary>
        /// Pads the volume id to at least three digits and appends it. For example, "12345" with
        /// "7" gives "12345007", while "1234" stays four digits. A non-numeric volumeId makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public string GetServiceNumberWithBarcodeId(string serviceNumber, string volumeId)
        {
            return $"{serviceNumber}{String.Format("{0:000}", Convert.ToInt32(volumeId))}";
        }

    }
}
