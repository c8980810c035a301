/*
 * Supplies the delivery rules that ServiceLogicBaseClass calls for a ServiceEntity: list color and
 * icon, geofence and assignment eligibility, reimbursement amounts, signer names, contact and
 * department fields, and what finalizing a delivery does to local state. Most members return a
 * value computed only from the entity's state, collect type, commission type and reimbursement
 * type. The only state this class keeps is the due interval, which stays 0 until a
 * configuration-changed message reloads it; the base class reads it through GetServiceDueInterval.
 * Deleting a service queues an upload operation, processing an unconfirmed service adds a draft
 * message, and finalizing records issues or state changes through ServicesLocalChangesFactory.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class DeliveryService : ServiceLogicBaseClass
    {
        #region Fields

        /// <summary>
        /// Holds the deliveries due-notification value read from the general configuration; it is 0
        /// from construction until the first OnConfigurationsChangedAsync completes.
        /// </summary>
        private double _deliveryDueInterval = 0;

        #endregion

        #region Methods

        protected override double GetServiceDueInterval()
        {
            return _deliveryDueInterval;
        }

        /// <summary>
        /// The base handler is awaited before the interval is re-read, so until the second await
        /// finishes GetServiceDueInterval still returns the previous value.
        /// </summary>
        protected override async Task OnConfigurationsChangedAsync(NotificationConfigurationsChangedMessage arg)
        {
            await base.OnConfigurationsChangedAsync(arg);

            _deliveryDueInterval = await ServiceLogicBaseClass.GeneralConfiguration.GetDeliveriesDueNotification();
        }


        /// <summary>
        /// The checks run in a fixed order: a messenger ID of "00000" with the flag false returns
        /// yellow, then incident, then overdue, then white. For example, an incident service with
        /// messenger "00000" and the flag false is yellow, not orange; with the flag true the same
        /// service is orange.
        /// </summary>
        public override string GetColorCategory(ServiceEntity service, bool handleNonDocumentedAsDocumented)
        {
            string result;

            if (service.UpToDateMessengerID == "00000" && !handleNonDocumentedAsDocumented)
            {
                result = "yellow";
            }
            else
            {
                if (service.UpToDateState == ServiceStateTypeEnum.Incident)
                {
                    result = "orange";
                }
                else
                {
                    // Overdue is tested against the current time, so the same service can turn
                    // from white to red as time passes without any change to its data.
                    if (IsOverdueService(service, DateTimeExtensions.GetCurrentDateTime(DateTime.Now)))
                    {
                        result = "red";
                    }
                    else
                    {
                        result = "white";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The incident check comes before the finalized check, and both come before the overdue
        /// test, so a finalized service never gets the late image even if its time has passed.
        /// </summary>
        public override string GetImageId(ServiceEntity service)
        {
            string result;

            if (service.UpToDateState == ServiceStateTypeEnum.Incident)
            {
                result = IMAGEID_DELIVERY_INCIDENT;
            }
            else
            {
                if (service.UpToDateState == ServiceStateTypeEnum.Finalized)
                {
                    result = IMAGEID_DELIVERY_COMPLETED;
                }
                else
                {
                    if (IsOverdueService(service, DateTimeExtensions.GetCurrentDateTime(DateTime.Now)))
                    {
                        result = IMAGEID_DELIVERY_LATE;
                    }
                    else
                    {
                        result = IMAGEID_DELIVERY_REGULAR;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Zero tries give an empty string; any other count, negative included, fills the localized
        /// template, so 2 tries replaces {0} in the template with 2.
        /// </summary>
        public override string GetCompletionTriesFormatted(ServiceEntity service)
        {
            string result = "";

            if (service.UpToDateCompletionTries != 0)
            {
                result = String.Format(TextSource.GetText("Label_Item_Deliveries_CompletionTries_Template"), service.UpToDateCompletionTries);
            }

            return result;
        }

        /// <summary>
        /// All five conditions must hold. The awaited bit-field lookup always runs first, and the
        /// remaining checks short-circuit left to right. The final state must equal "16" exactly,
        /// with no trimming.
        /// </summary>
        public override async Task<bool> AllowsGeofence(ServiceEntity service)
        {
            return await ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.GeoLocalitzation, service)
                && service.IsAssignedToCurrentUser()
                && service.FinalState == "16"
                && service.HasGpsLocation
                && !service.HasCreatedGeofenceMO;
        }

        /// <summary>
        /// Deliveries take their geofence radius from the DeliveryGeofenceRadius parameter.
        /// </summary>
        public override ParametersEnum GetGeofenceRadiusParameter()
        {
            return ParametersEnum.DeliveryGeofenceRadius;
        }

        /// <summary>
        /// The base deletion handling is awaited first; an unassigned model with service type "E"
        /// is then built and queued in MobileOperationsList.
        /// </summary>
        public override async Task ServiceDeletedAsync(ServiceEntity service)
        {
            await base.ServiceDeletedAsync(service);

            // Building message
            var mobileOperationModel = new MobileOperationServiceUnassignedModel
            {
                ServiceNumber = service.Number,
                Guid = service.RecordUID.ToString(),
                Messenger = service.AssignedMessengerID,
                ServiceType = "E",
            };

            // IsDeliveryType() chooses the operation type passed to the factory; the
            // AddOperationAsync call below always passes MobileOperationServiceUnassigned, and
            // each call gets its own new Guid.
            OperationTypeEnum operationType = service.IsDeliveryType() ? OperationTypeEnum.MobileOperationServiceUnassigned : OperationTypeEnum.MobileOperationDeliveryUnassigned;
            var uploadable = await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperationModel, Guid.NewGuid());
            // Details and AuxId both carry the service number and Information carries the assigned
            // messenger; these are set after the factory returns.
            uploadable.Details = service.Number;
            uploadable.Information = service.AssignedMessengerID;
            uploadable.AuxId = service.Number;

            await MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.MobileOperationServiceUnassigned, uploadable, Guid.NewGuid());
        }

        /// <summary>
        /// Notifies only when the local copy was not assigned to the current user and the updated
        /// copy passes the single-service check below. In effect this means the service has just
        /// become assigned to this user through an ALVIVO change while the configuration is on.
        /// </summary>
        public override async Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity localService, ServiceEntity updatedService)
        {
            var mustNotify = !localService.IsAssignedToCurrentUser();
            if (mustNotify)
            {
                mustNotify = await MustNotifyChangeFromFranchiseAsync(updatedService);
            }
            return mustNotify;
        }

        /// <summary>
        /// The InformIncidentsFranchisee configuration is fetched and cast to ConfigurationBoolean
        /// on every call, before any of the service checks are evaluated.
        /// </summary>
        public override async Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity service)
        {
            var config = await ServiceLogicBaseClass.GeneralConfiguration.GetConfigurationAsync(Libraries.Interfaces.Configuration.ConfigurationTypeEnum.InformIncidentsFranchisee);

            return service.IsAssignedToCurrentUser()
                && service.LastChangeSource == LastChangeSourceEnum.ALVIVO
                && (config as Libraries.Interfaces.Configuration.ConfigurationBoolean).GetValue();
        }

        /// <summary>
        /// A service not assigned to the current user can always be assigned. One already assigned
        /// to this user can be reassigned only while it is in incident or its trimmed final state
        /// is "72".
        /// </summary>
        public override bool CanBeAssigned(ServiceEntity service)
        {
            if (!service.IsAssignedToCurrentUser())
            {
                return true;
            }
            //aqui estará assignado al usuario actual
            var finalState = string.IsNullOrEmpty(service.FinalState) ? "" : service.FinalState.Trim();

            return service.UpToDateState == ServiceStateTypeEnum.Incident
                || finalState == "72";
        }

        /// <summary>
        /// NoReimbursement gives 0; any other type returns the stored ServiceReimbursement
        /// unchanged.
        /// </summary>
        public override Decimal GetReembursementAbs(ServiceEntity service)
        {
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.NoReimbursement)
            {
                return 0m;
            }
            return service.ServiceReimbursement;
        }

        /// <summary>
        /// Same result as GetReembursementAbs: 0 for NoReimbursement, otherwise
        /// ServiceReimbursement as stored.
        /// </summary>
        public override Decimal GetReembursement(ServiceEntity service)
        {
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.NoReimbursement)
            {
                return 0m;
            }
            return service.ServiceReimbursement;
        }

        /// <summary>
        /// Only the ConCobyEnt collect type requires choosing a shipping cost.
        /// </summary>
        public override bool MustSelectShippingCost(ServiceEntity service)
        {
            return service.CollectType == CollectTypeEnum.ConCobyEnt;
        }

        public override bool MustAskClientIdInValorization(ServiceEntity service)
        {
            // Both conditions are needed: a Destino commission and a GastoEnvio reimbursement.
            return service.CommitionType == ServiceCommitionTypeEnum.Destino && service.ReimbursementType == ServiceReimbursementTypeEnum.GastoEnvio;
        }

        public override bool CanRejectOffers(ServiceEntity serviceEntity)
        {
            return serviceEntity.CollectType == CollectTypeEnum.ConCobyEnt;
        }

        /// <summary>
        /// serviceFinished starts true, so the parent service is finalized for Multiple without
        /// partial delivery and for any volume management other than the two handled cases.
        /// Multiple with partial delivery records an issue in state "AE0599" and leaves the service
        /// unfinished. IndividualReading finalizes the execution's volumes and finalizes the parent
        /// only when CheckVolumesFinalizedAsync returns true.
        /// </summary>
        internal override async Task ChangeFinalizedStateAsync(ServiceExecution execution, string notes)
        {
            bool serviceFinished = true;

            switch (execution.VolumeManagement)
            {
                case VolumesManagementEnum.Multiple:
                    if (execution.PartialDelivery)
                    {
                        var state = await Mvx.IoCProvider.Resolve<IStatesList>().GetStateByG3CodeAsync("AE0599");
                        // The issue carries the caller's notes and the logged user's ID, and is
                        // recorded against the execution's service number.
                        await ServicesLocalChangesFactory.AddServiceIssueAsync(execution.ServiceNumber, state, notes, ServiceLogicBaseClass.LoggedUser.User.UserID, await AllServices.Instance, false);

                        serviceFinished = false;
                    }
                    break;
                case VolumesManagementEnum.IndividualReading:
                    // The volume state change is awaited before CheckVolumesFinalizedAsync, so the
                    // check runs against the updated volumes.
                    await ServicesLocalChangesFactory.ChangeVolumesStateAsync(execution, ServiceStateTypeEnum.Finalized);
                    serviceFinished = await CheckVolumesFinalizedAsync(execution);
                    break;
            }

            if (serviceFinished) await this.ServicesLocalChangesFactory.ChangeServiceStateAsync(execution.Parent, ServiceStateTypeEnum.Finalized);
        }

        internal override async Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(OperationExecution operationExecution, ServiceExecution executionInfo, ServiceEntity service)
        {
            var result = await base.GetExecutionParamsAsync(operationExecution, executionInfo, service);
            // Copies the partial-delivery flag onto the model built by the base class, so the
            // finalize parameters say whether the delivery was partial.
            result.PartialDelivery = executionInfo.PartialDelivery;
            return result;
        }

        /// <summary>
        /// The two inputs map to four types: Express and partial give
        /// FinalizedMobileOperationPartialDeliveryExpress, and Express alone gives
        /// FinalizedMobileOperationDeliveryExpress. The non-express pair is the same without the
        /// Express suffix.
        /// </summary>
        internal override OperationTypeEnum GetCompletedOperationType(ExecutionModeEnum executionMode, bool partial)
        {
            OperationTypeEnum operationType;

            if (executionMode == ExecutionModeEnum.Express)
            {
                operationType = partial ? OperationTypeEnum.FinalizedMobileOperationPartialDeliveryExpress : OperationTypeEnum.FinalizedMobileOperationDeliveryExpress;
            }
            else
            {
                operationType = partial ? OperationTypeEnum.FinalizedMobileOperationPartialDelivery : OperationTypeEnum.FinalizedMobileOperationDelivery;
            }

            return operationType;
        }

        /// <summary>
        /// Returns true only for ConfirmedByMessage or RefusedByMessage; every other confirmation
        /// type returns false and has no side effect.
        /// </summary>
        public override async Task<bool> ProcessUnconfirmedServicesAsync(ServiceEntity service, OperationExecution execution, UnconfirmedServicesReturnEnum unconfirmedServicesReturn)
        {
            var serviceExecution = execution.ServicesExecution[service.Number];
            if (service.ConfirmOperation == ServiceConfirmationTypeEnum.ConfirmedByMessage || service.ConfirmOperation == ServiceConfirmationTypeEnum.RefusedByMessage)
            {
                // Creamos el mensaje con la opción escogida para que lo procese el transportista
                if (!serviceExecution.HasGeneratedConfirmedOperation)
                {
                    // Builds a pending draft message to the trimmed AcknowledgedBy. The service
                    // number is the sender, the service type name goes in Notes, and the chosen
                    // return option's name is the subject.
                    var msg = new Entities.Messaging.Message
                    {
                        Date = execution.Date,
                        DueDate = execution.Date,
                        MessagePK = Guid.NewGuid().ToString(),
                        MessageText = TextSource.GetText("UnconfirmedServices_FinalizedDelivery"),
                        MessageType = Entities.Messaging.MessageTypeEnum.DIN,
                        Notes = service.ServiceType.ToString("G"),
                        Recipient = execution.AcknowledgedBy.Trim(),
                        RecordUID = Guid.Empty,
                        Sender = service.Number,
                        Source = Entities.Messaging.MessageSourceEnum.BBDD,
                        State = Entities.Messaging.MessageStateEnum.Draft,
                        Subject = unconfirmedServicesReturn.ToString("G"),
                        TaskState = Entities.Messaging.TaskStateEnum.Pending
                    };
                    var msgList = await Messaging.MessagesList.Instance;
                    await msgList.AddNewEntityAsync(msg);

                    serviceExecution.HasGeneratedConfirmedOperation = true;
                }

                return true;
            }
            return false;
        }

        protected override ServiceStateTypeEnum GetFinalizedState()
        {
            return ServiceStateTypeEnum.Finalized;
        }


        /// <summary>
        /// Delivery signer names are limited to 23 characters.
        /// </summary>
        public override int GetSignerNameMaxSize(ServiceEntity service)
        {
            return 23;
        }

        public override string GetPhotoSignerName(ServiceEntity service)
        {
            return SignerNameEnum.DestinationAuthorized.GetStringVal();
        }

        /// <summary>
        /// A non-blank customer contact comes first, then the customer name, both trimmed. For
        /// example, contact " Reception " and name "Store" give ["Reception", "Store"], while a
        /// null contact gives just ["Store"].
        /// </summary>
        public override List<string> GetSignatureSignerName(ServiceEntity service)
        {
            List<string> result = new List<string>();

            if (!String.IsNullOrEmpty((service.CustomerContact ?? "").Trim()))
            {
                result.Add(service.CustomerContact.Trim());
            }

            result.Add(service.CustomerName.Trim());
            return result;
        }
        
        /// <summary>
        /// For deliveries, point corners come from the delivery point code and type fields.
        /// </summary>
        public override string GetPointCornerCode(ServiceEntity serviceEntity)
        {
            return serviceEntity.DeliveryPointCode;
        }

        public override string GetPointCornerType(ServiceEntity serviceEntity)
        {
            return serviceEntity.DeliveryPointCodeType;
        }

        /// <summary>
        /// A point corner exists only when both the code and the type have non-whitespace text.
        /// </summary>
        public override bool HasPointCorner(ServiceEntity serviceEntity)
        {
            return !String.IsNullOrWhiteSpace(serviceEntity.DeliveryPointCode) && !String.IsNullOrWhiteSpace(serviceEntity.DeliveryPointCodeType);
        }

        /// <summary>
        /// In the detail view the source shows the regular delivery image and the destination shows
        /// the regular picking image.
        /// </summary>
        public override Task<string> GetDetailSourceImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_DELIVERY_REGULAR);
        }

        public override Task<string> GetDetailDestinationImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_PICKING_REGULAR);
        }

        /// <summary>
        /// The primary subscriber number is shown only for ConCobyEnt and the secondary one only
        /// for ConCobyVol; every other collect type gives empty strings for both.
        /// </summary>
        protected override string GetPrimaryFormattedSubscriberNumber(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.ConCobyEnt)
            {
                return GetFormattedSubscriberNumber(service);
            }
            else
            {
                return "";
            }
        }

        protected override string GetSecondaryFormattedSubscriberNumber(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.ConCobyVol)
            {
                return GetFormattedSubscriberNumber(service);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The customer department appears as destination for ConCobyEnt and as origin for
        /// ConCobyVol, otherwise empty.
        /// </summary>
        public override string GetDestinationDepartment(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.ConCobyEnt)
            {
                return service.CustomerDepartment;
            }
            else
            {
                return "";
            }
        }

        public override string GetOriginDepartment(ServiceEntity service)
        {
            if (service.CollectType == CollectTypeEnum.ConCobyVol)
            {
                return service.CustomerDepartment;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// ThirdPartyReception appends the location and the customer name separated by a slash.
        /// ConCobyEnt appends the amount with the custom format 0.00€, so 12.5 becomes 12.50€ using
        /// the current culture's decimal separator. Other types show only their string value.
        /// </summary>
        public override string GetFormattedCollectType(ServiceEntity service)
        {
            string result = "";

            if (service.CollectType == CollectTypeEnum.ThirdPartyReception)
            {
                result += String.Format("{0} {1} / {2}", service.CollectType.GetStringVal(), service.ThirdPartyLocation, service.ThirdPartyCustomerName);
            }
            else if (service.CollectType == CollectTypeEnum.ConCobyEnt)
            {
                result += String.Format("{0} {1:0.00€}", service.CollectType.GetStringVal(), service.ServiceAmount);
            }
            else
            {
                result += service.CollectType.GetStringVal();
            }

            return result;
        }

        public override string GetNotes(ServiceEntity service)
        {
            // Returns null when DeliveryNotes is null, otherwise the trimmed notes.
            return service.DeliveryNotes?.Trim();
        }

        /// <summary>
        /// Only incident services have issue notes. If a local change exists for the service, only
        /// its IssueNotes are used, and service.Notes is ignored even when IssueNotes is empty.
        /// Without a local change, service.Notes is used. Every other path returns "".
        /// </summary>
        public override async Task<string> GetIssueNotesAsync(ServiceEntity service)
        {
            if (service.UpToDateState == ServiceStateTypeEnum.Incident)
            {
                if (await ServicesLocalChangesFactory.ChangeExistsAsync(service.Number))
                {
                    var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);

                    if (!String.IsNullOrEmpty(localChange.IssueNotes))
                    {
                        return localChange.IssueNotes;
                    }
                }
                else if (!String.IsNullOrEmpty(service.Notes))
                {
                    return service.Notes;
                }
            }

            return "";
        }

        public override bool HasIssue(ServiceEntity service)
        {
            return service.UpToDateState == ServiceStateTypeEnum.Incident;
        }

        public override bool IsServiceTypeCompatible(ServiceTypeEnum serviceType)
        {
            // Only Impromptu and Express service types are compatible with this logic.
            return serviceType == ServiceTypeEnum.Impromptu || serviceType == ServiceTypeEnum.Express;
        }

        public override string GetPrimaryCustomerContact(ServiceEntity service)
        {
            return service.CustomerContact;
        }

        protected override string GetSecondaryCustomerContact(ServiceEntity service)
        {
            return service.Customer2Contact;
        }

        /// <summary>
        /// A non-empty TimeLimitStart is parsed with ServiceEntity.TimeLimitFormat in the current
        /// culture, and ParseExact throws FormatException if the text doesn't match. An empty value
        /// gives null when returnNullByDefault is true, otherwise DefaultTimeLimit.
        /// </summary>
        public override DateTime? GetTimeStartLimit(ServiceEntity service, bool returnNullByDefault = false)
        {
            if (!string.IsNullOrEmpty(service.TimeLimitStart))
            {
                return DateTime.ParseExact(service.TimeLimitStart, ServiceEntity.TimeLimitFormat, CultureInfo.CurrentCulture);
            }
            return returnNullByDefault ? default(Nullable<DateTime>) : this.DefaultTimeLimit;
        }
        #endregion
    }
}
