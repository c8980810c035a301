/*
 * Abstract base that applies synchronized changes to local storage through the DataAccess supplied
 * by a subclass. Each add, update or delete writes through DataAccess, then awaits the
 * OnListChangedAsync hook, then returns its result. If the write throws, the hook does not run and
 * the exception propagates. List operations report row versions from GetRowversionDictionary along
 * with an empty second collection, and single-entity operations return true once the write
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public abstract class SyncableEntityList<TEntity> : ISyncable<TEntity>, ISyncable
        where TEntity : new()
    {
        /// <summary>
        /// Subclasses provide the storage each write goes through.
        /// </summary>
        protected abstract IResourceAccess<TEntity> DataAccess { get; }

        #region Constructors

        /// <summary>
        /// The store argument is not used by this base class.
        /// </summary>
        public SyncableEntityList(Store store)
        {
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Called only after a list has been written, so the row versions are read from entities
        /// that are already stored.
        /// </summary>
        protected abstract IDictionary<Guid, Byte[]> GetRowversionDictionary(List<TEntity> list);
        #endregion

        #region ISyncable implementation

        /// <summary>
        /// Uses UpdateOrInsertAsync, so entities that already exist are updated instead of
        /// duplicated.
        /// </summary>
        public virtual async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<TEntity> list)
        {
            await DataAccess.UpdateOrInsertAsync(list);
            await OnListChangedAsync();
            return new AddOrUpdateEntitiesResponse(GetRowversionDictionary(list), Enumerable.Empty<Guid>());
        }

        public virtual async Task<Boolean> AddNewEntityAsync(TEntity entity)
        {
            await DataAccess.UpdateOrInsertAsync(entity);
            await OnListChangedAsync();

            return true;
        }

        public virtual async Task RemoveAllEntitiesAsync()
        {
            await DataAccess.DeleteAsync();
            await OnListChangedAsync();
        }

        public virtual async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            await DataAccess.DeleteAsync(recordUID);
            await OnListChangedAsync();
            return true;
        }

        /// <summary>
        /// Echoes the requested ids as the deleted ones, without checking which records actually
        /// existed.
        /// </summary>
        public virtual async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            await DataAccess.DeleteAsync(list);
            await OnListChangedAsync();
            return new DeleteEntitiesResponse(list, Enumerable.Empty<Guid>());
        }

        public virtual async Task<Boolean> UpdateEntityAsync(TEntity entity)
        {
            await DataAccess.UpdateAsync(entity);
            await OnListChangedAsync();

            return true;
        }

        public virtual async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<TEntity> list)
        {
            await DataAccess.UpdateAsync(list);
            await OnListChangedAsync();
            return new AddOrUpdateEntitiesResponse(GetRowversionDictionary(list), Enumerable.Empty<Guid>());
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The default does nothing; overrides run after every successful write and before the
        /// response is built.
        /// </summary>
        protected virtual Task OnListChangedAsync()
        {
            return Task.FromResult(true);
        }
        #endregion
    }
}
