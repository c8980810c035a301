/*
 * Extension methods that give a MobileOperation's service amount, shipping cost and reimbursement.
 * Each one calls the matching static method of MobileOperationServiceCompleted only when the
 * operation type is one of the three completion types. Otherwise it returns zero without making
 * that call.
 */
using System;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public static class MobileOperationExtensions
	{
		public static decimal GetServiceAmount(this MobileOperation operation)
		{
			return CheckOperationTypeIsCompletedService(operation)
				? MobileOperationServiceCompleted.GetServiceAmount(operation)
				: Decimal.Zero;
		}

		public static decimal GetServiceShippingCost(this MobileOperation operation)
		{
			return CheckOperationTypeIsCompletedService(operation)
				? MobileOperationServiceCompleted.GetServiceShippingCost(operation)
				: Decimal.Zero;
		}

		public static decimal GetServiceReembursement(this MobileOperation operation)
		{
			return CheckOperationTypeIsCompletedService(operation)
				? MobileOperationServiceCompleted.GetServiceReembursement(operation)
				: Decimal.Zero;
		}

		/// <summary>
		/// Returns true only for CompleteDeliveryService, CompletePickingService and
		/// CompleteCollectionOrder. For example, a DocumentedDelivery operation gives false, so all
		/// three getters return 0 for it.
		/// </summary>
		private static bool CheckOperationTypeIsCompletedService(MobileOperation operation)
		{
			if (operation.OperationType != OperationTypeEnum.CompleteDeliveryService
				&& operation.OperationType != OperationTypeEnum.CompletePickingService
				&& operation.OperationType != OperationTypeEnum.CompleteCollectionOrder)
				return false;

			return true;
		}
	}
}
