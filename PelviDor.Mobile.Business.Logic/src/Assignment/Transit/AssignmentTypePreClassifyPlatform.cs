/*
 * Records platform pre-classification one scanned parcel at a time. AddAssignmentBarcode builds a
 * model with service number, pick type, notes, volume and an integer result, and sends it to the
 * operations factory at once. Submitting is turned off, and ProcessAssignmentsAsync does nothing.
 * GetOperationType maps every input to PreClassifyToPlatform, which is the only type
 * GetMobileOperationModelAsync builds an upload operation for. Usual expressions come from the
 * PreClassifyToPlatform context rather than the general assignment one.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using PelviDor.Mobile.Business.Entities.Common;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Libraries.Utilities;
    using JalvaNex.Libraries.Utilities.Extensions;
    using System;

    /// <summary>
    /// Pre-classification at a platform: each barcode is recorded with a classification result as
    /// soon as it is scanned.
    /// </summary>
    public class AssignmentTypePreClassifyPlatform : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Carga;

        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.PreClassifyPlatform;

        public override string BarcodeLabel => this.TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");

        public override bool HasAssignmentsList => false;

        public override bool CanAddNotes => true;

        public override bool CanUseUsualExpressions => true;

        /// <summary>
        /// Submit stays off because each read has already been sent; the no-op
        /// ProcessAssignmentsAsync below relies on this.
        /// </summary>
        public override bool CanSubmit => false;

        public override bool ShowsTotalVolumes => false;

        public override bool ShowsBarcodeDetails => true;

        public override bool MustAskConfirmationOnExitIfEmpty => false;

        public override bool IsConfirmationOnExitIfEmptyDefaultMessage => false;

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Both arguments are ignored, so a refused or non-documented read gets the same
            // operation type as an accepted one.
            return OperationTypeEnum.PreClassifyToPlatform;
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.PreClassifyToPlatform)
            {
                // Unlike the model in AddAssignmentBarcode, this one sets Franchise but no
                // ServiceNumber, Result or volume.
                var parameters = new MobileOperationPreClassifyServiceInPlatformModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes,
                };

                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, System.Guid.NewGuid());
            }
            // Any other operation type gives null, so a caller passing a different type gets no
            // upload operation.
            return null;
        }

        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            // Every service number passes, so service type never blocks a read here.
            return Task.FromResult(true);
        }

        /// <summary>
        /// An overload with an extra result argument rather than an override, so callers must use
        /// this type directly to pass the result.
        /// </summary>
        public void AddAssignmentBarcode(ServiceAssignment assignment, string barcode, PreClassifyResultEnum preClassifyResult)
        {
            // The result enum is stored as its underlying integer value, so the model carries a
            // number rather than a name.
            var parameters = new MobileOperationPreClassifyServiceInPlatformModel
            {
                ServiceNumber = assignment.ServiceNumber,
                PickType = assignment.PickType.GetIntValue(),
                Notes = assignment.Notes,
                Result = (int)preClassifyResult
            };

            // The volume goes into the model before it is dispatched, because the model is sent
            // right after this call.
            this.AddVolumeParameter(assignment, parameters);

            // Fire-and-forget: not awaited, and no service entity is passed, unlike the
            // pass-through platform.
            MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.PreClassifyToPlatform, parameters, System.Guid.NewGuid());
        }

        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressions = await this.UsualExpressionsFactory.LoadAndGetInstanceAsync();
            var usualExpressionsAssignment = usualExpressions.GetUsualExpressionsByContext(UsualExpressionContextEnum.PreClassifyToPlatform.GetStringVal());

            // Each expression becomes both key and value, so a repeated expression makes
            // ToDictionary throw.
            return usualExpressionsAssignment.ToDictionary(k => k, v => v).ToList();
        }

        /// <summary>
        /// Does nothing because every barcode was already recorded in AddAssignmentBarcode.
        /// </summary>
        public override Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // Gives back an already finished task whose bool result is not seen through the plain
            // Task return type.
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
