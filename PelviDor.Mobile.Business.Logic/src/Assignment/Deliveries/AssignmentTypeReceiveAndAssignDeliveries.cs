/*
 * Defines the assignment kind that receives deliveries and assigns them for distribution.
 * GetOperationType chooses between the documented and non-documented distribution operations, and
 * GetMobileOperationModelAsync turns that choice into an upload operation built from the
 * assignment's pick type, franchise and notes. AddServicesAsync lets the base class add the
 * services, then geolocates only the DeliveryAssignment operations it returns.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using JalvaNex.Libraries.Core.Factory;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
	public class AssignmentTypeReceiveAndAssignDeliveries : AssignmentTypeBaseDelivery
	{
		public override bool MustAskConfirmationOnExitIfEmpty => false;
		public override bool CreateImmeadiateMoOnServiceRefused => true;
		public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ReceiveAndAssignDeliveryForDistribution;

		public override bool HandlesNonDocumentedServices => true;

		public override bool ShowAcceptIconOnSubmit => true;

		public override bool CanDeleteAllAssignments => true;

		public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
		{
			// Only the nonDocumented flag decides the type here. True gives
			// DeliveryDistributionNoFoundInPickup, which GetMobileOperationModelAsync pairs with
			// the no-documented model.
			if (nonDocumented)
			{
				return OperationTypeEnum.DeliveryDistributionNoFoundInPickup;
			}

			return OperationTypeEnum.DeliveryDistribution;
		}

		/// <summary>
		/// Returns null for any operation type other than the two handled here.
		/// </summary>
		protected async override Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
		{
			if (operationType == OperationTypeEnum.DeliveryDistributionNoFoundInPickup)
			{
				// This model names its franchise field Franchise, while the documented model below
				// uses ServiceFranchise. Both take the assignment's franchise.
				var model = new MobileOperationDeliveryDistributionNoDocumentedModel
				{
					PickType = assignment.PickType.GetIntValue(),
					Franchise = assignment.Franchise,
					Notes = assignment.Notes
				};

				// Each operation is passed its own new Guid, so building twice for one assignment
				// gives two distinct identifiers.
				return await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
			}
			if (operationType == OperationTypeEnum.DeliveryDistribution)
			{
				var model = new MobileOperationDeliveryDistributionModel
				{
					PickType = assignment.PickType.GetIntValue(),
					ServiceFranchise = assignment.Franchise,
					Notes = assignment.Notes
				};

				return await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
			}
			return null;
		}

		/// <summary>
		/// Only the DeliveryAssignment operations produced by the base call are geolocated; a null
		/// result skips geolocation and is returned as is.
		/// </summary>
		protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
		{
			var operations = await base.AddServicesAsync(assignments);
			if (operations != null)
			{
				// The filtered pairs are materialized before geolocation. For example, a result
				// holding one DeliveryAssignment pair and one DeliveryDistribution pair passes
				// only the first, while the returned list still holds both.
				await GeolocateServicesAsync(operations.Where(a => a.Key == OperationTypeEnum.DeliveryAssignment).ToList());
			}
			return operations;
		}

		protected override string GetServiceFinalStateOnAdd()
		{
			return "16";
		}

		public override Task<string> GetImageIdAsync(string serviceNumber)
		{
			return Task.FromResult(AssignmentTypeBase.IMAGEID_ASSIGNMENT_RECEIVEANDASSIGNDELIVERIES);
		}
	}
}
