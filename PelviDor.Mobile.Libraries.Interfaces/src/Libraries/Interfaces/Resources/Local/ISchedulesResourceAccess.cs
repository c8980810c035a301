/*
 * Local store for schedules, adding read marking and a nullable active state by record uid, the
 * same two operations that ISchedulesList exposes.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using PelviDor.Mobile.Resources.Local;
	using System.Threading.Tasks;

	public interface ISchedulesResourceAccess : IResourceAccess<Schedule>
	{
		Task MarkScheduleAsRead(string scheduleRecordUid);
		Task UpdateActiveStateAsync(string scheduleRecordUid, bool? activeState);
	}
}
