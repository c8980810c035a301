/*
 * Marks services as picked, with notes and photos, and records them as PickingsMarchandise
 * operations. ProcessAssignmentsAsync saves the photos once for the whole batch after giving each
 * assignment a new Guid. It stores the save result and file names in fields, then hands over to
 * base processing. GetMobileOperationModelAsync reads that shared state to build each upload and
 * reuses the Guid under which that service's photos were saved. Every service number passes type
 * validation, and submission needs non-empty notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using ServiceAssignmentTypeEnum = PelviDor.Mobile.Business.Entities.Operation.ServiceAssignmentTypeEnum;

namespace PelviDor.Mobile.Business.Logic.Assignment.Services
{
    public class AssignmentTypeMarkServices : AssignmentTypeBase
    {
        private PhotosList _photos;
        private List<string> _photosFileNames;
        /// <summary>
        /// Maps each operation Guid to its service number. It is replaced on each
        /// ProcessAssignmentsAsync call and passed to the photo save as the operation ids.
        /// </summary>
        private Dictionary<Guid, string> _serviceImages = new Dictionary<Guid, string>();

        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.ServicioNoDocumentado;
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool ShowAcceptIconOnSubmit => true;

        public override ServiceAssignmentTypeEnum AssignmentType =>
            ServiceAssignmentTypeEnum.MarkServices;

        public override string BarcodeLabel =>
            TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Picking");

        public override bool CanAddNotes => true;
        public override bool CanAddPhotos => true;
        public override bool HandlesNonDocumentedServices => true;

        protected override bool UpdateServicesOnAssignAdd => false;
        
        public override bool CanSubmitOnlyIfValidNotes => true;

        /// <summary>
        /// Starts at NoPhotos and is reset to it before each save, so a batch never inherits the
        /// previous batch's result.
        /// </summary>
        private ImageSaveEnum _photosSaveResult = ImageSaveEnum.NoPhotos;

        /// <summary>
        /// Set at construction and refreshed for each batch, so all photos of one batch are saved
        /// with one date.
        /// </summary>
        private DateTime _assignmentDate = DateTime.Now.GetCurrentDateTime();
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        public override OperationTypeEnum GetOperationType(
            ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.PickingsMarchandise;
        }

        /// <summary>
        /// Every number is accepted, known or not, unlike the service-type check used by the
        /// picking types.
        /// </summary>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            return Task.FromResult(true);
        }

        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            var allServices = await AllServices.Instance;
            return allServices.Contains(serviceNumber)
                ? IMAGEID_ASSIGNMENT_MARKSERVICES
                : IMAGEID_ASSIGNMENT_MARKSERVICES_UNKNOWN;
        }

        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usualExpressionsFactory = await UsualExpressionsFactory.LoadAndGetInstanceAsync();
            // Each expression from the service-pickings notes context becomes both key and value;
            // ToDictionary throws if the same expression appears twice.
            var usualExpressions = usualExpressionsFactory.GetUsualExpressionsByContext(
                    UsualExpressionContextEnum
                        .NotasRecogidasServicios
                        .GetStringVal())
                .ToDictionary(k => k, v => v);
            return usualExpressions.ToList();
        }

        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments,
            PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // A null or empty batch returns before any field changes, so the previous batch's
            // photos and Guids stay in place.
            if (assignments == null || assignments.Count == 0)
            {
                return;
            }

            _photos = photos;

            // One fresh Guid per assignment: for example, three assignments give three
            // Guid-to-service-number entries, whether or not any photo is saved.
            _serviceImages = assignments.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);

            _photosSaveResult = ImageSaveEnum.NoPhotos;
            _assignmentDate = DateTime.Now.GetCurrentDateTime();
            // The first assignment's service number names the saved photo set; with several
            // assignments, the others are linked through _serviceImages.
            var serviceNumber = assignments.First().Value.ServiceNumber;
            var operationDescription = TextSource.GetText("ServiceAssignmentLogic_MarkService_ImageTitle");
            operationDescription = AppendVolumesDescription(operationDescription, assignments);
            
            (ImageSaveEnum imageSaveResult, List<string> savedFileNames) = await ServiceImages.SavePhotosAsync(
                    photos: photos,
                    date: _assignmentDate,
                    parentServiceNumber: serviceNumber,
                    completedServicesTitle: operationDescription,
                    state: "",
                    operationIds: _serviceImages);

            // GetMobileOperationModelAsync reads these fields, so they are filled before the base
            // processing call. Detail item values are passed on as null.
            _photosSaveResult = imageSaveResult;
            _photosFileNames = savedFileNames;
            await base.ProcessAssignmentsAsync(assignments, photos, selectedAssignmentOperation, null);
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(
            ServiceAssignment assignment,
            OperationTypeEnum operationType,
            ServiceEntity service)
        {
            // Every upload built takes the first entry of Assignments as its parent service
            // number. NumberPictures is 0 when no photo list was given, and SavedImages and Result
            // both carry the same save outcome.
            var operationsModel = new MobileOperationMarkedServicesModel()
            {
                ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
                PickType = assignment.PickType.GetIntValue(),
                Franchise = assignment.Franchise,
                Notes = assignment.Notes,
                NumberPictures = _photos?.Count ?? 0,
                SavedImages = (int) _photosSaveResult,
                ImagesFileNames = _photosFileNames,
                Result = (int) _photosSaveResult,
                G3code = (await AllOperationTypesFactory.LoadAndGetInstanceAsync())
                    .GetMobileOperationG3Code(
                        OperationTypeEnum.PickingsMarchandise)
            };
            AddVolumeParameter(assignment, operationsModel);
            // The operation takes the Guid its photos were saved under.
            var operationId = _serviceImages.FirstOrDefault(o => o.Value == assignment.ServiceNumber).Key;
            return await MobileOperationsFactory
                .GetUploadOperationAsync(service, operationType, operationsModel, operationId == Guid.Empty ? Guid.NewGuid() : operationId);
        }

        public override bool ValidateNotes(string notes)
        {
            // A null note gives a null length, which is not greater than 0, so null and empty
            // notes both fail. Any note of at least one character passes.
            return notes?.Length > 0;
        }
    }
}
