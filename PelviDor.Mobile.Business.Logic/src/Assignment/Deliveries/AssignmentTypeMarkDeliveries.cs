/*
 * Handles marked deliveries, where the user picks a delivery operation, may attach photos and
 * fills anomaly details for a batch of services. LoadAsync fills the selectable operations from
 * the profile before base loading. ProcessAssignmentsAsync stores the chosen operation, photos and
 * detail values in fields, generates one operation Guid per service, saves the photos under those
 * Guids and then hands over to base processing. GetMobileOperationModelAsync later reads those
 * fields to build each service's upload, reusing that service's Guid so operation and photos stay
 * linked.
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
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    public class AssignmentTypeMarkDeliveries : AssignmentTypeBaseDelivery
    {
        /// <summary>
        /// These fields carry one ProcessAssignmentsAsync call's inputs and photo results over to
        /// GetMobileOperationModelAsync, so each new call overwrites the previous batch.
        /// </summary>
        private PhotosList _photos;
        private AssignmentOperation _selectedAssignmentOperation;
        private Dictionary<string, AnomalyItemOutput> _detailItemsValues;
        private Dictionary<Guid, string> _operationIds = new Dictionary<Guid, string>();
        private ImageSaveEnum _photosSaveResult = ImageSaveEnum.OK;
        private List<string> _photosFileNames;
        private DateTime _assignmentDate = DateTime.Now.GetCurrentDateTime();
        private List<AssignmentOperation> _availableOperations = new List<AssignmentOperation>();

        protected IStatesList AllStates { get; }

        public AssignmentTypeMarkDeliveries()
        {
            // The states list is resolved from the MvvmCross IoC container when the type is
            // constructed, so it must be registered by then.
            AllStates = Mvx.IoCProvider.Resolve<IStatesList>();
        }

        public override ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return ServiceAssignmentTypeEnum.MARKDELIVERIES;
            }
        }

        public override bool HandlesNonDocumentedServices
        {
            get
            {
                return true;
            }
        }

        public override bool CanAddPhotos
        {
            get
            {
                return true;
            }
        }

        public override bool CanUseUsualExpressions
        {
            get
            {
                return true;
            }
        }

        public override bool MustPickOperation
        {
            get
            {
                return true;
            }
        }

        public override bool CanSubmitOnlyIfSelectedOperation
        {
            get
            {
                return true;
            }
        }

        public override IEnumerable<AssignmentOperation> AvailableOperations
        {
            get
            {
                // Empty until LoadAsync runs.
                return _availableOperations;
            }
        }

        protected override bool UpdateServicesOnAssignAdd
        {
            get
            {
                return false;
            }
        }

        public override bool MustAskConfirmationOnExitIfEmpty
        {
            get
            {
                return false;
            }
        }

        public override bool CreateImmeadiateMoOnServiceRefused
        {
            get
            {
                return true;
            }
        }

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.MARKEDOFDELIVERIES;
        }

        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // Recuperamos todas las operaciones de tipo entrega
            IEnumerable<AssignmentOperation> deliveryOperations = await ProfileLogic.Instance.GetDeliveryAssignmentOperationsAsync();
            // The operations are copied into a new list, replacing any from an earlier load.
            _availableOperations = new List<AssignmentOperation>(deliveryOperations);

            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        // Se usará para hacer uso de las expresiones usuales en el envío de anomalías
        public override async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            IUsualExpressionsManager usualExpressions = (await UsualExpressionsFactory.LoadAndGetInstanceAsync());
            IEnumerable<string> expresiones = usualExpressions.GetUsualExpressionsByContext(UsualExpressionContextEnum.AnomaliasEntregas.GetStringVal());

            // Each expression serves as both key and value; ToDictionary rejects repeated
            // expressions.
            return expresiones.ToDictionary(k => k, v => v).ToList();
        }

        public override async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            if (assignments == null || assignments.Count == 0)
                return;

            _detailItemsValues = detailItemsValues;
            _selectedAssignmentOperation = selectedAssignmentOperation;
            _photos = photos;

            // One fresh Guid per assignment, mapped to its service number; the photos are saved
            // under these and each upload reuses its own.
            _operationIds = assignments.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);
            _photosSaveResult = ImageSaveEnum.OK;
            // The date is taken once so every photo of this batch shares it.
            _assignmentDate = DateTime.Now.GetCurrentDateTime();
            // The first assignment's service number identifies the photo batch.
            var keyServiceNumber = assignments.First().Value.ServiceNumber;

            // Guardamos todas las fotos que se hayan tomado.
            string imageTitle = TextSource.GetText("ServiceAssignmentLogic_MarkDelivery_ImageTitle");
            imageTitle = AppendVolumesDescription(imageTitle, assignments);

            // Only the last two characters of the operation id are passed: "G305" gives "05",
            // while a one-character id "7" gives Math.Max(0, -1) = 0 and stays "7".
            var result = await ServiceImages.SavePhotosAsync(photos, _assignmentDate, keyServiceNumber, imageTitle, _selectedAssignmentOperation.Id.Substring(Math.Max(0, _selectedAssignmentOperation.Id.Length - 2)), _operationIds);
            _photosSaveResult = result.Item1;
            _photosFileNames = result.Item2;

            // GetMobileOperationModelAsync reads the fields set above, so they are assigned before
            // base processing takes over.
            await base.ProcessAssignmentsAsync(assignments, photos, selectedAssignmentOperation, detailItemsValues);
        }

        /// <summary>
        /// Relies on ProcessAssignmentsAsync having set the selected operation; a null for it
        /// throws here, while missing photos or detail values count as none.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // The state is looked up by the full operation id, not the two-character suffix used
            // for the photos.
            var states = await AllStates.GetStateByG3CodeAsync(_selectedAssignmentOperation.Id);

            // PickType is the enum's integer value; the parent is the first service in
            // Assignments, the same for every upload of the batch; NumberOfPictures counts the
            // photos passed in, while SavedImages is the integer value of the save result.
            var mobileOperation = new MobileOperationMarkedDeliveryModel()
            {
                PickType = Convert.ToInt32(assignment.PickType),
                ParentServiceNumber = Assignments.FirstOrDefault().Value.ServiceNumber,
                G3Code = _selectedAssignmentOperation.Id,
                AssignmentOperationDescription = _selectedAssignmentOperation.Description,
                NumberOfPictures = _photos?.Count ?? 0,
                SavedImages = Convert.ToInt32(_photosSaveResult),
                ImagesFileNames = _photosFileNames,
                StateType = states.StateType.GetStringVal()
            };

            // Each detail item contributes only its Output, keyed as in the detail dictionary;
            // with no details the map stays empty.
            mobileOperation.AnomalyValues = new Dictionary<string, object>();

            foreach (var item in _detailItemsValues ?? new Dictionary<string, AnomalyItemOutput>())
            {
                mobileOperation.AnomalyValues.Add(item.Key, item.Value.Output);
            }

            AddVolumeParameter(assignment, mobileOperation);

            // The operation takes the Guid its photos were saved under.
            var operationId = _operationIds.FirstOrDefault(o => o.Value == assignment.ServiceNumber).Key;
            // A service number absent from the map makes FirstOrDefault return Guid.Empty, and a
            // new Guid is used instead.
            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperation, operationId == Guid.Empty ? Guid.NewGuid() : operationId);
        }
    }
}
