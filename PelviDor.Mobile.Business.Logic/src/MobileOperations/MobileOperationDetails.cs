/*
 * Mutable holder passed to each GetOperationDetailsAsync override. Details and Information are the
 * two text fields the overrides fill, and Entity is the typed model they edit in place.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDetails<T> where T : MobileOperationBaseModel
	{
		public MobileOperationDetails(string details, string information, T entity)
		{
			Details = details;
			Information = information;
			Entity = entity;
		}

		public string Details { get; set; }

		public string Information { get; set; }

		public T Entity { get; set; }
	}
}
