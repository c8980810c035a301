/*
 * Builds the upload operations for review-in-platform assignments. ProcessAssignmentsAsync resets
 * the batch state, gives each assignment a fresh Guid tied to its service number, saves the batch
 * photos once and then passes the assignments to the base processing. AddServicesAsync reads that
 * shared state: for each assignment that is not refused, it looks up the Guid by service number
 * and has ProcessAddInPlatformAsync build an operation on an empty service that carries that Guid,
 * the photo save result and the saved file names. ProcessAssignmentsAsync must therefore run
 * before AddServicesAsync for a batch, or the lookups see stale or empty state.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    internal class AssignmentTypeReviewInPlatform : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Assignment;
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ReviewInPlatform;
        public override bool CanAddNotes => true;
        public override bool CanUseUsualExpressions => true;
        public override bool CanAddPhotos => true;
        public override string BarcodeLabel => TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool CreateImmeadiateMoOnServiceRefused => true;
        public override bool ShowAcceptIconOnSubmit => true;

        /// <summary>
        /// Maps each Guid made in ProcessAssignmentsAsync to an assignment's service number; the
        /// same Guids go to SavePhotosAsync and later become the operation ids in AddServicesAsync.
        /// </summary>
        private Dictionary<Guid, string> _operationIds = new Dictionary<Guid, string>();
        /// <summary>
        /// Batch-wide photo outcome, timestamp and saved file names, all overwritten by
        /// ProcessAssignmentsAsync and copied into every operation the batch builds.
        /// </summary>
        private ImageSaveEnum _photosSaveResult = ImageSaveEnum.Ok;
        private DateTime _assignmentDate = DateTime.Now.GetCurrentDateTime();
        private List<string> _imagesFileNames = new List<string>();

        /// <summary>
        /// The arguments are ignored and every case maps to Assignment_ReviewInPlatform, so the
        /// default value passed by ProcessAddInPlatformAsync still yields this type.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.Assignment_ReviewInPlatform;
        }

        /// <summary>
        /// Only Assignment_ReviewInPlatform gets a model and any other type returns null; unlike
        /// the batch path, this operation gets a new Guid rather than one from _operationIds and
        /// carries no image data.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.Assignment_ReviewInPlatform)
            {
                var parameters = new MobileOperationInPlatformModel
                {
                    Franchise = assignment.Franchise,
                    ParentServiceNumber = service.Number,
                    PickType = (int)assignment.PickType,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, Guid.NewGuid());
            }

            return null;
        }
        /// <summary>
        /// Any service number is accepted.
        /// </summary>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            return Task.FromResult(true);
        }
        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // Null or empty input returns before any state is touched, so the previous batch's
            // fields stay as they were and the base processing is skipped.
            if (assignments == null || assignments.Count == 0) return;
            // Example: service numbers "A" and "B" give {g1: "A", g2: "B"} with two new Guids;
            // because the keys are Guids, repeated service numbers do not collide here.
            _operationIds = assignments.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);

            _photosSaveResult = ImageSaveEnum.Ok;
            // The date is taken once, so every photo and operation of the batch shares one
            // timestamp.
            _assignmentDate = DateTime.Now.GetCurrentDateTime();

            // Photos are named after the first assignment's service number only, even when the
            // batch holds several assignments.
            var imageName = assignments.First().Value.ServiceNumber;
            var imageTitle = TextSource.GetText("ServiceAssignmentLogic_ReviewInPlatform_ImageTitle");

            // The volume description drawn from all assignments is appended to the image title.
            imageTitle = AppendVolumesDescription(imageTitle, assignments);

            (_photosSaveResult, _imagesFileNames) = await ServiceImages.SavePhotosAsync(photos, _assignmentDate, imageName, imageTitle, "78", _operationIds);

            // Only the assignments reach the base, and the photos, selected operation and detail
            // values stop here; the fields set above are what AddServicesAsync reads, so they must
            // be filled before it runs.
            await base.ProcessAssignmentsAsync(assignments);
        }
        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            if (assignments.Count() == 0) return new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

            foreach (var assignment in assignments)
            {
                // Because CreateImmeadiateMoOnServiceRefused is true in this class, the condition
                // reduces to skipping ServiceRefused assignments, which get no operation from this
                // method.
                if (assignment.AssingmentOperation != ServiceAssignmentOperationEnum.ServiceRefused || !CreateImmeadiateMoOnServiceRefused)
                {
                    // First throws if no Guid was made for this service number, and when service
                    // numbers repeat, every matching assignment gets the first Guid found.
                    var guid = _operationIds.First(o => o.Value == assignment.ServiceNumber).Key;

                    var newOption = await ProcessAddInPlatformAsync(assignment, _photosSaveResult, _assignmentDate, guid);
                    operations.Add(newOption);
                }
            }

            return operations;
        }
        private async Task<KeyValuePair<OperationTypeEnum, UploadOperation>> ProcessAddInPlatformAsync(ServiceAssignment serviceAssignment, ImageSaveEnum saveResult, DateTime date, Guid opID)
        {
            // The operation is built on an empty service for this service number and franchise
            // rather than on a loaded service entity.
            var emptyService = GetEmptyService(serviceAssignment.ServiceNumber, serviceAssignment.Franchise);

            // ParentServiceNumber comes from the first entry of the base Assignments collection,
            // not from serviceAssignment, so it can differ from this assignment's own number;
            // SavedImages is the save result as an integer, and every operation shares the same
            // file name list.
            var parameters = new MobileOperationInPlatformModel()
            {
                ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
                PickType = (int)serviceAssignment.PickType,
                Notes = serviceAssignment.Notes,
                SavedImages = Convert.ToInt32(saveResult),
                ImagesFileNames = _imagesFileNames
            };
            // Volume data is added by the base helper after the model is built.
            AddVolumeParameter(serviceAssignment, parameters);

            // The argument value does not matter, since GetOperationType ignores it.
            var operationType = GetOperationType(default(ServiceAssignmentOperationEnum), false);
            var addOperation = await MobileOperationsFactory.GetUploadOperationAsync(emptyService, operationType, parameters, opID);

            return new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, addOperation);
        }
        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var uel = await UsualExpressionsFactory.LoadAndGetInstanceAsync();

            // Each expression becomes both key and value, so the list must hold no repeats or
            // ToDictionary throws.
            return uel.GetUsualExpressionsByContext(UsualExpressionContextEnum.DocumentInPlatform.GetStringVal()).ToDictionary(k => k, v => v).ToList();
        }
        /// <summary>
        /// The same image id is returned whatever the service number.
        /// </summary>
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_REVIEWINPLATFORM);
        }
    }
}
