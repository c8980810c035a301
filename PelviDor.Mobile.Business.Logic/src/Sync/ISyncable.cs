/*
 * Declares sync persistence: the base removes entities by Guid singly, by list or all, and
 * ISyncable<T> adds adding and updating of T. Calls on a single entity return bool, while list
 * calls return response objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public interface ISyncable
    {
        Task<bool> RemoveEntityAsync(Guid recordUID);

        Task RemoveAllEntitiesAsync();

        Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list);
    }

    public interface ISyncable<T> : ISyncable
    {
        Task<bool> AddNewEntityAsync(T entity);

        Task<bool> UpdateEntityAsync(T entity);

        Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<T> list);

        Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<T> list);
    }
}
