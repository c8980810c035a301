/*
 * Pass-through-platform assignment type with no submit step and no assignment list: each scanned
 * barcode immediately sends a PassThroughPlatform operation from AddAssignmentBarcode, and
 * ProcessAssignmentsAsync does nothing. The barcode's volumes are appended to the assignment notes
 * before sending, and usual expressions come from the PassThroughPlatform context.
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
    using PelviDor.Mobile.Business.Logic.Common;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Libraries.Utilities;
    using JalvaNex.Libraries.Utilities.Extensions;

    internal class AssignmentTypePassThroughPlatform : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Carga;

        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.PASS_THROUGH_PLATFORM;

        public override bool CanAddNotes => true;

        public override bool CanSubmit => false;

        public override bool HasAssignmentsList => false;

        public override bool CanUseUsualExpressions => true;

        public override bool ShowsTotalVolumes => false;

        public override string BarcodeLabel => this.TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");

        public override bool ShowsBarcodeDetails => true;

        public override bool MustAskConfirmationOnExitIfEmpty => false;

        public override bool IsConfirmationOnExitIfEmptyDefaultMessage => false;

        /// <summary>
        /// Every assignment result maps to PassThroughPlatform.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.PassThroughPlatform;
        }

        /// <summary>
        /// Only PassThroughPlatform yields a model, without a ServiceNumber; any other type returns
        /// null.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.PassThroughPlatform)
            {
                var parameters = new MobileOperationPassThroughPlatformModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes,
                };

                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, System.Guid.NewGuid());
            }
            return null;
        }

        /// <summary>
        /// Every service number is accepted.
        /// </summary>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// No operations are sent here, since each barcode is already sent in AddAssignmentBarcode.
        /// </summary>
        public override Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            return Task.FromResult(true);
        }

        public override void AddAssignmentBarcode(ServiceAssignment assingment, string barcode)
        {
            // Volumes accumulate in Notes on every scan: Notes "a" and volumes "3" gives "a 3",
            // and empty Notes gives " 3".
            var volumes = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
            assingment.Notes = string.Format("{0} {1}", assingment.Notes, volumes);

            // The empty service comes from the assignment type registered for the assignment's own
            // type, which may differ from this class.
            var service = AssignmentTypeFactory.GetAssignmetType(assingment.AssignmentType)
                .GetEmptyService(assingment.ServiceNumber, assingment.Franchise);

            // Unlike GetMobileOperationModelAsync, this model carries the service number and the
            // volume parameter, but no Franchise.
            var parameters = new MobileOperationPassThroughPlatformModel
            {
                ServiceNumber = service.Number,
                PickType = assingment.PickType.GetIntValue(),
                Notes = assingment.Notes,
            };

            this.AddVolumeParameter(assingment, parameters);
            // The returned task is not awaited, so this void method returns before the operation
            // finishes.
            MobileOperationsFactory.ProcessOperationAsync(service, OperationTypeEnum.PassThroughPlatform, parameters, System.Guid.NewGuid());
        }

        /// <summary>
        /// Pairs have the expression text as both key and value; duplicate expressions would make
        /// ToDictionary throw.
        /// </summary>
        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressions = await this.UsualExpressionsFactory.LoadAndGetInstanceAsync();
            var usualExpressionsAssignment = usualExpressions.GetUsualExpressionsByContext(UsualExpressionContextEnum.PassThroughPlatform.GetStringVal());

            return usualExpressionsAssignment.ToDictionary(k => k, v => v).ToList();
        }
    }
}
