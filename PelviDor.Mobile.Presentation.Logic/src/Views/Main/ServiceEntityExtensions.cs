/*
 * Builds a list-ready service presentation from a service entity. It resolves a presentation from
 * the IoC container and copies in the multi-selection and document-capture flags, which it awaits
 * from the entity. It then picks a volume count and an address text and passes them, with the
 * display settings, to Initialize.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.Main
{
	using Busines.Entities.Operation;
	using Business.Entities.Operation;
	using Business.Entities.Operation.ServiceLists;
	using Business.Logic.Operation;
	using PelviDor.Mobile.Libraries.Utilities;
	public static class ServiceEntityExtensions
	{
		public static async Task<IServicePresentation> GetServicePresentation(this ServiceEntity service, List<ServiceListFieldsConfigSetting> selectedFields, ServicesOrderEnum servicesOrder, IServiceReturnTypes serviceReturnTypes, bool colorCategoryHandlesNotAssignedAsAssigned = false)
		{
			var result = Mvx.IoCProvider.Resolve<IServicePresentation>();

			result.Parent = service;
			result.AllowsMultipleServicesSelected = await service.AllowsMultipleServices(serviceReturnTypes);
			result.AllowMultipleServiceWithDocumentCapture = await service.AllowMultipleServiceWithDocumentCapture();
			result.HasDocumentCapture = await service.HasDocumentCapture();

			int volumesCount;

			// Under volume handling the count is the number of listed volumes; otherwise the
			// stored NumberOfVolumes is used. For example, three listed volumes give 3 whatever
			// the stored field says.
			if (await service.GetVolumesManagement() == Business.Entities.Operation.VolumesManagementEnum.VolumeHandling)
			{
				volumesCount = service.VolumesList.Count;
			}
			else
			{
				volumesCount = service.NumberOfVolumes;
			}
			// Non-documented services show their state description instead of the street, and the
			// same text fills both address arguments of Initialize.
			var customerAddress = service.IsNonDocumented() ? service.GetNonDocumentedStateDescription() :
										service.CustomerAddressStreet.TrimOrEmpty();

			result.Initialize(service.GetColorCategory(colorCategoryHandlesNotAssignedAsAssigned)
							, service.GetCompletionTriesFormatted()
							, service.Number
							, service.GetImageId()
							, service.Number
							, ""
							, customerAddress
							, service.IsUnread
							, customerAddress
							, service.ServiceType,
							volumesCount,
							selectedFields,
							servicesOrder,
							service.Latitud,
							service.Longitud);

			return result;
		}
	}
}
