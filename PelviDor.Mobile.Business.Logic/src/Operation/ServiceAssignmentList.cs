/*
 * Keeps one shared in-memory table of service assignments keyed by service number, plus a photo
 * list, and mirrors the table to a JSON file in cache storage. Add and DeleteServiceAsync change
 * volume counts, barcodes and the pending operation of each entry, and GetVolumesToAdd decides
 * whether a scanned barcode counts as a new volume. PersistAsync, LoadPersistedAsync and
 * DeletePersistenceAsync work on the same file path, which is resolved on each call, and they take
 * one static async lock around file access. Only the Assignments dictionary goes into the file,
 * because the other properties are marked JsonIgnore.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MvvmCross;
using JalvaNex.Plugins.Storage.Core;
using Nito.AsyncEx;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class ServiceAssignmentList
    {
        /// <summary>
        /// Static, so every instance shares it, including the temporary copy built in PersistAsync.
        /// It keeps a write, read or delete of the file from overlapping another one.
        /// </summary>
        private static readonly AsyncLock _persistenceLock = new AsyncLock();

        /// <summary>
        /// Built when the type is first used, and the constructor resolves services from the Mvx
        /// IoC container, so the container must be set up before this is touched.
        /// </summary>
        public static readonly ServiceAssignmentList Instance = new ServiceAssignmentList();

        [JsonIgnore]
        protected IAsyncLoadableFactory<IPathManager> PathManagerFactory { get; }

        [JsonIgnore]
        protected IStorageManager StorageManager { get; }

        [JsonIgnore]
        public PhotosList Photos { get; set; }

        /// <summary>
        /// Keyed by ServiceNumber. This is the only member written to the assignments file.
        /// </summary>
        public Dictionary<string, ServiceAssignment> Assignments { get; set; }

        private ServiceAssignmentList()
        {
            Photos = new PhotosList();
            Assignments = new Dictionary<string, ServiceAssignment>();
            PathManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IPathManager>>();
            StorageManager = Mvx.IoCProvider.Resolve<IStorageManager>();
        }

        private async Task<string> GetAssignmentListPathAsync()
        {
            IPathManager pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
            return StorageManager.PathCombine(pathManager.GetAssignmentsLocation(), "assignments.json");
        }

        /// <summary>
        /// Cleans persisted files and prepares the list to be used.
        /// </summary>
        public async Task InitializeAsync()
        {
            await Photos.DeletePhotosAsync(StorageManager);
            Assignments.Clear();
        }

        /// <summary>
        /// Photos and entries are cleared first. A null or empty argument therefore leaves an empty
        /// table.
        /// </summary>
        public async Task InitializeAsync(Dictionary<string, ServiceAssignment> assignments)
        {
            await InitializeAsync();
            if (!assignments.IsNullOrEmpty())
            {
                Assignments.SafeAddRange(assignments);
            }
        }

        /// <summary>
        /// Adds a new assignment with an specific barcode. This is used to add an assignment from a barcode scanner.
        /// </summary>
        public void Add(ServiceAssignment assignment, string barcode = "")
        {
            // A new service gets a fresh Id and AssignedVolumes 0. TotalVolumes -1 marks the total
            // as not yet known: EqualizeAllVolumes skips such entries, and the check further down
            // turns -1 into 0 before counting.
            if (!Assignments.ContainsKey(assignment.ServiceNumber))
            {
                assignment.Id = Guid.NewGuid();
                Assignments.Add(assignment.ServiceNumber, assignment);
                Assignments[assignment.ServiceNumber].AssignedVolumes = 0;
                Assignments[assignment.ServiceNumber].TotalVolumes = -1;
            }
            else if (Assignments[assignment.ServiceNumber].AssingmentOperation == ServiceAssignmentOperationEnum.Remove)
            {
                // An entry earlier marked Remove drops its old barcodes, so the scans that follow
                // start a new set.
                Assignments[assignment.ServiceNumber].Barcodes.Clear();
            }

            // This runs before the barcode is stored. A repeat scan of a parcel barcode already in
            // the list, with the same type, yields 0, while the first scan yields 1.
            int volumesToAdd = GetVolumesToAdd(assignment.ServiceNumber, barcode, assignment.AssignmentType);

            if (!barcode.IsNullOrEmpty() && !Assignments[assignment.ServiceNumber].Barcodes.Contains(barcode))
            {
                Assignments[assignment.ServiceNumber].Barcodes.Add(barcode);
            }

            // The incoming type, pick type and operation overwrite whatever the stored entry had.
            Assignments[assignment.ServiceNumber].AssignmentType = assignment.AssignmentType;
            Assignments[assignment.ServiceNumber].PickType = assignment.PickType;
            Assignments[assignment.ServiceNumber].AssingmentOperation = assignment.AssingmentOperation;

            // The assignment type decides which counter a scan feeds. For example, a new entry
            // with such a type goes from TotalVolumes -1 to 0 and then to 1. Otherwise its
            // AssignedVolumes goes from 0 to 1.
            bool barcodeReadsChangeTotalVolumes = AssignmentTypeFactory.GetAssignmetType(assignment.AssignmentType).BarcodeReadsChangeTotalVolumes;
            if (barcodeReadsChangeTotalVolumes)
            {
                if (Assignments[assignment.ServiceNumber].TotalVolumes == -1)
                {
                    Assignments[assignment.ServiceNumber].TotalVolumes = 0;
                }
                Assignments[assignment.ServiceNumber].TotalVolumes += volumesToAdd;
            }
            else
            {
                Assignments[assignment.ServiceNumber].AssignedVolumes += volumesToAdd;
            }

            Assignments[assignment.ServiceNumber].Franchise = assignment.Franchise;
        }

        /// <summary>
        /// For a known service, the assignment type picks one of three outcomes: the entry is
        /// dropped, it is dropped along with a local service record, or it is kept as a zeroed
        /// Remove entry. An unknown service is recorded as a Delete request.
        /// </summary>
        public async Task DeleteServiceAsync(string serviceNumber, ServicePickTypeEnum pickType = ServicePickTypeEnum.Deleted)
        {
            if (Assignments.ContainsKey(serviceNumber))
            {
                ServiceAssignment assignment = Assignments[serviceNumber];

                if (assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.Release) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.Dispute) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.DisputeChapEsc) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.DisputeEmpEsc) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.SubEnvase) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.PatrulleroCerca) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.RecTrasladoCen) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.GuardarArchivo) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.DeliveryWeb) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.POD) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.NotDelivery) ||
                    assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.OnlyPhotosDeliveryWeb))
                {
                    // These types leave no trace in the table.
                    Assignments.Remove(serviceNumber);
                }
                else if (assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.BECInAlmOrigin) || assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.StockingAndChangeBec))
                {
                    // The stored service record is removed as well, but only if it is
                    // non-documented, was not last changed by web sync, and is in the confirmed
                    // final state. The assignment is removed in every case.
                    AllServices allServices = await AllServices.Instance;
                    ServiceEntity service = await allServices.GetServiceAsync(serviceNumber);
                    if (service != null && service.IsNonDocumented() && service.LastChangeSource != LastChangeSourceEnum.WebSync && service.FinalState == AssignmentTypeBase.ConfirmedServiceState)
                    {
                        await allServices.RemoveEntityAsync(service.RecordUID);
                    }
                    Assignments.Remove(serviceNumber);
                }
                else if (assignment.AssignmentType.Has(ServiceAssignmentTypeEnum.Portfolio))
                {
                    // Portfolio entries stay in the table as Remove with zero volumes, and their
                    // barcodes are cleared too.
                    ClearAssignment(serviceNumber, clearBarcodes: true);
                }
                else
                {
                    // Any other type is zeroed and marked Remove but keeps its barcodes.
                    ClearAssignment(serviceNumber);
                }
            }
            else
            {
                // A delete for a service not in the table is still kept, carrying the given pick
                // type and the Delete operation.
                var newAssignment = new ServiceAssignment()
                {
                    ServiceNumber = serviceNumber,
                    PickType = pickType,
                    AssingmentOperation = ServiceAssignmentOperationEnum.Delete
                };
                Assignments.Add(serviceNumber, newAssignment);
            }
        }
        
        /// <summary>
        /// Returns 0 only when the barcode is of parcel type, the entry already holds it, and the
        /// type is unchanged. An unknown service or any other case returns 1.
        /// </summary>
        public int GetVolumesToAdd(string serviceNumber, string serviceBarcode, ServiceAssignmentTypeEnum assignmentType)
        {
            if (!Assignments.ContainsKey(serviceNumber))
            {
                return 1;
            }

            ServiceAssignment currentAssignment = Assignments[serviceNumber];

            // Solo nos mantenemos en este flujo si se recibe un bulto bueno en la misma operación, cualquier otro caso debe ser tratado como un bulto nuevo
            if (ServiceBarcodeLogic.Instance.GetBarcodeType(serviceBarcode) == ServiceBarcodeTypeEnum.ParcelBc && currentAssignment.Barcodes.Contains(serviceBarcode) && currentAssignment.AssignmentType == assignmentType)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        public async Task PersistAsync()
        {
            using (await _persistenceLock.LockAsync())
            {
                // An empty list writes nothing and deletes any earlier cache file, so it is not
                // restored later.
                if (Assignments.Count == 0)
                {
                    string emptyListPath = await GetAssignmentListPathAsync();
                    if (await StorageManager.FileExistsAsync(StorageLocation.Cache, emptyListPath))
                    {
                        await StorageManager.DeleteFileAsync(StorageLocation.Cache, emptyListPath);
                    }
                    return;
                }

                // A separate instance holding a copied dictionary is serialized, so later changes
                // to the live map do not change the snapshot's map. The ServiceAssignment objects
                // themselves are still shared.
                ServiceAssignmentList serviceAssignmentsList = new ServiceAssignmentList();
                serviceAssignmentsList.Assignments = new Dictionary<string, ServiceAssignment>(Assignments);

                // Serialization runs on a pool thread through Task.Run, off the caller's context.
                string serializedAssignments = await Task.Run(() => JsonConvert.SerializeObject(serviceAssignmentsList));

                string path = await GetAssignmentListPathAsync();

                await StorageManager.WriteFileAsync(StorageLocation.Cache, StorageMode.CreateNew, path, serializedAssignments);
            }
        }

        /// <summary>
        /// Returns at once, without taking the lock, when the table already has entries, so data in
        /// memory is never overwritten by the file.
        /// </summary>
        public async Task LoadPersistedAsync()
        {
            if (Assignments.SafeCount() > 0)
            {
                return;
            }

            using (await _persistenceLock.LockAsync())
            {
                string path = await GetAssignmentListPathAsync();

                string dataFile = await StorageManager.TryReadTextFileAsync(StorageLocation.Cache, path);
                if (!string.IsNullOrEmpty(dataFile))
                {
                    var persistedList = JsonConvert.DeserializeObject<ServiceAssignmentList>(dataFile);
                    // The dictionary reference is replaced, not merged. Photos is not written to
                    // the file, so the value taken here is not read from it.
                    Assignments = persistedList.Assignments;
                    Photos = persistedList.Photos;
                }
            }
        }

        public async Task DeletePersistenceAsync()
        {
            using (await _persistenceLock.LockAsync())
            {
                string assignmentsPath = await GetAssignmentListPathAsync();
                if (await StorageManager.FileExistsAsync(StorageLocation.Cache, assignmentsPath))
                {
                    await StorageManager.DeleteFileAsync(StorageLocation.Cache, assignmentsPath);
                }
            }
        }

        /// <summary>
        /// Memory is cleared at once, while the file is deleted later under the lock. Unlike
        /// InitializeAsync, the photos are left alone.
        /// </summary>
        public Task ClearAsync()
        {
            Assignments.Clear();
            return DeletePersistenceAsync();
        }

        /// <summary>
        /// Sets each known total as the assigned count, for example Total 3 and Assigned 1 become
        /// Assigned 3. The pick type changes only when one is given. Entries still at -1 are left
        /// unchanged.
        /// </summary>
        public void EqualizeAllVolumes(ServicePickTypeEnum? pickType = null)
        {
            if (Assignments == null)
            {
                return;
            }
            foreach (KeyValuePair<string, ServiceAssignment> kvp in Assignments)
            {
                if (kvp.Value.TotalVolumes != -1)
                {
                    kvp.Value.AssignedVolumes = kvp.Value.TotalVolumes;
                    if (pickType.HasValue)
                    {
                        kvp.Value.PickType = pickType.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Expects serviceNumber to be present, because the indexer throws for a missing key.
        /// </summary>
        private void ClearAssignment(string serviceNumber, bool clearBarcodes = false)
        {
            Assignments[serviceNumber].AssingmentOperation = ServiceAssignmentOperationEnum.Remove;
            Assignments[serviceNumber].AssignedVolumes = 0;
            Assignments[serviceNumber].TotalVolumes = 0;

            if (clearBarcodes)
            {
                Assignments[serviceNumber].Barcodes.Clear();
            }
        }

        /// <summary>
        /// Se borran las fotos de la lista <see cref="Photos"/> cuyo archivo no exista.
        /// </summary>
        /// <returns>true si se ha realizado alguna eliminación en la lista. False si no se ha tenido que realizar ninguna modificación en la lista</returns>
        public async Task<bool> CheckForMissingPhotoFilesAsync()
        {
            // Missing photos are first collected and removed after the loop, because the list
            // cannot change while foreach is walking it.
            List<PhotoInfo> photosToRemove = new List<PhotoInfo>();
            foreach(PhotoInfo item in Photos)
            {
                if (!await StorageManager.FileExistsAsync(StorageLocation.Cache, item.Path))
                {
                    photosToRemove.Add(item);
                }
            }

            Photos.RemoveAll((PhotoInfo p) => photosToRemove.Contains(p));

            return photosToRemove.Any();
        }
    }
}
