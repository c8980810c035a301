/*
 * Handles the mark-transit assignment type. LoadAsync fills the operation list from the profile
 * before the base load runs. ProcessAssignmentsAsync stores the selected operation, detail values,
 * a shared timestamp and one new Guid per assignment. It saves the photos under those Guids, then
 * calls the base processing. Finally it creates extra MarkTransit operations for the affected
 * services listed in a "barcodelist" detail item. GetMobileOperationModelAsync reads those stored
 * fields, so it depends on ProcessAssignmentsAsync having set them first.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    public class AssignmentTypeMarkTransit : AssignmentTypeBase
    {
        /// <summary>
        /// Maps each assignment's fresh Guid to its service number. The same Guid names the saved
        /// photos and later becomes the operation id, which links the two.
        /// </summary>
        private Dictionary<Guid, string> _operationIds = new Dictionary<Guid, string>();
        /// <summary>
        /// Stays null until ProcessAssignmentsAsync runs, and both model builders read its Id and
        /// Description.
        /// </summary>
        private AssignmentOperation _selectedAssignmentOperation;
        private Dictionary<string, AnomalyItemOutput> _detailItemsValues;
        /// <summary>
        /// Reset on every processing call, so the photos of one batch share a single timestamp.
        /// </summary>
        private DateTime _assignmentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
        private PhotosList _photos;
        private ImageSaveEnum _photosSaveResult = ImageSaveEnum.NoResultSave;
        /// <summary>
        /// Filled by the photo save and attached to every operation model, the affected-service
        /// ones included.
        /// </summary>
        private List<string> _photosFileNames;
        /// <summary>
        /// Empty until LoadAsync completes.
        /// </summary>
        private List<AssignmentOperation> _availableOperations = new List<AssignmentOperation>();
        protected IStatesList AllStates { get; }

        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Document;
        public override bool HandlesNonDocumentedServices => true;
        public override bool MustPickOperation => true;
        public override bool CanSubmitOnlyIfSelectedOperation => true;
        public override IEnumerable<AssignmentOperation> AvailableOperations => _availableOperations;
        protected override bool UpdateServicesOnAssignAdd => false;
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.AssignMarkTransit;
        public override string BarcodeLabel => TextSource.GetText("Label_Item_SelfAssign_VehiclesBarcodeLabel");
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        public AssignmentTypeMarkTransit()
        {
            AllStates = Mvx.IoCProvider.Resolve<IStatesList>();
        }

        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // The transit operations are loaded before the base load, so AvailableOperations is
            // already filled when the base code runs.
            var operations = await ProfileLogic.Instance.GetTransitOperationsAsync();
            _availableOperations = new List<AssignmentOperation>(operations);
            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        /// <summary>
        /// Every assignment operation maps to MarkTransit, whether or not the service is
        /// documented.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.MarkTransit;

        }

        /// <summary>
        /// Does nothing for a null or empty set. Otherwise selectedAssignmentOperation must be
        /// non-null, since its Id is read to look up the state; null detailItemsValues count as
        /// none.
        /// </summary>
        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, 
                                                           PhotosList photos = null, 
                                                           AssignmentOperation selectedAssignmentOperation = null, 
                                                           Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            if (assignments == null || !assignments.Any())
                return;

			_detailItemsValues = detailItemsValues ?? new Dictionary<string, AnomalyItemOutput>();
            _selectedAssignmentOperation = selectedAssignmentOperation;
            // Two assignments give two new Guids, each keyed to its own service number.
            _operationIds = assignments.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);
            _assignmentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

            // The parent service number is taken from the first entry the dictionary enumerates.
            string parentServiceNumber = assignments.First().Value.ServiceNumber;
            
            var title = TextSource.GetText("MainMenuItemPresentation_MarkTransit");
            title = AppendVolumesDescription(title, assignments);

            //Guardamos imagenes
            var state = await AllStates.GetStateByG3CodeAsync(_selectedAssignmentOperation.Id);

            (_photosSaveResult, _photosFileNames) = await ServiceImages.SavePhotosAsync(photos, 
                                                                                           _assignmentDate, 
                                                                                           parentServiceNumber, 
                                                                                           title, 
                                                                                           state.G2Code, 
                                                                                           _operationIds);

            // The photos are saved first, so _photosFileNames is already set when the operation
            // models are built. The detailItemsValues passed here is the caller's original, which
            // may be null.
            await base.ProcessAssignmentsAsync(assignments, photos, selectedAssignmentOperation, detailItemsValues);
            // Affected-service operations are created only after the base processing.
            await CreateMOsForAffectedServices(detailItemsValues, state);
        }

        /// <summary>
        /// Reads the first detail item of type "barcodelist" from the stored field and parses its
        /// Output as JSON into barcode entries. Each entry becomes a MarkTransit operation on an
        /// empty service built from its service number and the first assignment's franchise. A null
        /// Output, or no such item, creates nothing.
        /// </summary>
        private async Task CreateMOsForAffectedServices(Dictionary<string, AnomalyItemOutput> detailItemsValues, States state)
        {
            var modifiedAffectedBarcodes = _detailItemsValues.Values.FirstOrDefault(d => d.Type == "barcodelist");
            if (modifiedAffectedBarcodes != null)
            {
                var assignment = Assignments.FirstOrDefault().Value;
                var barcodes = modifiedAffectedBarcodes.Output?.JSonConvert<List<AnomalyItemBarcodeInfo>>() ?? new List<AnomalyItemBarcodeInfo>();
                foreach (var barcode in barcodes)
                {
                    // These models carry the same photos, but no anomaly values.
                    var model = GetUploadModel(barcode.PickType, _selectedAssignmentOperation, state, _photosFileNames, null);
                    model.Volumes = VolumesManagementBase.GetVolumesInfoFromIds(barcode.VolumesIds);
                    model.GeneratedFromAffectedService = true;
                    // Replaces the G3Code set from the selected operation with the
                    // affected-service state derived from the main state's G3 code.
                    model.G3Code = await ProfileLogic.Instance.GetAffectedServiceG3StateAsync(state.G3Code);

					await MobileOperationsFactory.ProcessOperationAsync(GetEmptyService(barcode.ServiceNumber, assignment.Franchise), 
                                                                        OperationTypeEnum.MarkTransit, 
                                                                        model);
                }
            }
        }

        /// <summary>
        /// Builds the upload model for one assignment, with each detail value reduced to its Output
        /// object. It fails if ProcessAssignmentsAsync has not set _selectedAssignmentOperation.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            var state = await AllStates.GetStateByG3CodeAsync(_selectedAssignmentOperation.Id);

            var model = GetUploadModel(assignment.PickType, 
                                       _selectedAssignmentOperation, 
                                       state, 
                                       _photosFileNames, 
                                       _detailItemsValues.ToDictionary(k => k.Key, v => (object)v.Value.Output));
            AddVolumeParameter(assignment, model); 

            // The operation takes the Guid its photos were saved under.
            var operationId = _operationIds.FirstOrDefault(o => o.Value == assignment.ServiceNumber).Key;
            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, operationId == Guid.Empty ? Guid.NewGuid() : operationId);
        }

		public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            // Returns the same image id for every service number.
            return Task.FromResult(IMAGEID_ASSIGNMENT_MARKTRANSIT);
        }

        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            // Accepts every service number as a valid type.
            return Task.FromResult(true);
        }

		/// <summary>
		/// ParentServiceNumber always comes from the first entry of Assignments, whichever
		/// assignment the model is for. The pick type is sent as its integer value.
		/// </summary>
		private MobileOperationMarkTransitModel GetUploadModel(ServicePickTypeEnum pickType, 
		                                                       AssignmentOperation assignmentOperation, 
		                                                       States state, 
		                                                       List<string> imageFileNames, 
		                                                       Dictionary<string, object> anomalyValues)
        {
			return new MobileOperationMarkTransitModel
			{
				PickType = Convert.ToInt32(pickType),
				ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
				G3Code = assignmentOperation.Id,
				AssignmentOperationDescription = assignmentOperation.Description,
				StateType = state.StateType.GetStringVal(),
				AnomalyValues = anomalyValues,
				ImagesFileNames = imageFileNames,
			};
        }

		/// <summary>
		/// The shape of each entry in the "barcodelist" JSON output. VolumesIds is turned into
		/// volume info for the affected service's operation.
		/// </summary>
		class AnomalyItemBarcodeInfo
		{
			public string ServiceNumber { get; set; }
			public ServicePickTypeEnum PickType { get; set; }
			public List<string> VolumesIds { get; set; }
		}
    }
}
