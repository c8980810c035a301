/*
 * Keeps the synchronization state of four sync types (user messages, reference data, services,
 * operations) in a dictionary backed by the SyncStates table of the Store. The only instance comes
 * from Instance, which builds and loads it on the first await; the constructor is private.
 * LoadAsync reads each type's row by the enum's integer value and inserts a fresh SyncState when
 * none exists, so after loading all four keys are present. The update and reset methods change the
 * cached SyncState object in place and then write it back, so the dictionary and the table hold
 * the same values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Extensions;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class SyncStateList : Dictionary<SyncTypeEnum, SyncState>, IAsyncLoadable
    {
        #region Data members

        /// <summary>
        /// Resolved when the instance is created, which happens on the first await of Instance.
        /// </summary>
        private readonly Store _dataAccess = Mvx.IoCProvider.Resolve<Store>();

        #endregion Data members


        #region Constructors

        private SyncStateList()
        { }

        /// <summary>
        /// Nito.AsyncEx AsyncLazy runs this factory once, and every awaiter shares its result.
        /// </summary>
        public static readonly AsyncLazy<SyncStateList> Instance = new AsyncLazy<SyncStateList>(
            async () =>
            {
                var instance = new SyncStateList();
                await instance.LoadAsync();
                return instance;
            }
        );

        #endregion Constructors


        #region Load

        public async Task LoadAsync()
        {
            // Cleared first because Dictionary.Add throws on a key that is already present when
            // LoadAsync runs again.
            Clear();

            SyncState syncMessagesState =
                await _dataAccess.SyncStates.SelectAsync(Convert.ToInt32(SyncTypeEnum.UserMessages));
            if (syncMessagesState == null)
            {
                syncMessagesState = new SyncState(Convert.ToInt32(SyncTypeEnum.UserMessages));
                await _dataAccess.SyncStates.InsertAsync(syncMessagesState);
            }

            SyncState syncRefDataState =
                await _dataAccess.SyncStates.SelectAsync(Convert.ToInt32(SyncTypeEnum.ReferenceData));
            if (syncRefDataState == null)
            {
                syncRefDataState = new SyncState(Convert.ToInt32(SyncTypeEnum.ReferenceData));
                await _dataAccess.SyncStates.InsertAsync(syncRefDataState);
            }

            SyncState syncServicesState =
                await _dataAccess.SyncStates.SelectAsync(Convert.ToInt32(SyncTypeEnum.Services));
            if (syncServicesState == null)
            {
                syncServicesState = new SyncState(Convert.ToInt32(SyncTypeEnum.Services));
                await _dataAccess.SyncStates.InsertAsync(syncServicesState);
            }

            SyncState syncMobileOperations =
                await _dataAccess.SyncStates.SelectAsync(Convert.ToInt32(SyncTypeEnum.Operations));
            if (syncMobileOperations == null)
            {
                syncMobileOperations = new SyncState(Convert.ToInt32(SyncTypeEnum.Operations));
                await _dataAccess.SyncStates.InsertAsync(syncMobileOperations);
            }

            // Entries are added only after all four rows are read or created; if a store call
            // throws, the dictionary stays empty after the Clear.
            Add(SyncTypeEnum.UserMessages, syncMessagesState);
            Add(SyncTypeEnum.ReferenceData, syncRefDataState);
            Add(SyncTypeEnum.Services, syncServicesState);
            Add(SyncTypeEnum.Operations, syncMobileOperations);
        }

        #endregion Load

        #region Update

        public Task UpdateSyncStateAsync(SyncTypeEnum syncType, bool syncSuccess)
        {
            // The indexer throws KeyNotFoundException if this type was never loaded.
            return UpdateSyncStateAsync(this[syncType], syncSuccess);
        }

        public Task UpdateSyncStateAsync(SyncState state, bool syncSuccess)
        {
            // One timestamp serves both the attempt time and the success date.
            var currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

            state.LastSynchronization = currentDate;
            // On failure only LastSynchronization and LastSyncSuccess change; LastSuccessDate and
            // LastSyncMessage keep their earlier values.
            if (syncSuccess)
                state.LastSuccessDate = currentDate;
            if (syncSuccess)
                state.LastSyncMessage = "Synchronization Succesfull";
            state.LastSyncSuccess = syncSuccess;

            return _dataAccess.SyncStates.UpdateAsync(state);
        }


        public Task ResetSyncStateAsync(SyncTypeEnum syncType)
        {
            return ResetSyncStateAsync(this[syncType]);
        }

        public Task ResetSyncStateAsync(SyncState state)
        {
            // A reset leaves LastSyncSuccess and LastSuccessDate as they were.
            state.SnapshotID = Guid.Empty;
            state.LastSynchronization = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
            state.LastSyncMessage = "Table Reset";
            return _dataAccess.SyncStates.UpdateAsync(state);
        }

        #endregion Update

    }
}
