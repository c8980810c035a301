/*
 * Checks scanned service barcodes against pre-classification rules and keeps the local
 * pre-classify service table in step with sync. GetPreClassifyServiceResultAsync reads the allowed
 * franchises from profile parameters, then looks up the stored service by its number. The
 * remaining methods pass inserts, updates and deletes straight to the store's PreClassifyServices
 * access. They then build the sync responses from the input lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Operation.Services
{
    public class AllPreClassifyServices : ISyncable<PreClassifyService>, IPreClassifyServicesList
    {
        public IPreClassifyResourceAccess DataAccess { get; }
        public IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }

        public AllPreClassifyServices(IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory, Store localStore)
        {
            DataAccess = localStore.PreClassifyServices;
            ProfileParametersFactory = profileParametersFactory ?? throw new ArgumentNullException(nameof(profileParametersFactory));
        }
        
        /// <summary>
        /// Checks run in a fixed order and the first failure wins: source franchise, then presence
        /// in the local table, then destination. For example, a barcode whose source franchise is
        /// allowed but whose service number isn't stored returns ImportOutsideLaunchScan, even if
        /// its destination would also be wrong.
        /// </summary>
        public async Task<PreClassifyResultEnum> GetPreClassifyServiceResultAsync(ServiceBarcode serviceBarcode)
        {
            var profileParameters = await ProfileParametersFactory.LoadAndGetInstanceAsync();
            var allowedFranchises = await profileParameters.GetParameterAsync(ProfileParameterEnum.PreClassifyFranchises);

            // A missing parameter gets the same result as a source franchise that is not in the
            // list.
            if (allowedFranchises == null || !allowedFranchises.Value.SafeContains(serviceBarcode.SourceFranchise))
            {
                return PreClassifyResultEnum.FranchiseNotAllowed;
            }

            var service = await DataAccess.GetPreClassifyServiceAsync(serviceBarcode.ServiceNumber);
            if (service == null)
            {
                return PreClassifyResultEnum.ImportOutsideLaunchScan;
            }

            if (service.FranchiseId != serviceBarcode.DestinationFranchise)
            {
                return PreClassifyResultEnum.WrongDestination;
            }

            return PreClassifyResultEnum.Ok;
        }
        
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<PreClassifyService> list)
        {
            await DataAccess.UpdateOrInsertAsync(list);
            // The response lists every input record with its RowVersion and an empty second
            // collection. Two entries with the same RecordUID make ToDictionary throw after the
            // store has already been written.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), Enumerable.Empty<Guid>());
        }
        
        /// <summary>
        /// Returns true whenever the insert completes; store errors surface as exceptions, never as
        /// false. The same holds for the single-entity delete and update below.
        /// </summary>
        public async Task<bool> AddNewEntityAsync(PreClassifyService entity)
        {
            await DataAccess.InsertAsync(entity);
            return true;
        }
        
        public Task RemoveAllEntitiesAsync()
        {
            return DataAccess.DeleteAsync();
        }
        
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            await DataAccess.DeleteAsync(recordUID);
            return true;
        }
        
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            await DataAccess.DeleteAsync(list);
            // Every requested id is reported back in the first list, with an empty second list,
            // once the delete completes.
            return new DeleteEntitiesResponse(list, Enumerable.Empty<Guid>());
        }
        
        public async Task<bool> UpdateEntityAsync(PreClassifyService entity)
        {
            await DataAccess.UpdateAsync(entity);
            return true;
        }
        
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<PreClassifyService> list)
        {
            await DataAccess.UpdateAsync(list);
            // As in AddListOfEntitiesAsync, a repeated RecordUID throws only after the update has
            // run.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), Enumerable.Empty<Guid>());
            
        }
    }
}
