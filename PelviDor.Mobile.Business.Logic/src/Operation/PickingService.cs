/*
 * Answers the shared service logic base class for picking and exchange jobs. List colour and icon
 * are chosen from the messenger id, the state and an overdue check taken against the current time.
 * Reimbursement sign and text depend on the reimbursement type. Contacts, departments and
 * subscriber numbers are split by collect type. Issue notes prefer locally stored changes.
 * Deleting a service queues an unassign upload operation, finalizing marks volumes before deciding
 * whether the service itself is finished, and handling an unconfirmed service posts a system
 * message guarded by a per-execution flag so it is posted once. The due interval is cached from
 * configuration on each configuration change.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MessagesList = PelviDor.Mobile.Business.Logic.Messaging.MessagesList;
using OperationTypeEnum = PelviDor.Mobile.Business.Entities.Sync.OperationTypeEnum;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class PickingService :  ServiceLogicBaseClass
    {
        #region ServiceLogicBaseClass

        /// <summary>
        /// Due-notification interval, 0 until the first configuration change fills it.
        /// </summary>
        private double _pickingDueInterval;

        protected override double GetServiceDueInterval()
        {
            return _pickingDueInterval;
        }

        protected override async Task OnConfigurationsChangedAsync(NotificationConfigurationsChangedMessage arg)
        {
            await base.OnConfigurationsChangedAsync(arg);

            _pickingDueInterval = await GeneralConfiguration.GetPickingsDueNotification();
        }

        public override string GetColorCategory(ServiceEntity service, bool handleNonDocumentedAsDocumented)
        {
            // This check comes first, so a service whose messenger id is the literal "00000" shows
            // yellow even when it is in Incident or overdue, unless the caller passes true for the
            // flag.
            if (service.UpToDateMessengerID == "00000" && !handleNonDocumentedAsDocumented)
            {
                return "yellow";
            }
            // Incident outranks lateness: an overdue service in Incident is orange, not red.
            if (service.UpToDateState == ServiceStateTypeEnum.Incident)
            {
                return "orange";
            }
            var now = System.DateTime.Now.GetCurrentDateTime();
            // Only services that are neither yellow nor Incident reach the overdue check against
            // the current time.
            if (IsOverdueService(service, now))
            {
                return "red";
            }
            return "white";
        }

        public override string GetImageId(ServiceEntity service)
        {
            // Priority order is Incident, then Finished, then overdue. A finished service
            // therefore never shows the late icon even if its time limit has passed.
            if (service.UpToDateState == ServiceStateTypeEnum.Incident)
            {
                return IMAGEID_PICKING_INCIDENT;
            }
            if (service.UpToDateState == ServiceStateTypeEnum.Finished)
            {
                return IMAGEID_PICKING_COMPLETED;
            }

            var now = System.DateTime.Now.GetCurrentDateTime();

            if (IsOverdueService(service, now))
            {
                return IMAGEID_PICKING_LATE;
            }
            return IMAGEID_PICKING_REGULAR;
        }

        public override string GetCompletionTriesFormatted(ServiceEntity service)
        {
            if (service.UpToDateCompletionTries == 0)
            {
                return "";
            }
            else
            {
                return string.Format(TextSource.GetText("Label_Item_Pickings_CompletionTries_Template"), service.UpToDateCompletionTries);
            }
        }

        public override ParametersEnum GetGeofenceRadiusParameter()
        {
            return ParametersEnum.BussinessCardGeofenceRadius;
        }

        public override async Task ServiceDeletedAsync(ServiceEntity service)
        {
            // The base deletion handling runs before the unassign operation is built.
            await base.ServiceDeletedAsync(service);

            // Delivery-type services queue UnassignDelivery and all others queue UnassignPicking.
            // The model's ServiceType literal stays the same for both.
            var type = service.IsDeliveryType() ? OperationTypeEnum.UnassignDelivery : OperationTypeEnum.UnassignPicking;
            var parameters = new MobileOperationUnassignedPickingModel
            {
                ServiceNumber = service.Number,
                Guid = service.RecordUID.ToString(),
                Messenger = service.AssignedMessengerID,
                ServiceType = "R"
            };

            // The operation is built from the service and the unassign model. Details and AuxId
            // both get the service number, and Information gets the assigned messenger.
            var op = await MobileOperationsFactory.GetUploadOperationAsync(service, type, parameters, Guid.NewGuid());
            op.Details = service.Number;
            op.Information = service.AssignedMessengerID;
            op.AuxId = service.Number;
            // The list call receives its own freshly generated Guid, separate from the one passed
            // when the operation was built.
            await MobileOperationsList.Instance.AddOperationAsync(type, op, Guid.NewGuid());
        }

        public override async Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity localService, ServiceEntity updatedService)
        {
            // A local copy already assigned to the current user never triggers a notification.
            // Otherwise the decision is made on the updated copy. For example, a local copy
            // assigned elsewhere and an updated copy assigned to this user, with the switch on and
            // the matching change source, gives true.
            var result = !localService.IsAssignedToCurrentUser();

            if (result)
            {
                result = await MustNotifyChangeFromFranchiseAsync(updatedService);
            }

            return result;
        }

        public override async Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity service)
        {
            var mustNotify = (await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.ChangeNotificationFranchise) as ConfigurationBoolean).GetValue();

            // All three must hold: the configuration switch is on, the job is assigned to this
            // user, and the last change came from Alvivo.
            return mustNotify && service.IsAssignedToCurrentUser() && service.LastChangeSource == LastChangeSourceEnum.Alvivo;
        }

        public override bool CanBeAssigned(ServiceEntity service)
        {
            if (service.IsAssignedToCurrentUser())
            {
                return service.UpToDateState == ServiceStateTypeEnum.Incident;
            }
            else
            {
                return true;
            }
        }

        public override string GetFormattedReembursement(ServiceEntity service)
        {
            // None shows nothing. Other types show the type's text followed by the amount with two
            // decimals and a euro sign, for example "… 12.50€"; the decimal separator follows the
            // current culture.
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.None)
            {
                return string.Empty;
            }
            else
            {
                return $"{service.ReimbursementType.GetStringVal()} {service.SourceAmountWithoutCommition:0.00€}";
            }
        }

        public override decimal GetReembursementAbs(ServiceEntity service)
        {
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.None)
            {
                return decimal.Zero;
            }
            else
            {
                return service.SourceAmountWithoutCommition;
            }
        }

        public override decimal GetReembursement(ServiceEntity service)
        {
            // None gives 0 and Pay gives the amount negated. For example, 12.50 with Pay returns
            // -12.50, and with any other type returns 12.50. GetReembursementAbs returns 12.50 in
            // both cases.
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.None)
            {
                return decimal.Zero;
            }
            else if (service.ReimbursementType == ServiceReimbursementTypeEnum.Pay)
            {
                return service.SourceAmountWithoutCommition * decimal.MinusOne;
            }
            else
            {
                return service.SourceAmountWithoutCommition;
            }
        }

        public override bool MustSelectShippingCost(ServiceEntity service)
        {
            // Only delivery-collect pickings ask for a shipping cost.
            return service.CollectType == CollectTypeEnum.Deliver;
        }

        public override bool MustAskClientIdInValorization(ServiceEntity service)
        {
            return false;
        }

        public override bool CanRejectOffers(ServiceEntity serviceEntity)
        {
            // Offers can be rejected only for delivery-collect pickings.
            return serviceEntity.CollectType == CollectTypeEnum.Deliver;
        }

        internal override async Task ChangeFinalizedStateAsync(ServiceExecution execution, string notes)
        {
            var finalizeService = false;

            // NoVolumes finishes the service at once. SelectVolumes first marks the selected
            // volumes Finished and then asks whether the service can close. Any other mode changes
            // no state at all.
            switch (execution.VolumeManagement)
            {
                case VolumesManagementEnum.NoVolumes:
                    finalizeService = true;
                    break;
                case VolumesManagementEnum.SelectVolumes:
                    // The volumes must be marked before the check runs, so that the check sees the
                    // new volume states.
                    await ServicesLocalChangesFactory.ChangeVolumesStateAsync(execution, ServiceStateTypeEnum.Finished);
                    finalizeService = await CheckVolumesFinalizedAsync(execution);
                    break;
                default:
                    break;
            }

            if (finalizeService)
            {
                await ServicesLocalChangesFactory.ChangeServiceStateAsync(execution.Parent, ServiceStateTypeEnum.Finished);
            }
        }

        internal override async Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(OperationExecution operationExecution, ServiceExecution executionInfo, ServiceEntity service)
        {
            var result = await base.GetExecutionParamsAsync(operationExecution, executionInfo, service);

            // A null envelope number becomes an empty string in the finalize model.
            result.EnvelopeNumber = service.EnvelopeNumber ?? string.Empty;

            return result;
        }

        internal override OperationTypeEnum GetCompletedOperationType(ExecutionModeEnum executionMode, bool partial)
        {
            // Volume mode finishes one volume; any other mode finishes the service and its
            // affected volumes, whatever the partial flag says.
            if (executionMode == ExecutionModeEnum.Volume)
                return OperationTypeEnum.FinishVolume;
            return OperationTypeEnum.FinishSeviceAndAffectedVolumes;
        }

        public override async Task<bool> ProcessUnconfirmedServicesAsync(ServiceEntity service, OperationExecution execution, UnconfirmedServicesReturnEnum unconfirmedServicesReturn)
        {
            // The execution is expected to hold an entry keyed by this service's number.
            var serviceExecution = execution.ServicesExecution[service.Number];

            // Only the two confirmation types that need a confirmation with completed state are
            // handled here, and for them the method returns true even when the message was already
            // posted. Every other type returns false untouched.
            if (service.ConfirmOperation == ServiceConfirmationTypeEnum.UndeliveredOrPickingWithLabelConfirmationAndCompletedState
                || service.ConfirmOperation == ServiceConfirmationTypeEnum.UndeliveredOrPickingWithInPersonConfirmationAndCompletedState)
            {
                // The flag on the service execution keeps repeated calls from posting a second
                // message for the same service.
                if (!serviceExecution.HasGeneratedConfirmedOperation)
                {
                    // Recipient is the trimmed acknowledger, Sender is the service number, and
                    // Notes and Subject hold the enum names from the "G" format, for example the
                    // service type name and the return kind.
                    var msg = new Message
                    {
                        Date = execution.Date,
                        DueDate = execution.Date,
                        MessagePK = Guid.NewGuid().ToString(),
                        MessageText = TextSource.GetText("UnconfirmedServices_FinalizedPicking"),
                        MessageType = MessageTypeEnum.UnconfirmedServicesFinish,
                        Notes = service.ServiceType.ToString("G"),
                        Recipient = execution.AcknowledgedBy.Trim(),
                        RecordUID = Guid.Empty,
                        Sender = service.Number,
                        Source = MessageSourceEnum.System,
                        State = MessageStateEnum.Unread,
                        Subject = unconfirmedServicesReturn.ToString("G"),
                        TaskState = TaskStateEnum.NoTask
                    };

                    // MessagesList.Instance is itself awaited to get the list before the message
                    // is added.
                    await (await MessagesList.Instance).AddNewEntityAsync(msg);

                    // The flag is set only after the add completes, so a failed add leaves it
                    // false and a later call tries again.
                    serviceExecution.HasGeneratedConfirmedOperation = true;
                }

                return true;
            }

            return false;
        }

        protected override ServiceStateTypeEnum GetFinalizedState()
        {
            return ServiceStateTypeEnum.Finished;
        }

        public override int GetSignerNameMaxSize(ServiceEntity service)
        {
            return 30;
        }

        public override string GetPhotoSignerName(ServiceEntity service)
        {
            return SignerNameEnum.Customer.GetStringVal();
        }

        public override System.Collections.Generic.List<string> GetSignatureSignerName(ServiceEntity service)
        {
            // The only signer offered is the trimmed customer name, as a single-entry list.
            return new System.Collections.Generic.List<string>
            {
                service.CustomerName.Trim()
            };
        }

        public override string GetPointCornerCode(ServiceEntity serviceEntity)
        {
            return serviceEntity.PickingPointCode;
        }

        public override string GetPointCornerType(ServiceEntity serviceEntity)
        {
            return serviceEntity.PickingPointCodeType;
        }

        public override bool HasPointCorner(ServiceEntity serviceEntity)
        {
            return !(string.IsNullOrWhiteSpace(serviceEntity.PickingPointCode) || string.IsNullOrWhiteSpace(serviceEntity.PickingPointCodeType));
        }

        public override Task<string> GetDetailSourceImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_PICKING_REGULAR);
        }

        public override Task<string> GetDetailDestinationImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_DELIVERY_REGULAR);
        }

        protected override string GetPrimaryFormattedSubscriberNumber(ServiceEntity service)
        {
            // Deliver pickings show the subscriber number as primary. CollectInUserFranquise shows
            // it as secondary in the method below. Every other collect type shows it in neither
            // place.
            if (service.CollectType == CollectTypeEnum.Deliver)
            {
                return GetFormattedSubscriberNumber(service);
            }
            else
            {
                return string.Empty;
            }
        }

        protected override string GetSecondaryFormattedSubscriberNumber(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.CollectInUserFranquise)
            {
                return GetFormattedSubscriberNumber(service);
            }
            else
            {
                return string.Empty;
            }
        }

        public override string GetDestinationDepartment(ServiceEntity service)
        {
            // The customer department is the destination for Deliver and the origin for
            // CollectInUserFranquise. Every other collect type leaves both empty.
            if (service.CollectType == CollectTypeEnum.Deliver)
            {
                return service.CustomerDepartment;
            }
            else
            {
                return string.Empty;
            }
        }

        public override string GetOriginDepartment(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.CollectInUserFranquise)
            {
                return service.CustomerDepartment;
            }
            else
            {
                return string.Empty;
            }
        }

        public override string GetFormattedCollectType(ServiceEntity service)
        {
            // Collecting at another franchise appends location and third-party customer. Deliver
            // appends the service amount in the same euro format as the reimbursement text.
            if (service.CollectType == CollectTypeEnum.CollectInOtherFranquise)
            {
                return $"{service.CollectType.GetStringVal()} {service.ThirdPartyLocation} / {service.ThirdPartyCustomerName}";
            }
            else if (service.CollectType == CollectTypeEnum.Deliver)
            {
                return $"{service.CollectType.GetStringVal()} {service.ServiceAmount:0.00€}";
            }
            else
            {
                return service.CollectType.GetStringVal();
            }
        }

        public override string GetNotes(ServiceEntity service)
        {
            // Returns null, not an empty string, when PickingNotes is null.
            return service.PickingNotes?.Trim();
        }

        public override async Task<string> GetIssueNotesAsync(ServiceEntity service)
        {
            // Issue notes exist only for Incident services. When a local change exists it alone
            // decides, so an empty IssueNotes there gives an empty result without falling back to
            // the service's own Notes.
            if (service.UpToDateState == ServiceStateTypeEnum.Incident)
            {
                if (await ServicesLocalChangesFactory.ChangeExistsAsync(service.Number))
                {
                    var change = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                    if (!string.IsNullOrEmpty(change.IssueNotes))
                    {
                        return change.IssueNotes;
                    }
                }
                else if (!string.IsNullOrEmpty(service.Notes))
                {
                    return service.Notes;
                }
            }

            return string.Empty;
        }

        public override bool HasIssue(ServiceEntity service)
        {
            return service.UpToDateState == ServiceStateTypeEnum.Incident;
        }

        public override bool IsServiceTypeCompatible(ServiceTypeEnum serviceType)
        {
            return serviceType == ServiceTypeEnum.Picking
                || serviceType == ServiceTypeEnum.Exchange;
        }

        public override string GetPrimaryCustomerContact(ServiceEntity service)
        {
            return service.Customer2Contact;
        }

        protected override string GetSecondaryCustomerContact(ServiceEntity service)
        {
            return service.CustomerContact;
        }

        public override DateTime? GetTimeStartLimit(ServiceEntity service, bool returnNullByDefault = false)
        {
            if (!string.IsNullOrEmpty(service.TimeLimit2Start))
            {
                // The same parsing and fallback as in NonDocumentedPickingService: a non-matching
                // string throws, and an empty value gives DefaultTimeLimit unless null is
                // requested.
                return DateTime.ParseExact(service.TimeLimit2Start, ServiceEntity.TimeLimitFormat, System.Globalization.CultureInfo.CurrentCulture);
            }
            else if (!returnNullByDefault)
            {
                return DefaultTimeLimit;
            }
            else
            {
                return null;
            }
        }

        #endregion ServiceLogicBaseClass
    }
}
