/*
 * Works out which point-corner states can be used when a service is executed.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Reference
{
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IPointCornerStatesList
	{
		Task<IEnumerable<PointCornerState>> GetAllPointCornerStatesAsync();
		/// <summary>
		/// Builds the execution options from states and point corners the caller supplies, such as
		/// those from GetAllPointCornerStatesAsync, and the result depends on the delivery and
		/// partial-delivery flags.
		/// </summary>
		Task<IEnumerable<ExecutionPointCorner>> GetPointCornerStatesForExecutionAsync(bool isDeliveryType, bool isPartialDelivery, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> pointCorners);
		/// <summary>
		/// Picks one default from the options built above, given the parent service and whether
		/// several services are involved.
		/// </summary>
		Task<ExecutionPointCorner> GetDefaultPointCornerForExecutionAsync(IEnumerable<ExecutionPointCorner> pointCornerStates, ServiceEntity parentService, bool hasMultipleServices);
		Task<string> GetCitiboxG3CodeAsync(bool isDeliveryType);
		/// <summary>
		/// Unlike the calls around it, this one is synchronous and works only on options the caller
		/// already holds.
		/// </summary>
		ExecutionPointCorner GetCitiboxExecutionPointCorner(IEnumerable<ExecutionPointCorner> availablePointCorners);
	}
}
