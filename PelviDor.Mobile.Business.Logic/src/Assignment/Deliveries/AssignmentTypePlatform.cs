/*
 * Configures platform picking for deliveries. Each scanned assignment becomes a pick-in-platform
 * upload operation, documented or not, and the class decides whether assignments are kept in the
 * local store. LoadAsync reads the ArrivalFromPlatformAllowed profile parameter into a flag.
 * RelatedAssignmentTypes, CanChooseIfLocalPersistenceIsUsed and
 * GetPersistsAssignmentsInLocalStoreAsync all read that flag, so until LoadAsync has run they
 * behave as if it were true. AddServicesAsync narrows incoming assignments to unknown services or
 * new barcodes, persists or purges the stored list, and passes the narrowed set to the base class.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Factory;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
	internal class AssignmentTypePlatform : AssignmentTypeBaseDelivery
	{

		public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.Platform;

		public override IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes
		{
			get
			{
				// Platform is always related. ReceptionDestination joins only while the loaded
				// profile allows arrival from platform, so the list can change after LoadAsync.
				var related = new List<ServiceAssignmentTypeEnum> { ServiceAssignmentTypeEnum.Platform };
				if (_arrivalFromPlatformAllowed)
				{
					related.Add(ServiceAssignmentTypeEnum.ReceptionDestination);
				}
				return related;
			}
		}

		public override bool CreateImmeadiateMoOnServiceRefused => true;

		public override bool CanSelectFranchise => true;

		public override bool CanDeleteAllAssignments => true;

		/// <summary>
		/// The user may choose persistence only when arrival from platform is allowed. This matches
		/// GetPersistsAssignmentsInLocalStoreAsync, which returns false otherwise.
		/// </summary>
		public override bool CanChooseIfLocalPersistenceIsUsed => _arrivalFromPlatformAllowed;
		public override string CanChooseIfLocalPersistenceIsUsedDescription
		{
			get
			{
				return TextSource.GetText("Label_Item_RememberAssigns_Deliveries_SelfAssign");
			}
		}

		public override bool ShowFranchise => true;

		public override bool DeleteOnRelatedAssignmentTypes => true;

		public override bool MustAskConfirmationOnExitIfEmpty => false;

		public override bool ShowAcceptIconOnSubmit => true;


		/// <summary>
		/// Only the nonDocumented flag picks the result and assignmentOperation is ignored: true
		/// gives PickInPlatformNonDocumented, false gives PickInPlatform.
		/// </summary>
		public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
		{
			if (nonDocumented)
			{
				return OperationTypeEnum.PickInPlatformNonDocumented;
			}

			return OperationTypeEnum.PickInPlatform;
		}

		/// <summary>
		/// Starts as true and is overwritten from the profile parameters in LoadAsync.
		/// </summary>
		private bool _arrivalFromPlatformAllowed = true;
		/// <summary>
		/// Both recognised operation types build the same model and differ only in the type passed
		/// to the factory. Notes fall back to an empty string when FranchiseQuestionResponse is
		/// null or empty. Any other type returns null, and every operation gets a fresh Guid.
		/// </summary>
		protected async override Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
		{
			if (operationType == OperationTypeEnum.PickInPlatformNonDocumented)
			{
				var model = new MobileOperationPickInPlatformModel
				{
					PickType = assignment.PickType.GetIntValue(),
					ServiceFranchise = assignment.Franchise,
					Notes = String.IsNullOrEmpty(FranchiseQuestionResponse) ? "" : FranchiseQuestionResponse
				};
				AddVolumeParameter(assignment, model);

				return await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
			}
			if (operationType == OperationTypeEnum.PickInPlatform)
			{
				var model = new MobileOperationPickInPlatformModel
				{
					PickType = assignment.PickType.GetIntValue(),
					ServiceFranchise = assignment.Franchise,
					Notes = String.IsNullOrEmpty(FranchiseQuestionResponse) ? "" : FranchiseQuestionResponse
				};
				AddVolumeParameter(assignment, model);

				return await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
			}
			return null;
		}
		public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
		{
			var profileParameters = await GetProfileParametersAsync();
			// Must run before anything else in the class reads the flag, since related types and
			// persistence depend on it.
			_arrivalFromPlatformAllowed = await profileParameters.GetParamValueAsync(ProfileParameterEnum.ArrivalFromPlatformAllowed);
			Dictionary<string, ServiceAssignment> assignments = new Dictionary<string, ServiceAssignment>();

			var localAssignments = await LoadExistingAssignmentsAsync(true);
			foreach (var assignation in localAssignments)
			{
				// Only entries whose type equals this type exactly are loaded, so stored
				// assignments of related types are skipped.
				if (assignation.AssignmentType == AssignmentType)
				{
					// The first entry per service number is kept and a null barcode list is
					// replaced by an empty one. A later duplicate only overwrites the type and
					// volume fields, so the last duplicate's volumes win while the first one's
					// barcodes remain.
					if (!assignments.ContainsKey(assignation.ServiceNumber))
					{
						assignments.Add(assignation.ServiceNumber, assignation);
						var barcodes = assignation.Barcodes ?? new List<string>();
						assignments[assignation.ServiceNumber].Barcodes = barcodes;
					}
					assignments[assignation.ServiceNumber].AssignmentType = AssignmentType;
					assignments[assignation.ServiceNumber].AssignedVolumes = assignation.AssignedVolumes;
					assignments[assignation.ServiceNumber].TotalVolumes = assignation.TotalVolumes;
				}
			}
			if (loadAssignmentList)
			{
				// When loadAssignmentList is false, only the profile flag is refreshed and the
				// shared assignment list is left untouched.
				await ServiceAssignmentList.Instance.InitializeAsync(assignments);
			}
		}


		protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
		{
			try
			{
				IEnumerable<ServiceAssignment> existingAssignments = await LocalStore.ServiceAssignments.SelectAsync(this.AssignmentType);
				// Builds an empty list of anonymous pairs so that new pairs of the same shape can
				// be added in the loop.
				var newAssignments = Enumerable.Empty<object>().Select(a => new { Assignment = (ServiceAssignment)null, Barcodes = new List<string>() }).ToList();
				foreach (var item in assignments)
				{
					// An assignment counts as existing when the service number matches and the
					// stored type includes the incoming type according to Has.
					var existingAssignment = existingAssignments.FirstOrDefault(e => e.ServiceNumber == item.ServiceNumber && e.AssignmentType.Has(item.AssignmentType));
					if (existingAssignment == null)
					{
						newAssignments.Add(new { Assignment = item, item.Barcodes });
					}
					else
					{
						// Only barcodes not yet stored are forwarded. For example, stored A,B and
						// incoming A,B,C forward just C, and an existing assignment with no new
						// barcodes is dropped.
						List<string> barcodesToAdd = item.Barcodes.Except(existingAssignment.Barcodes ?? new List<string>()).ToList();
						if (barcodesToAdd.Count > 0)
						{
							newAssignments.Add(new { Assignment = item, Barcodes = barcodesToAdd });
						}
					}
				}
				// Persistence runs before the barcode lists on the same item objects are narrowed
				// below, so the upsert receives each incoming assignment with its full barcode
				// list.
				if (await this.GetPersistsAssignmentsInLocalStoreAsync())
				{
					await LocalStore.ServiceAssignments.UpdateOrInsertAsync(assignments, this.AssignmentType);
				}
				else
				{
					// Without persistence, the previously stored assignments of this type are
					// deleted, filtered by the parsed related types.
					await LocalStore.ServiceAssignments.DeleteAsync(existingAssignments, this.GetParsedRelatedAssignmentTypes(false));
				}
				// Replaces each forwarded assignment's barcodes with only the new ones, so the
				// base class processes only what was not handled before.
				newAssignments = newAssignments.SafeForEach(a => { a.Assignment.Barcodes = a.Barcodes; }).ToList();
				return await base.AddServicesAsync(newAssignments.Select(a => a.Assignment));
			}
			catch (Exception ex)
			{
				// Failures are logged and then rethrown unchanged to the caller.
				await LoggingManager.Instance.ErrorAsync(ex);
				throw;
			}
		}
		public async override Task SetLocalStorePersistenceAsync(bool persistInLocalStore)
		{
			// Writes the same config setting that GetPersistsAssignmentsInLocalStoreAsync reads
			// back.
			var config = await GetConfigServiceAsync();
			await config.SetRememberDeliveriesAssignmentsAsync(persistInLocalStore);
		}

		public override Task<string> GetImageIdAsync(string serviceNumber)
		{
			return Task.FromResult(AssignmentTypeBase.IMAGEID_ASSIGNMENT_PLATFORM);
		}

		public override string GetFranchiseDescription(string franchiseId)
		{
			return TextSource.GetText("Label_Item_Assignment_FranchiseTo_Template").SafeFormatTemplate(franchiseId);
		}
		public override string GetFranchisePickDescription(bool anyFranchisePicked, string franchiseId = "")
		{
			// When any franchise was picked, the generic label is used and franchiseId is ignored.
			return anyFranchisePicked ? TextSource.GetText("Label_Item_Assignment_PickDestinationFranchise_Any") : TextSource.GetText("Label_Item_Assignment_PickDestinationFranchise_Picked").SafeFormatTemplate(franchiseId);
		}

		public override async Task<bool> GetPersistsAssignmentsInLocalStoreAsync()
		{
			// Returns false without reading the config when the loaded profile disallows arrival
			// from platform.
			if (_arrivalFromPlatformAllowed)
			{
				var config = await GetConfigServiceAsync();
				return config.GetRememberDeliveriesAssignments();
			}
			return false;
		}

		protected override string GetServiceFinalStateOnAdd()
		{
			return "72";
		}

		public override ServiceEntity GetEmptyService(string serviceNumber, string assignedFranchise)
		{
			ServiceEntity emptyService = base.GetEmptyService(serviceNumber, assignedFranchise);
			// Replaces the messenger ID set by the base empty service with a fixed value.
			emptyService.AssignedMessengerID = "00000";
			return emptyService;
		}

		protected override async Task ChangeServiceFranchiseAsync(ServiceEntity service, ServiceAssignment assignment, string userId)
		{
			// Passes the service's current messenger ID with the assignment's franchise, using the
			// shared AllServices instance.
			await this.ServicesLocalChangesFactory.ChangeServiceFranchiseAsync(service.Number, assignment.Franchise, service.AssignedMessengerID, await AllServices.Instance);
		}

	}
}
