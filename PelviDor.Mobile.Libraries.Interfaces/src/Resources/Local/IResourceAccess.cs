/*
 * Declares asynchronous local-store operations for entities of type T: insert, update,
 * update-or-insert and delete, each for one entity or a sequence, plus deletes by Guid, a full
 * select, a select by key and a count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Resources.Local
{
    /// <summary>
    /// The new() constraint requires T to have a public parameterless constructor.
    /// </summary>
    public interface IResourceAccess<T> where T : new()
    {
        Task InsertAsync(T entity);
        Task InsertAsync(IEnumerable<T> entities);
        Task UpdateAsync(T entity);
        Task UpdateAsync(IEnumerable<T> entities);
        Task UpdateOrInsertAsync(T entity);
        Task UpdateOrInsertAsync(IEnumerable<T> entities);
        Task DeleteAsync(T entity);
        Task DeleteAsync(IEnumerable<T> entities);
        Task DeleteAsync();
        Task DeleteAsync(Guid recordUid);
        Task DeleteAsync(IList<Guid> listOfRecorduids);
        Task<IEnumerable<T>> SelectAsync();
        Task<T> SelectAsync(object primaryKey);
        Task<int> CountAsync();
    }
}
