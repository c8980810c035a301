/*
 * Stateless extension helpers that read a ServiceLocalChange's fields against sentinel values to
 * tell which parts changed, select a service's volumes named in an IssueSave, map image-save flags
 * to finish-execution results, and read ServiceTypeAttribute metadata from assignment-type enum
 * members by reflection.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Operation
{
	public static class OperationExtensionMethods
	{
		/// <summary>
		/// Each change check treats a sentinel as "unchanged": string.Empty for text fields, -1 for
		/// counts, and ServiceStateTypeEnum.Unknow for state. A null string counts as changed,
		/// since only empty is compared.
		/// </summary>
		public static bool ServiceMessengerChanged(this ServiceLocalChange change)=> change.NewMessenger != string.Empty;

		public static bool ServiceFranchiseChanged(this ServiceLocalChange change) => change.NewFranchise != string.Empty;

		public static bool ServiceStateChanged(this ServiceLocalChange change) => change.NewState != ServiceStateTypeEnum.Unknow;
		public static bool CheckIssuesAdded(this ServiceLocalChange change) => change.IssueTypeId != string.Empty;
		public static bool CheckDeliveredVolumesChanged(this ServiceLocalChange change) => change.DeliveredVolumes != -1;
		public static bool CheckCompletionTriesChanged(this ServiceLocalChange change) => change.CompletionTries != -1;
		public static bool CheckVolumesChanged(this ServiceLocalChange change) => change.Volumes != string.Empty;

		public static List<Volume> GetVolumes(this IssueSave issueSaveInfo, ServiceEntity service)
		{
			var volumes = new List<Volume>();

			// With no entry for this service number the empty list is returned, and with several
			// entries First uses the first.
			if (issueSaveInfo.Services.Exists(s => s.ServiceNumber == service.Number))
			{
				var volumesIds = issueSaveInfo.Services.First(s => s.ServiceNumber == service.Number).Volumes;
				// Keeps the order of VolumesList; listed numbers with no matching volume are
				// simply dropped.
				volumes = service.VolumesList.Where(v => volumesIds.Contains(v.Number)).ToList();
			}
			return volumes;
		}

		public static bool HasError(this ImageSaveEnum imageSave) => imageSave.Has(ImageSaveEnum.Error) || imageSave.Has(ImageSaveEnum.NotEnoughSpace);

		public static FinishExecutionResultEnum GetSignatureFinishExecutionResult(this ImageSaveEnum imageSave)
		{
			// DiskFull is matched with ==, so only that exact value wins; combined with other
			// flags it falls through to the Has check, and anything else, including a value with
			// neither flag, yields the error result.
			if (imageSave == ImageSaveEnum.DiskFull)
				return FinishExecutionResultEnum.DiskFull;
			else if (imageSave.Has(ImageSaveEnum.NotEnoughSpace))
				return FinishExecutionResultEnum.SignatureSaveWarning;
			return FinishExecutionResultEnum.SignatureSaveError;
		}

		public static FinishExecutionResultEnum GetPhotoFinishExecutionResult(this ImageSaveEnum imageSave)
		{
			// Same mapping as the signature version, with photo results.
			if (imageSave == ImageSaveEnum.DiskFull)
				return FinishExecutionResultEnum.DiskFull;
			else if (imageSave.Has(ImageSaveEnum.NotEnoughSpace))
				return FinishExecutionResultEnum.PhotoSaveWarning;
			return FinishExecutionResultEnum.PhotoSaveError;
		}

		public static FinishExecutionResultEnum GetDocumentFinishExecutionResult(this ImageSaveEnum imageSave)
		{
			// Same mapping again, with document results.
			if (imageSave == ImageSaveEnum.DiskFull)
				return FinishExecutionResultEnum.DiskFull;
			else if (imageSave.Has(ImageSaveEnum.NotEnoughSpace))
				return FinishExecutionResultEnum.DocumentSaveWarning;
			return FinishExecutionResultEnum.DocumentSaveError;
		}

		public static ServiceTypeAttribute[] GetServiceTypeAttributes(this ServiceAssignmentTypeEnum assignmentType) => assignmentType.GetServiceTypeAttributes(typeof(ServiceAssignmentTypeEnum).GetTypeInfo());

		/// <summary>
		/// The field is found by the value's ToString name, so a value that is no declared member
		/// gives a null field and a NullReferenceException; inherited attributes are not searched.
		/// </summary>
		public static ServiceTypeAttribute[] GetServiceTypeAttributes(this ServiceAssignmentTypeEnum assignmentType, System.Reflection.TypeInfo enumTypeInfo) => enumTypeInfo.GetDeclaredField(assignmentType.ToString()).GetCustomAttributes(typeof(ServiceTypeAttribute), false) as ServiceTypeAttribute[];
	}
}
