/*
 * Reads vehicle schedules and records changes to them, each keyed by a string record uid.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface ISchedulesList
	{
		Task<IEnumerable<Schedule>> GetSchedulesAsync();
		Task MarkScheduleReadAsync(string scheduleRecordUid);
		/// <summary>
		/// activeState is nullable, so null is a third value besides true and false.
		/// </summary>
		Task UpdateActiveStateAsync(string scheduleRecordUid, bool? activeState);
		/// <summary>
		/// Extra routes and vehicle entries take identical arguments: route code and description,
		/// plate, service and vehicle type ids, entry and exit times, and a record Guid supplied by
		/// the caller.
		/// </summary>
		Task AddExtraRouteAsync(string routeCode, string routeDescription, string licensePlate, int serviceTypeId, int vehicleTypeId, DateTime enterDate, DateTime exitDate, Guid recordUid);
		Task AddVehicleEntryAsync(string routeCode, string routeDescription, string licensePlate, int serviceTypeId, int vehicleTypeId, DateTime enterDate, DateTime exitDate, Guid recordUid);
	}
}
