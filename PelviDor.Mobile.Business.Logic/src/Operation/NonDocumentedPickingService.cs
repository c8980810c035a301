/*
 * Answers the shared service logic base class for picking jobs that carry no documentation. Most
 * overrides return fixed values: empty texts, fixed image ids, a 30-character signer limit, and no
 * shipping-cost or client-id prompts. The rest read fields straight off the passed ServiceEntity.
 * The due interval is cached in a field that is refilled from general configuration each time the
 * base class reports a configuration change, and GetServiceDueInterval hands it back. Finalizing
 * ignores volumes and moves the parent service straight to Finished.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class NonDocumentedPickingService : ServiceLogicBaseClass
    {
        #region ServiceLogicBaseClass

        /// <summary>
        /// Cached due-notification interval for pickings. It stays 0 until
        /// OnConfigurationsChangedAsync has run once, so GetServiceDueInterval reports 0 before the
        /// first configuration change.
        /// </summary>
        private double _pickingDueInterval;

        protected override double GetServiceDueInterval()
        {
            return _pickingDueInterval;
        }

        protected override async Task OnConfigurationsChangedAsync(NotificationConfigurationsChangedMessage arg)
        {
            // The base handler runs before the interval is reloaded, so whatever the base class
            // refreshes is already in place when this field changes.
            await base.OnConfigurationsChangedAsync(arg);

            _pickingDueInterval = await GeneralConfiguration.GetPickingsDueNotification();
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
            // A point corner needs both the code and the type to be non-blank. For example, code
            // "A1" with a whitespace-only type gives false.
            return !(string.IsNullOrWhiteSpace(serviceEntity.PickingPointCode) || string.IsNullOrWhiteSpace(serviceEntity.PickingPointCodeType));
        }

        public override string GetCompletionTriesFormatted(ServiceEntity service)
        {
            // Zero tries gives an empty label. Any other count fills the template's placeholder,
            // for example 2 tries is formatted into the text as 2.
            if (service.UpToDateCompletionTries == 0)
            {
                return "";
            }
            else
            {
                return string.Format(TextSource.GetText("Label_Item_Pickings_CompletionTries_Template"), service.UpToDateCompletionTries);
            }
        }

        public override Task<string> GetDetailSourceImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_PICKING_REGULAR);
        }

        public override Task<string> GetDetailDestinationImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_DELIVERY_REGULAR);
        }

        public override string GetColorCategory(ServiceEntity service, bool handledNotAssignedAsAssigned)
        {
            return string.Empty;
        }

        public override string GetImageId(ServiceEntity service)
        {
            return IMAGEID_PICKING_UNKNOWN;
        }

        public override string GetFormattedCollectType(ServiceEntity service)
        {
            return string.Empty;
        }

        public override string GetNotes(ServiceEntity service)
        {
            return string.Empty;
        }

        public override Task<string> GetIssueNotesAsync(ServiceEntity service)
        {
            return Task.FromResult(string.Empty);
        }

        public override decimal GetReembursementAbs(ServiceEntity service)
        {
            // The amount is returned as stored, with no check of the reimbursement type, so it can
            // be non-zero even when nothing is reimbursed.
            return service.SourceAmountWithoutCommition;
        }

        public override decimal GetReembursement(ServiceEntity service)
        {
            // The signed value equals the absolute value here: no sign flip is applied for any
            // reimbursement type.
            return service.SourceAmountWithoutCommition;
        }

        public override bool MustSelectShippingCost(ServiceEntity service)
        {
            return false;
        }

        public override bool MustAskClientIdInValorization(ServiceEntity service)
        {
            return false;
        }

        public override string GetPhotoSignerName(ServiceEntity service)
        {
            return SignerNameEnum.Customer.GetStringVal();
        }

        public override List<string> GetSignatureSignerName(ServiceEntity service)
        {
            return new List<string>();
        }

        public override int GetSignerNameMaxSize(ServiceEntity service)
        {
            // The signer name entered for this service type is limited to 30 characters.
            return 30;
        }

        protected override ServiceStateTypeEnum GetFinalizedState()
        {
            return ServiceStateTypeEnum.Finished;
        }

        internal override OperationTypeEnum GetCompletedOperationType(ExecutionModeEnum executionMode, bool partial)
        {
            // Volume mode finishes only the single volume. Every other mode finishes the service
            // together with its affected volumes. The partial flag does not change the result.
            if (executionMode == ExecutionModeEnum.Volume)
                return OperationTypeEnum.FinishVolume;
            return OperationTypeEnum.FinishSeviceAndAffectedVolumes;
        }

        public override async Task<string> GetDetailMainInfoAsync(ServiceEntity service, bool online, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            var task = TextSource.GetText("Label_Item_ServiceDetails_PickingCompletionTries");
            var info = TextSource.GetText("Label_Item_ServiceDetails_NonDocumentedInfo");
            // The current-state text is fetched only for Incident services and is appended after a
            // line break. Otherwise the detail shows the fixed info text alone.
            var currentState = service.UpToDateState == ServiceStateTypeEnum.Incident ? $"{System.Environment.NewLine}{await GetCurrentStateAsync(service, states)}" : "";

            return string.Format("{0}{1}", info, currentState);
        }

        internal override async Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(OperationExecution operationExecution, ServiceExecution executionInfo, ServiceEntity service)
        {
            var result = await base.GetExecutionParamsAsync(operationExecution, executionInfo, service);

            // A null envelope number becomes an empty string, so the finalize model sent on never
            // carries null in this field.
            result.EnvelopeNumber = service.EnvelopeNumber ?? string.Empty;

            return result;
        }

        internal override async Task ChangeFinalizedStateAsync(ServiceExecution execution, string notes)
        {
            // The notes and any volume selection are ignored: the parent service always goes
            // directly to Finished.
            await ServicesLocalChangesFactory.ChangeServiceStateAsync(execution.Parent, ServiceStateTypeEnum.Finished);
        }

        public override bool IsServiceTypeCompatible(ServiceTypeEnum serviceType)
        {
            return serviceType == ServiceTypeEnum.Picking || serviceType == ServiceTypeEnum.Exchange;
        }

        public override bool CanBeAssigned(ServiceEntity service)
        {
            // A service already assigned to the current user can be taken again only while it is
            // in Incident. A service not assigned to the current user can always be assigned.
            if (service.IsAssignedToCurrentUser())
            {
                return service.UpToDateState == ServiceStateTypeEnum.Incident;
            }
            else
            {
                return true;
            }
        }

        public override string GetPrimaryCustomerContact(ServiceEntity service)
        {
            // The primary contact comes from Customer2Contact and the secondary one from
            // CustomerContact, the reverse of what the names suggest.
            return service.Customer2Contact;
        }

        protected override string GetSecondaryCustomerContact(ServiceEntity service)
        {
            return service.CustomerContact;
        }

        public override string GetTimeLimitFormatted(ServiceEntity service, bool includeDate = true)
        {
            return "";
        }

        public override System.DateTime? GetTimeStartLimit(ServiceEntity service, bool returnNullByDefault = false)
        {
            if (!string.IsNullOrEmpty(service.TimeLimit2Start))
            {
                // TimeLimit2Start is parsed with ServiceEntity.TimeLimitFormat in the current
                // culture, and a string that does not match throws. A null or empty value falls
                // back to DefaultTimeLimit, or to null when returnNullByDefault is true.
                return System.DateTime.ParseExact(service.TimeLimit2Start, ServiceEntity.TimeLimitFormat, System.Globalization.CultureInfo.CurrentCulture);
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

        public override Task<string> GetDetailMainInfoImageIdAsync(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_PICKING_UNKNOWN);
        }

        public override ParametersEnum GetGeofenceRadiusParameter()
        {
            return ParametersEnum.BussinessCardGeofenceRadius;
        }
        #endregion
    }
}
