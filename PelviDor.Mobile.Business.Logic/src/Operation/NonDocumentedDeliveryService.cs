/*
 * Supplies ServiceLogicBaseClass overrides for non-documented deliveries, most of which return
 * fixed answers. Color, notes, issue notes, collect type and time-limit text are empty, the list
 * and main-info images are the unknown-delivery image, and no signature signer names are offered.
 * It keeps the same due interval as DeliveryService, 0 until a configuration-changed message
 * reloads it. Finalizing sets the parent service Finalized directly without any volume or
 * partial-delivery handling, and the completed operation type ignores the partial flag.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class NonDocumentedDeliveryService : ServiceLogicBaseClass
    {
        #region Fields

        /// <summary>
        /// Deliveries due-notification value; it stays 0 until the first
        /// OnConfigurationsChangedAsync completes.
        /// </summary>
        private double _deliveryDueInterval = 0;

        #endregion

        #region Methods

        protected override double GetServiceDueInterval()
        {
            return _deliveryDueInterval;
        }

        /// <summary>
        /// The base handler finishes before the interval is re-read from the general configuration.
        /// </summary>
        protected override async Task OnConfigurationsChangedAsync(NotificationConfigurationsChangedMessage arg)
        {
            await base.OnConfigurationsChangedAsync(arg);

            _deliveryDueInterval = await ServiceLogicBaseClass.GeneralConfiguration.GetDeliveriesDueNotification();
        }

        /// <summary>
        /// Returns "" for every service and ignores both arguments.
        /// </summary>
        public override string GetColorCategory(ServiceEntity service, bool handledNotAssignedAsAssigned)
        {
            return "";
        }

        public override string GetImageId(ServiceEntity service)
        {
            return IMAGEID_DELIVERY_UNKNOWN;
        }

        public override string GetCompletionTriesFormatted(ServiceEntity service)
        {
            string result = "";

            // Zero tries give ""; any other count fills the localized template's placeholder.
            if (service.UpToDateCompletionTries != 0)
            {
                result = String.Format(TextSource.GetText("Label_Item_Deliveries_CompletionTries_Template"), service.UpToDateCompletionTries);
            }

            return result;
        }

        public override ParametersEnum GetGeofenceRadiusParameter()
        {
            return ParametersEnum.DeliveryGeofenceRadius;
        }

        /// <summary>
        /// An unassigned service is always assignable. One assigned to the current user can be
        /// reassigned only while it is in incident or its trimmed final state is "16"; a null final
        /// state becomes "" before the comparison.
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
                || finalState == "16";
        }

        /// <summary>
        /// Returns ServiceReimbursement whatever the reimbursement type, with no NoReimbursement
        /// check.
        /// </summary>
        public override Decimal GetReembursementAbs(ServiceEntity service)
        {
            return service.ServiceReimbursement;
        }
        
        public override Decimal GetReembursement(ServiceEntity service)
        {
            return service.ServiceReimbursement;
        }

        public override bool MustSelectShippingCost(ServiceEntity service)
        {
            return false;
        }

        public override bool MustAskClientIdInValorization(ServiceEntity service)
        {
            return false;
        }

        /// <summary>
        /// The parent service is set to Finalized directly, whatever the volume management or
        /// partial flag, and the task is returned without awaiting it here.
        /// </summary>
        internal override Task ChangeFinalizedStateAsync(ServiceExecution execution, string notes)
        {
            return ServicesLocalChangesFactory.ChangeServiceStateAsync(execution.Parent, ServiceStateTypeEnum.Finalized);
        }

        internal override async Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(OperationExecution operationExecution, ServiceExecution executionInfo, ServiceEntity service)
        {
            var result = await base.GetExecutionParamsAsync(operationExecution, executionInfo, service);
            // The partial flag is still copied into the finalize model, even though the completed
            // operation type ignores it.
            result.PartialDelivery = executionInfo.PartialDelivery;
            return result;
        }

        /// <summary>
        /// Only the execution mode matters, so Express with partial true still gives
        /// FinalizedMobileOperationDeliveryExpress.
        /// </summary>
        internal override OperationTypeEnum GetCompletedOperationType(ExecutionModeEnum executionMode, bool partial)
        {
            return executionMode == ExecutionModeEnum.Express ? OperationTypeEnum.FinalizedMobileOperationDeliveryExpress : OperationTypeEnum.FinalizedMobileOperationDelivery;
        }

        protected override ServiceStateTypeEnum GetFinalizedState()
        {
            return ServiceStateTypeEnum.Finalized;
        }

        public override string GetPointCornerCode(ServiceEntity serviceEntity)
        {
            return serviceEntity.DeliveryPointCode;
        }

        public override string GetPointCornerType(ServiceEntity serviceEntity)
        {
            return serviceEntity.DeliveryPointCodeType;
        }

        public override bool HasPointCorner(ServiceEntity serviceEntity)
        {
            return !String.IsNullOrWhiteSpace(serviceEntity.DeliveryPointCode) && !String.IsNullOrWhiteSpace(serviceEntity.DeliveryPointCodeType);
        }

        public override Task<string> GetDetailSourceImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_DELIVERY_REGULAR);
        }

        public override Task<string> GetDetailDestinationImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_PICKING_REGULAR);
        }

        /// <summary>
        /// The main text is the localized non-documented label. For an incident service, a new line
        /// and the text from GetCurrentStateAsync follow; otherwise nothing is appended. The online
        /// flag and point corners are not used.
        /// </summary>
        public override async Task<string> GetDetailMainInfoAsync(ServiceEntity service, bool online, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            string stateInfo = service.UpToDateState == ServiceStateTypeEnum.Incident ? Environment.NewLine + await GetCurrentStateAsync(service, states) : "";
            return String.Format("{0}{1}", TextSource.GetText("Label_Item_ServiceDetails_NonDocumentedInfo"), stateInfo);
        }

        public override string GetFormattedCollectType(ServiceEntity service)
        {
            return "";
        }

        public override string GetNotes(ServiceEntity service)
        {
            return "";
        }

        public override Task<string> GetIssueNotesAsync(ServiceEntity service)
        {
            return Task.FromResult("");
        }

        public override string GetPhotoSignerName(ServiceEntity service)
        {
            return SignerNameEnum.DestinationAuthorized.GetStringVal();
        }

        /// <summary>
        /// Always an empty list, so there are no signature signer names to pick from.
        /// </summary>
        public override List<string> GetSignatureSignerName(ServiceEntity service)
        {            
            return new List<string>();
        }

        /// <summary>
        /// Signer names are limited to 23 characters.
        /// </summary>
        public override int GetSignerNameMaxSize(ServiceEntity service)
        {
            return 23;
        }

        public override bool IsServiceTypeCompatible(ServiceTypeEnum serviceType)
        {
            // Only Impromptu and Express service types are compatible.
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
        /// Returns "" whatever includeDate is, so no time limit text is shown.
        /// </summary>
        public override string GetTimeLimitFormatted(ServiceEntity service, bool includeDate = true)
        {
            return "";
        }

        /// <summary>
        /// A non-empty TimeLimitStart is parsed exactly with ServiceEntity.TimeLimitFormat and
        /// throws FormatException if the text doesn't match. An empty value gives null when
        /// requested, otherwise DefaultTimeLimit.
        /// </summary>
        public override DateTime? GetTimeStartLimit(ServiceEntity service, bool returnNullByDefault = false)
        {
            if (!string.IsNullOrEmpty(service.TimeLimitStart))
            {
                return DateTime.ParseExact(service.TimeLimitStart, ServiceEntity.TimeLimitFormat, CultureInfo.CurrentCulture);
            }
            return returnNullByDefault ? default(Nullable<DateTime>) : this.DefaultTimeLimit;
        }

        /// <summary>
        /// The main-info image is the unknown-delivery image, the same one GetImageId returns.
        /// </summary>
        public override Task<string> GetDetailMainInfoImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_DELIVERY_UNKNOWN);
        }

        #endregion

    }
}
