/*
 * Keeps statistics in memory, grouped by Date, and mirrors changes into the Statistics table of
 * the resolved Store. Inside one date, a statistic is identified by its Description for add and
 * update, and by its RecordUID for removal. LastUpdate holds the latest LastUpdate value seen
 * during loading, adding or updating, and it is never lowered. The one instance comes from the
 * static AsyncLazy, which loads every stored row before the first caller receives the list. The
 * sync batch methods apply their changes in memory first, then write to the store, logging and
 * rethrowing any store failure.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
    using global::PelviDor.Mobile.Business.Entities.Operation;
    using global::PelviDor.Mobile.Business.Logic.Sync;
    using global::PelviDor.Mobile.Libraries.Interfaces.Common;
    using global::PelviDor.Mobile.Libraries.Logging;
    using global::PelviDor.Mobile.Resources.Local;
    using MvvmCross;
    using Nito.AsyncEx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class StatisticsList : ISyncable<Statistic>, IAsyncLoadable
    {
        #region Private

        private readonly Store _dataAccess = Mvx.IoCProvider.Resolve<Store>();
        /// <summary>
        /// Each key is a statistic's Date and holds every statistic for that date, in insertion
        /// order.
        /// </summary>
        private Dictionary<DateTime, List<Statistic>> _statistics = new Dictionary<DateTime, List<Statistic>>();

        private StatisticsList()
        {
            // Starts at MinValue, so any loaded or added statistic with a real timestamp raises
            // it.
            LastUpdate = DateTime.MinValue;
        }

        #endregion Private

        #region Properties

        /// <summary>
        /// The property has a public setter, so code outside this class can also move it.
        /// </summary>
        public DateTime LastUpdate { get; set; }

        #endregion Properties

        #region Interface

        public async Task LoadAsync()
        {
            IEnumerable < Statistic > tmpStatistics = await _dataAccess.Statistics.SelectAsync();
            foreach (var statistic in tmpStatistics)
            {
                if (!_statistics.ContainsKey(statistic.Date))
                {
                    _statistics.Add(statistic.Date, new List<Statistic>());
                }

                _statistics[statistic.Date].Add(statistic);

                if (statistic.LastUpdate > LastUpdate)
                {
                    LastUpdate = statistic.LastUpdate;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it skip the
        /// store.
        /// </summary>
        public Dictionary<DateTime, List<Statistic>> GetStatistics()
        {
            return _statistics;
        }

        /// <summary>
        /// Checks for the date bucket first, so an unknown date returns false without throwing.
        /// </summary>
        private bool Exists(string description, DateTime date)
        {
            if (!_statistics.ContainsKey(date))
            {
                return false;
            }

            return _statistics[date].Exists(st => st.Description == description);
        }

        public async Task<bool> AddNewEntityAsync(Statistic entity)
        {
            // A statistic with the same Description and Date turns the add into an update, so only
            // Order and Value change on the cached entry.
            if (Exists(entity.Description, entity.Date))
            {
                return await UpdateEntityAsync(entity);
            }

            if (!_statistics.ContainsKey(entity.Date))
            {
                _statistics.Add(entity.Date, new List<Statistic>());
            }

            _statistics[entity.Date].Add(entity);

            if (entity.LastUpdate > LastUpdate)
            {
                LastUpdate = entity.LastUpdate;
            }

            await _dataAccess.Statistics.UpdateOrInsertAsync(entity);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(Statistic entity)
        {
            if (!Exists(entity.Description, entity.Date))
            {
                return false;
            }

            // Exists has already succeeded, so foundItem is in this bucket and index points to it.
            var foundItem = _statistics[entity.Date].FirstOrDefault(st => st.Description == entity.Description);
            var index = _statistics[entity.Date].IndexOf(foundItem);

            // Only Order and Value are copied into the cached statistic, while the store update
            // receives the incoming entity.
            _statistics[entity.Date][index].Order = entity.Order;
            _statistics[entity.Date][index].Value = entity.Value;

            if (entity.LastUpdate > LastUpdate)
            {
                LastUpdate = entity.LastUpdate;
            }

            await _dataAccess.Statistics.UpdateAsync(entity);
            return true;
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            Statistic foundItem = null;
            // Scans every date bucket and stops at the first match. A bucket left empty stays in
            // the dictionary.
            foreach (var statistic in _statistics.Values)
            {
                if (statistic.Exists(st => st.RecordUID == recordUID))
                {
                    foundItem = statistic.FirstOrDefault(st => st.RecordUID == recordUID);
                    statistic.Remove(foundItem);
                    break;
                }
            }

            if (foundItem == null)
            {
                return false;
            }

            await _dataAccess.Statistics.DeleteAsync(foundItem);
            return true;
        }

        /// <summary>
        /// Clears every date bucket but leaves LastUpdate as it is, then returns the unawaited
        /// store delete.
        /// </summary>
        public Task RemoveAllEntitiesAsync()
        {
            _statistics.Clear();

            return _dataAccess.Statistics.DeleteAsync();
        }

        #endregion Interface

        #region Async Lazy implementation

        public static readonly AsyncLazy<StatisticsList> Instance = new AsyncLazy<StatisticsList>(async () =>
        {
            var instance = new StatisticsList();
            await instance.LoadAsync();
            return instance;
        });

        #endregion Async Lazy implementation

        #region Sync entities

        /// <summary>
        /// Adds a list of new entities updating the sqlite table if needed
        /// </summary>
        /// <param name="list">The entities list to add</param>
        /// <returns>an AddOrUpdateEntitiesResponse</returns>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Statistic> list)
        {
            var excludedItems = new List<Guid>();
            // Entries are appended without the Description check that AddNewEntityAsync makes, so
            // the same statistic can appear twice in a bucket.
            foreach (var entity in list)
            {
                if (!_statistics.ContainsKey(entity.Date))
                {
                    _statistics.Add(entity.Date, new List<Statistic>());
                }

                _statistics[entity.Date].Add(entity);

                if (entity.LastUpdate > LastUpdate)
                {
                    LastUpdate = entity.LastUpdate;
                }
            }

            // The cache already holds the new entries when the store write runs, so a failure here
            // leaves memory and store out of step.
            try
            {
                await _dataAccess.Statistics.UpdateOrInsertAsync(list);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

            return new AddOrUpdateEntitiesResponse(
                            list
                                .ToDictionary(s => s.RecordUID, r => r.RowVersion),
                            excludedItems
                        );
        }

        /// <summary>
        /// Method used to update properties in StatisticsList
        /// </summary>
        /// <param name="list">A list of entities to process</param>
        ///  <returns>Returns a list of excluded items, i.e.: items that are not updated</returns>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Statistic> list)
        {
            var excludedItems = new List<Guid>();
            var lambdaExcludedItems = new List<Guid>();
            var updatedItems = new List<Statistic>();

            // For each entity, the cached statistic with the same Date and Description gets its
            // Order and Value changed, and unmatched entities have their RecordUID excluded.
            list.ForEach(entity =>
            {
                if (Exists(entity.Description, entity.Date))
                {
                    var foundItem = _statistics[entity.Date].Where(st => st.Description == entity.Description).FirstOrDefault();
                    var index = _statistics[entity.Date].IndexOf(foundItem);

                    _statistics[entity.Date][index].Order = entity.Order;
                    _statistics[entity.Date][index].Value = entity.Value;

                    if (entity.LastUpdate > LastUpdate)
                    {
                        LastUpdate = entity.LastUpdate;
                    }

                    // Prevents duplicates when two incoming entities target the same cached
                    // statistic, which would make ToDictionary throw. For example, two entities
                    // with one date and description give one updated item that holds the later
                    // values.
                    if (!updatedItems.Contains(_statistics[entity.Date][index]))
                    {
                        updatedItems.Add(_statistics[entity.Date][index]);
                    }
                }
                else
                {
                    lambdaExcludedItems.Add(entity.RecordUID);
                }
            });

            excludedItems = lambdaExcludedItems;
            try
            {
                // Writes the cached objects, so the response RowVersions come from them rather
                // than from the incoming entities.
                await _dataAccess.Statistics.UpdateAsync(updatedItems);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

            return new AddOrUpdateEntitiesResponse(
                            updatedItems
                                .ToDictionary(s => s.RecordUID, r => r.RowVersion),
                            excludedItems
                           );
        }

        /// <summary>
        /// Marks as deleted a list of entities
        /// </summary>
        /// <param name="list">The entities list to delete</param>
        ///  <returns>Returns a list of excluded items, i.e.: items that are not updated</returns>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            var excludedItems = new List<Guid>();

            // An empty list returns two empty lists without touching the store.
            if (list.Count <= 0)
            {
                return new DeleteEntitiesResponse(new List<Guid>(), excludedItems);
            }
            try
            {
                foreach (var val in list)
                {
                    // Each RecordUID goes through RemoveEntityAsync, so every removal is a
                    // separate store delete, and unmatched ones are collected. For example, with
                    // {A, B} where only A is cached, A is reported deleted and B excluded.
                    if (!(await RemoveEntityAsync(val)))
                    {
                        excludedItems.Add(val);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return new DeleteEntitiesResponse(
                            list.Except(excludedItems)
                            , excludedItems
                        );
        }

        #endregion Sync entities
    }
}
