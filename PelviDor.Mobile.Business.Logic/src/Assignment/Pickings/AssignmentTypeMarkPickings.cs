/*
 * Handles marked-picking assignments: LoadAsync fills the list of picking operations the user must
 * choose from, and ProcessAssignmentsAsync saves the batch's photos once before the base class
 * processes the assignments. ProcessAssignmentsAsync stores the selected operation, photos, detail
 * values, photo file names and save result in fields that GetMobileOperationModelAsync later
 * reads, so it must run first. Each assignment gets a Guid in _operationIds. That Guid is passed
 * to the photo save and later taken and removed when the assignment's upload operation is built,
 * so photos and uploads share ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    /// <summary>
    /// Tipo de asignación para la marcación de recogidas.
    /// </summary>
    public class AssignmentTypeMarkPickings : AssignmentTypeBasePicking
    {
        /// <summary>
        /// Reset on each ProcessAssignmentsAsync call and passed as the photo timestamp.
        /// </summary>
        private DateTime _assignmentDate = DateTime.Now.GetCurrentDateTime();
        /// <summary>
        /// Stays empty until LoadAsync replaces it, and AvailableOperations exposes it.
        /// </summary>
        private List<AssignmentOperation> _availableOperations = new List<AssignmentOperation>();
        private PhotosList _photos;
        private AssignmentOperation _selectedAssignmentOperation;

        /// <summary>
        /// Can be null, in which case the model builder copies no anomaly values.
        /// </summary>
        private Dictionary<string, AnomalyItemOutput> _detailItemsValues;
        /// <summary>
        /// Maps a generated operation Guid to a service number, and entries are removed one at a
        /// time as upload operations are built.
        /// </summary>
        private Dictionary<Guid, string> _operationIds = new Dictionary<Guid, string>();
        private List<string> _photosFileNames;
        /// <summary>
        /// Reset to success before each photo save and sent as an int in SavedImages.
        /// </summary>
        private ImageSaveEnum _photosSaveResult = ImageSaveEnum.AllImagesSavedCorrectly;

        public AssignmentTypeMarkPickings()
        {
            // Resolved from the MvvmCross container at construction, so IStatesList must be
            // registered before an instance is created.
            AllStates = Mvx.IoCProvider.Resolve<IStatesList>();
        }

        protected IStatesList AllStates { get; }

        /// <inheritdoc />
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.MarkPickings;

        /// <inheritdoc />
        public override bool HandlesNonDocumentedServices => true;

        public override bool CanAddPhotos => true;

        public override bool CanUseUsualExpressions => true;

        /// <inheritdoc />
        public override bool MustPickOperation => true;

        /// <inheritdoc />
        public override bool CanSubmitOnlyIfSelectedOperation => true;

        /// <inheritdoc />
        public override IEnumerable<AssignmentOperation> AvailableOperations => _availableOperations;

        protected override bool UpdateServicesOnAssignAdd => false;

        /// <inheritdoc />
        public override bool MustAskConfirmationOnExitIfEmpty => false;

        /// <inheritdoc />
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <inheritdoc />
        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            // Known service numbers get the picking image id, and numbers not in AllServices get
            // the unknown variant.
            var allServices = await AllServices.Instance;
            if (allServices.Contains(serviceNumber))
            {
                return IMAGEID_ASSIGNMENT_PICKING;
            }
            else
            {
                return IMAGEID_ASSIGNMENT_PICKING_UNKNOWN;
            }
        }

        /// <inheritdoc />
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Estas asignaciones no son por abandono ni por agencia, siempre son específicas, ya que no son cierres de albarán.
            return OperationTypeEnum.MarkedPicking;
        }

        /// <summary>
        /// Each call replaces the operation list with a fresh copy from the profile before the base
        /// load runs.
        /// </summary>
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            var operations = await ProfileLogic.Instance.GetPickingAssignmentOperationsAsync();
            _availableOperations = new List<AssignmentOperation>(operations);
            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        /// <seealso cref="ServiceAssignmentLogic.GetUsualExpressionsAsync"/>
        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            // Each expression string becomes both key and value, so a repeated expression would
            // make ToDictionary throw.
            return (await UsualExpressionsFactory.LoadAndGetInstanceAsync()).GetUsualExpressionsByContext(UsualExpressionContextEnum.AssignmentsFreeText.GetStringVal())
                .ToDictionary(k => k, v => v).ToList();
        }

        public override async Task ProcessAssignmentsAsync(
            Dictionary<string, ServiceAssignment> assignments,
            PhotosList photos = null,
            AssignmentOperation selectedAssignmentOperation = null,
            Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // A null or empty batch returns before any field changes, so the previous batch's
            // values remain.
            if (assignments == null || assignments.Count == 0)
            {
                return;
            }
            _detailItemsValues = detailItemsValues;

            _selectedAssignmentOperation = selectedAssignmentOperation;
            _photos = photos;

            // Creates one new Guid per assignment, keyed by Guid with the service number as value.
            _operationIds = assignments.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);
            _photosSaveResult = ImageSaveEnum.AllImagesSavedCorrectly;
            _assignmentDate = DateTime.Now.GetCurrentDateTime();
            // The first assignment's service number is the one the photos are saved under.
            var serviceNumber = assignments.First().Value.ServiceNumber;

            var title = TextSource.GetText("ServiceAssignmentLogic_MarkPicking_ImageTitle");
            // The save below passes the last two characters of the selected operation's Id, so
            // "AB12" gives "12", while Math.Max keeps a shorter Id such as "7" whole.
            // _selectedAssignmentOperation must be non-null here.
            title = AppendVolumesDescription(title, assignments);
            (_photosSaveResult, _photosFileNames) = await ServiceImages.SavePhotosAsync(photos,
                _assignmentDate,
                serviceNumber,
                title,
                _selectedAssignmentOperation.Id.Substring(Math.Max(0, _selectedAssignmentOperation.Id.Length - 2)),
                _operationIds);

            // Runs only after the photos are saved, so the file names and save result are set when
            // the models are built.
            await base.ProcessAssignmentsAsync(assignments, photos, selectedAssignmentOperation, detailItemsValues);
        }

        /// <inheritdoc />
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // The selected operation's Id is looked up as a G3 code, and the state's type is
            // stored in the model as a string.
            var state = await this.AllStates.GetStateByG3CodeAsync(_selectedAssignmentOperation.Id);

            // NumberOfPictures is 0 when no photo list was given, and SavedImages carries the
            // enum's integer value.
            var model = new MobileOperationMarkedPickingModel
            {
                Franchise = assignment.Franchise,
                ParentServiceNumber = this.Assignments.FirstOrDefault().Value.ServiceNumber,
                G3Code = this._selectedAssignmentOperation.Id,
                AssignmentOperationDescription = this._selectedAssignmentOperation.Description,
                NumberOfPictures = this._photos?.Count ?? 0,
                ImagesFileNames = this._photosFileNames,
                SavedImages = Convert.ToInt32(this._photosSaveResult),
                StateType = state.StateType.GetStringVal(),
                PickType = assignment.PickType.GetIntValue()
            };

            model.AnomalyValues = new Dictionary<string, object>();
            // Detail values may be null; every anomaly output is copied under its own
            // key.
            foreach (var item in this._detailItemsValues ?? new Dictionary<string, AnomalyItemOutput>())
            {
                model.AnomalyValues.Add(item.Key, item.Value.Output);
            }
            // se añaden los parámetros de volumen si existen
            AddVolumeParameter(assignment, model);
            // Each upload takes its own Guid from the keys in _operationIds that were
            // used for the photos.
            var operationId = _operationIds.FirstOrDefault(o => o.Value == assignment.ServiceNumber).Key;
            // If no entry matches, FirstOrDefault yields Guid.Empty, removing it changes nothing,
            // and a fresh Guid is used instead.
            _operationIds.Remove(operationId);
            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, operationId == Guid.Empty ? Guid.NewGuid() : operationId);
        }
    }
}
