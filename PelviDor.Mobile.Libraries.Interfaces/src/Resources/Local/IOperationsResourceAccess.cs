/*
 * Local database access for MobileOperation records, with selects by type, state or id list, a
 * counted batch to send, viewable-only variants, counting, cleanup, confirmation, the latest
 * operation time and a lookup by auxiliary id.
 */
namespace PelviDor.Mobile.Resources.Local {
	using PelviDor.Mobile.Business.Entities.Sync;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// This interface defines the access methods to <see cref="MobileOperation"/> for the local database.
	/// </summary>
	public interface IOperationsResourceAccess : IResourceAccess<MobileOperation> {
		Task<IEnumerable<MobileOperation>> SelectAsync(OperationTypeEnum type);

		Task<IEnumerable<MobileOperation>> SelectAsync(OperationStateEnum state);

		Task<IEnumerable<MobileOperation>> SelectAsync(List<Guid> ids);

		/// <summary>
		/// The caller sets the batch size for operations to send.
		/// </summary>
		Task<IEnumerable<MobileOperation>> SelectToSendAsync(int numberOfOperations);

		/// <summary>
		/// The viewable selects come in three overloads: all records, by state, or by type.
		/// </summary>
		Task<IEnumerable<MobileOperation>> SelectViewableAsync();
		Task<IEnumerable<MobileOperation>> SelectViewableAsync(OperationStateEnum state);
		Task<IEnumerable<MobileOperation>> SelectViewableAsync(OperationTypeEnum type);

		Task<int> CountAsync(OperationStateEnum state);

		/// <summary>
		/// Cleanup takes the current date, a maximum age in days and a maximum count.
		/// </summary>
		Task DeleteOldOperationsAsync(DateTime currentDate, int maxDaysOld,
			int maxMosCount);

		/// <summary>
		/// Confirmation takes the operation ids and a map from OperationTypeEnum to OperationType.
		/// </summary>
		Task ConfirmMobileOperationsAsync(List<Guid> ids, IDictionary<OperationTypeEnum, PelviDor.Mobile.Business.Entities.Operation.OperationType> operationTypes);

		Task<DateTime> GetMaxOperationTimeAsync();

		/// <summary>
		/// The auxiliary id is looked up within one operation type.
		/// </summary>
		Task<MobileOperation> GetMobileOperationByAuxIdAsync(OperationTypeEnum operationType, string auxId);
	}
}
