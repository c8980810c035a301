/*
 * Local store for service assignments, adding selects, deletes and upserts on top of
 * IResourceAccess.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local
{
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Resources.Local;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IAssignmentsResourceAccess : IResourceAccess<ServiceAssignment>
	{
		/// <summary>
		/// Each added overload takes a ServiceAssignmentTypeEnum, so it works on one assignment
		/// type per call.
		/// </summary>
		Task<IEnumerable<ServiceAssignment>> SelectAsync(ServiceAssignmentTypeEnum assignmentType);
		Task DeleteAsync(ServiceAssignment assignment, ServiceAssignmentTypeEnum assignmentType);
		Task UpdateOrInsertAsync(IEnumerable<ServiceAssignment> entities, ServiceAssignmentTypeEnum assignmentType);
		Task DeleteAsync(IEnumerable<ServiceAssignment> entities, ServiceAssignmentTypeEnum assignmentType);
	}
}
