/*
 * Local schedule list for vehicle management, synced through SyncableEntityList. Reads,
 * read-marking, active-state changes and new schedules all go through the store's Schedules
 * access. Extra routes and vehicle entries share one builder and differ only in the Active value
 * they store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Resources.Local;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement
{
    public class AllSchedules : SyncableEntityList<Schedule>, ISchedulesList
    {
        /// <summary>
        /// Custom 24-hour format used to store PredictedExitTime as text, for example 14:05. The
        /// ':' is the culture's time separator.
        /// </summary>
        public const string TimeFormat = "HH:mm";

        private readonly ISchedulesResourceAccess _dataAccess;

        protected override IResourceAccess<Schedule> DataAccess => _dataAccess;

        public AllSchedules(Store dataStore) : base(dataStore)
        {
            // Throws when the store or its Schedules access is null.
            _dataAccess = dataStore?.Schedules ?? throw new ArgumentNullException(nameof(dataStore));
        }

        /// <summary>
        /// Maps each RecordUID to its RowVersion; duplicate RecordUIDs in the list make
        /// ToDictionary throw.
        /// </summary>
        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<Schedule> list)
            => list.ToDictionary(s => s.RecordUID, s => s.RowVersion);

        public async Task<IEnumerable<Schedule>> GetSchedulesAsync()
        {
            var schedules = await DataAccess.SelectAsync();
            // Keeps only schedules whose Active is null or false and drops those set to true, so
            // rows added by both builders below are returned.
            return schedules.Where(s => !s.Active.HasValue || !s.Active.Value);
        }

        public Task MarkScheduleReadAsync(string scheduleRecordUid)
            => _dataAccess.MarkScheduleAsRead(scheduleRecordUid);

        public Task UpdateActiveStateAsync(string scheduleRecordUid, bool? activeState)
            => _dataAccess.UpdateActiveStateAsync(scheduleRecordUid, activeState);

        public Task AddExtraRouteAsync(string routeCode, string routeDescription, string licensePlate, int serviceTypeId, int vehicleTypeId, DateTime enterDate, DateTime exitDate, Guid recordUid)
            => AddScheduleToDbAsync(routeCode, routeDescription, licensePlate, serviceTypeId, vehicleTypeId, enterDate, exitDate, recordUid, default);

        public Task AddVehicleEntryAsync(string routeCode, string routeDescription, string licensePlate, int serviceTypeId, int vehicleTypeId, DateTime enterDate, DateTime exitDate, Guid recordUid)
            => AddScheduleToDbAsync(routeCode, routeDescription, licensePlate, serviceTypeId, vehicleTypeId, enterDate, exitDate, recordUid, false);

        private Task AddScheduleToDbAsync(string routeCode, string routeDescription, string licensePlate, int serviceTypeId, int vehicleTypeId, DateTime enterDate, DateTime exitDate, Guid recordUid, bool? active)
        {
            // New rows start unread, with Id int.MinValue, a one-byte RowVersion and an empty
            // security ribbon, and a null plate becomes an empty string. exitDate keeps only its
            // hour and minute, so its date part is not stored.
            var schedule = new Schedule
                           {
                               Active = active,
                               Id = int.MinValue,
                               IsUnread = true,
                               PredictedEnterDate = enterDate,
                               PredictedExitTime = exitDate.ToString(TimeFormat),
                               PreviousLicensePlate = licensePlate ?? "",
                               PreviousSecurityRibbon = "",
                               RecordUID = recordUid,
                               RouteCode = routeCode,
                               RouteDescription = routeDescription,
                               RowVersion = new byte[1],
                               ServiceTypeId = serviceTypeId,
                               VehicleTypeId = vehicleTypeId
                           };

            return DataAccess.InsertAsync(schedule);
        }
    }
}
