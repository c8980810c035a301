/*
 * Keeps an in-memory cache of usual expressions keyed by RecordUID and mirrors each change into
 * the Store's UsualExpressions table. LoadAsync rebuilds the cache from the store. Single-entity
 * and list methods change the cache first, then write to the store, and the list methods report
 * which ids were applied or skipped. Updates copy values onto the cached object instead of
 * replacing it. GetUsualExpressionsByContext reads only the cache, so it finds nothing before
 * LoadAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Common
{
    /// <summary>
    /// Every add stores an expression under its own RecordUID, which is why scanning Values and
    /// looking up by key find the same entry.
    /// </summary>
    public class UsualExpressionsManager : Dictionary<Guid,UsualExpression>, ISyncable<UsualExpression>, ISyncable, IUsualExpressionsManager, IAsyncLoadable
    {
        private readonly Store _dataAccess;
        /// <summary>
        /// These are the properties that updates copy from an incoming entity onto the cached
        /// instance.
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList;

        public UsualExpressionsManager(Store dataAccess)
        {
            _dataAccess = dataAccess ?? throw new ArgumentNullException("dataAccess");
            _propertyList = typeof(UsualExpression).GetProperties(false, false);
        }

        public List<string> GetUsualExpressionsByContext(string context)
        {
            return (from expression in Values where expression.Context == context select expression.Statement).ToList();
        }

        #region IAsyncloadable members
        public async Task LoadAsync()
        {
            // Clearing first makes a reload replace the cache rather than merge into it.
            Clear();

            var expressions = await _dataAccess.UsualExpressions.SelectAsync();

            foreach (var expression in expressions)
            {
                Add(expression.RecordUID, expression);
            }
        }
        #endregion IAsyncloadable members

        #region IUpdatable Members
        public async Task<bool>  AddNewEntityAsync(UsualExpression entity)
        {
            // An already cached object is kept as is, yet the store still receives an upsert of
            // the passed entity; the result is always true.
            if (!ContainsKey(entity.RecordUID))
                Add(entity.RecordUID, entity);

            await _dataAccess.UsualExpressions.UpdateOrInsertAsync(entity);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(UsualExpression entity)
        {
            var usualExpression = Values.FirstOrDefault(u => u.RecordUID == entity.RecordUID);

            // Unknown ids return false without any store write.
            if (usualExpression == null)
                return false;

            foreach (var propertyInfo in _propertyList)
            {
                var value = propertyInfo.GetValue(entity, null);
                propertyInfo.SetValue(usualExpression, value, null);
            }

            // The store is given the incoming entity, whose values now match the cached one.
            await _dataAccess.UsualExpressions.UpdateAsync(entity);

            return true;
        }


        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var usualExpression = Values.FirstOrDefault(u => u.RecordUID == recordUID);

            if (usualExpression == null)
                return false;

            Remove(usualExpression.RecordUID);

            await _dataAccess.UsualExpressions.DeleteAsync(usualExpression);

            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            Clear();

            // The store task is returned unawaited, so the cache is already empty when the caller
            // gets it.
            return _dataAccess.UsualExpressions.DeleteAsync();
        }

        #endregion IUpdatable Members

        #region ISyncable
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<UsualExpression> list)
        {
            // This list stays empty, because every item is either replaced or added.
            var excludedItems = new List<Guid>();
            
            foreach (var expression in list)
            {
                if (ContainsKey(expression.RecordUID))
                    this[expression.RecordUID] = expression;
                else
                    Add(expression.RecordUID, expression);
            }

            await _dataAccess.UsualExpressions.UpdateOrInsertAsync(list);

            // ToDictionary throws on duplicate RecordUIDs in the list, after the cache and store
            // were already written.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<UsualExpression> list)
        {
            var excludedItems = new List<Guid>();
            var expressionsToUpdate = new List<UsualExpression>();
            

            foreach (var entity in list)
            {

                // E.g. list {A, B} with only A cached: B goes to the excluded list and the
                // response maps only A to its RowVersion.
                var usualExpression = Values.FirstOrDefault(u => u.RecordUID == entity.RecordUID);

                if (usualExpression == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var propertyInfo in _propertyList)
                {
                    var value = propertyInfo.GetValue(entity, null);
                    propertyInfo.SetValue(usualExpression, value, null);
                }

                expressionsToUpdate.Add(usualExpression);   
            }

            await _dataAccess.UsualExpressions.UpdateAsync(expressionsToUpdate);

            return new AddOrUpdateEntitiesResponse(expressionsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            var uExpressionsToDelete = (from uExpr in Values
                                        join recordUid in list on uExpr.RecordUID equals recordUid
                                        select uExpr).ToList();

            // These are the requested ids with no cached match, e.g. {A, C} with only A cached
            // gives excluded [C]; Except also drops repeated ids.
            var excludedItems = (list.Except(uExpressionsToDelete.Select(s => s.RecordUID)).ToList());

            // Cache removal happens before the store delete, so a failing delete leaves the cache
            // already without these items.
            uExpressionsToDelete.ForEach(u=> Remove(u.RecordUID));

            await _dataAccess.UsualExpressions.DeleteAsync(uExpressionsToDelete);

            return new DeleteEntitiesResponse(uExpressionsToDelete.Select(s => s.RecordUID), excludedItems);
        }

        #endregion ISyncable
    }
}
