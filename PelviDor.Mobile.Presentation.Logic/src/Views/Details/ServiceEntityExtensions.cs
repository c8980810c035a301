/*
 * Extension methods that turn a ServiceEntity into grouped detail rows for a service details
 * screen. GetDetailsPresentationAsync is the entry point. It always adds the main block. For
 * documented services it also adds source, destination, auxiliary and volume groups. Each block
 * resolves a new IServicePresentation from the IoC container, sets Parent to the service, and
 * gathers a category, image and text. It then calls Initialize with the same positional layout and
 * wraps the result in a DetailGroupItem that has a fixed ID and an order index from 0 to 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
    public static class ServiceEntityExtensions
    {
        /// <summary>
        /// Any service type other than Delivery gets the picking text.
        /// </summary>
        internal static string GetNoSignatureTypesAllowedDescription(this ServiceEntity service, ITextLanguageBinder textSource)
        {
            return service.ServiceType == ServiceTypeEnum.Delivery ? textSource.GetText("ServiceDetailsController_DeliveryTypesCombinationNotAllowed") : textSource.GetText("ServiceDetailsController_PickingTypesCombinationNotAllowed");
        }

        /// <summary>
        /// Uses the same Delivery-or-else choice as the method above, with different text keys.
        /// </summary>
        internal static string GetUnavailableSignatureTypesDescription(this ServiceEntity service, ITextLanguageBinder textSource)
        {
            return service.ServiceType == ServiceTypeEnum.Delivery ? textSource.GetText("ServiceDetailsController_DeliveryTypesCombinationNotAllowed_ManagementNotPossible") : textSource.GetText("ServiceDetailsController_PickingTypesCombinationNotAllowed_ManagementNotPossible");
        }

        /// <summary>
        /// Returns the constant "2" whatever the service is; every volume row uses this category.
        /// </summary>
        public static string GetVolumesDetailCategory(this ServiceEntity service)
        {
            return "2";
        }

        /// <summary>
        /// pickedVolumesIDs decides which volume rows show as picked. isOnline is passed on to the
        /// main category choice and to the detail text getters.
        /// </summary>
        public static async Task<List<GroupItem<IServicePresentation>>> GetDetailsPresentationAsync(this ServiceEntity service, List<int> pickedVolumesIDs, ITextLanguageBinder textSource, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, IServiceReturnTypes returnTypes, bool isOnline = false)
        {
            var presentantion = new List<GroupItem<IServicePresentation>>();
            presentantion.Add(await GetFirstBlockPresentationAsync(service, isOnline, textSource, pointCorners, states, returnTypes));
            // A non-documented service yields a list holding only the main block.
            if (!service.IsNonDocumented())
            {
                presentantion.Add(await GetSecondBlockPresentationAsync(service, isOnline, textSource));
                presentantion.Add(await GetThirdBlockPresentationAsync(service, isOnline, textSource));
                presentantion.Add(await GetFourthBlockPresentationAsync(service, isOnline, textSource));
                var volumesPresentation = await GetVolumesPresentationAsync(service, pickedVolumesIDs, textSource);
                // The volume group is left out when it has no rows. This happens when volume
                // management is not VolumeOnEveryStage or when no volumes are pending.
                if (volumesPresentation.Counter > 0)
                {
                    presentantion.Add(volumesPresentation);
                }
            }
            return presentantion;
        }

        private static async Task<GroupItem<IServicePresentation>> GetFirstBlockPresentationAsync(this ServiceEntity service, bool online, ITextLanguageBinder textSource, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states, IServiceReturnTypes serviceReturnTypes)
        {
            var presentation = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
            presentation.Parent = service;
            // These capability flags are set only on the main block's presentation.
            presentation.AllowsMultipleServicesSelected = await service.AllowsMultipleServices(serviceReturnTypes);
            presentation.AllowMultipleServiceWithDocumentCapture = await service.AllowMultipleServiceWithDocumentCapture();
            presentation.HasDocumentCapture = await service.HasDocumentCapture();

            string volumesInfo = "";
            // The volume count line appears only for documented services; for others it stays "".
            if (!service.IsNonDocumented())
            {
                volumesInfo = String.Format(textSource.GetText("Label_Item_ServiceDetails_Main_Title_Volumes"), service.NumberOfVolumes);
            }

            string category = GetMainDetailCategory(online, service);
            string completionTriesInfo = service.GetCompletionTriesFormatted();
            var imageId = await service.GetDetailMainInfoImageIdAsync();
            var mainInfo = (await service.GetDetailMainInfoAsync(online, pointCorners, states)).RemoveLastNewLine();
            var hasOverdue = service.IsOverdue();
            // The result is the localized label, a space, and the formatted time limit.
            var timelimitText = $"{textSource.GetText("ServiceDetailsController_FistBlock_TimeLimit")} {service.GetTimeLimitFormatted(true)}";

            // Here the service number fills both the third and fifth arguments. The other blocks
            // put a customer name or volume title in the fifth.
            presentation.Initialize(category, completionTriesInfo, service.Number, imageId, service.Number, mainInfo, "", hasOverdue, true, timelimitText, volumesInfo, service.Latitud, service.Longitud);

            // Only the first and second groups start expanded. The third and fourth only make
            // their titles visible.
            var group = new DetailGroupItem("GROUPID_FIRST", textSource.GetText("Label_Item_Group_ServiceDetails_Main"), new List<IServicePresentation> { presentation }, false, 0);
            group.IsExpanded = true;
            group.IsInitiallyExpanded = true;
            group.IsTitleVisible = true;

            return group;
        }

        private static async Task<GroupItem<IServicePresentation>> GetSecondBlockPresentationAsync(this ServiceEntity service, bool online, ITextLanguageBinder textSource)
        {
            var presentation = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
            presentation.Parent = service;

            string category = service.GetSourceDetailCategory();
            string number = service.Number;
            var imageId = await service.GetDetailSourceImageIdAsync();
            string customer = service.GetFormattedDetailSourceCustomerName().TrimOrEmpty();
            var sourceInfo = (await service.GetDetailSourceAsync(online)).RemoveLastNewLine();

            presentation.Initialize(category, "", number, imageId, customer, sourceInfo, service.CustomerPhone.TrimOrEmpty(), false, true, String.Empty, String.Empty, service.Latitud, service.Longitud);

            // For delivery-type services this block is titled Delivery and the third is titled
            // Picking. Otherwise the titles are swapped.
            string groupName = service.IsDeliveryType() ? textSource.GetText("Label_Item_Group_ServiceDetails_Delivery") : textSource.GetText("Label_Item_Group_ServiceDetails_Picking");

            var group = new DetailGroupItem("GROUPID_SECOND", groupName, new List<IServicePresentation> { presentation }, false, 1);
            group.IsExpanded = true;
            group.IsInitiallyExpanded = true;
            group.IsTitleVisible = true;

            return group;
        }

        private static async Task<GroupItem<IServicePresentation>> GetThirdBlockPresentationAsync(this ServiceEntity service, bool online, ITextLanguageBinder textSource)
        {
            var presentation = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
            presentation.Parent = service;

            string category = service.GetDestinationDetailCategory();
            string number = service.Number;
            var imageId = await service.GetDetailDestinationImageIdAsync();
            string customer = service.GetFormattedDetailDestinationCustomerName().TrimOrEmpty();
            var destinationInfo = (await service.GetDetailDestinationAsync(online)).RemoveLastNewLine();

            presentation.Initialize(category, "", number, imageId, customer, destinationInfo, service.Customer2Phone.TrimOrEmpty(), false, true, String.Empty, String.Empty, service.Latitud, service.Longitud);

            string groupName = service.IsDeliveryType() ? textSource.GetText("Label_Item_Group_ServiceDetails_Picking") : textSource.GetText("Label_Item_Group_ServiceDetails_Delivery");

            var group = new DetailGroupItem("GROUPID_THIRD", groupName, new List<IServicePresentation> { presentation }, false, 2);
            group.IsTitleVisible = true;

            return group;
        }

        private static async Task<GroupItem<IServicePresentation>> GetFourthBlockPresentationAsync(this ServiceEntity service, bool online, ITextLanguageBinder textSource)
        {
            var presentation = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
            presentation.Parent = service;

            string category = service.GetOtherDataDetailCategory();
            string number = service.Number;
            var imageId = await service.GetDetailAuxiliaryImageIdAsync();
            // An OP confirmation shows empty text; any other value shows its string form.
            string customer = (service.ConfirmOperation == ServiceConfirmationTypeEnum.OP ? "" : service.ConfirmOperation.GetStringVal());
            var info = (await service.GetDetailAuxiliaryInfoAsync(online)).RemoveLastNewLine();

            presentation.Initialize(category, "", number, imageId, customer, info, String.Empty, false, true, String.Empty, String.Empty, service.Latitud, service.Longitud);

            var group = new DetailGroupItem("GROUPID_FOURTH", textSource.GetText("Label_Item_Group_ServiceDetails_Auxiliary"), new List<IServicePresentation> { presentation }, false, 3);
            group.IsTitleVisible = true;

            return group;
        }

        public static async Task<GroupItem<IServicePresentation>> GetVolumesPresentationAsync(this ServiceEntity service, List<int> pickedVolumes, ITextLanguageBinder textSource)
        {
            var volumesManagement = await service.GetVolumesManagement();
            var volumes = new List<IServicePresentation>();

            // Rows are built only under VolumeOnEveryStage. The states list is fetched once and
            // shared by every row.
            if (volumesManagement == VolumesManagementEnum.VolumeOnEveryStage)
            {
                var volumesList = await MvvmCross.Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStatesList>().GetStatesAsync();
                var pendingVolumes = service.GetPendingVolumes();
                foreach (var volume in pendingVolumes)
                {
                    var presentation = MvvmCross.Mvx.IoCProvider.Resolve<IServicePresentation>();
                    presentation.Parent = service;

                    string category = service.GetVolumesDetailCategory();
                    string id = volume.Number.ToString();
                    // The same membership test sets both the image ID and the ninth Initialize
                    // argument, so the two always agree.
                    string imageId = pickedVolumes.Contains(volume.Number) ? "IMAGEID_VOLUME_PICKED" : "IMAGEID_VOLUME_UNPICKED";
                    // Padded to three digits, so volume 7 becomes "007", while 1234 stays "1234".
                    string title = volume.Number.ToString("000");
                    string body = await service.GetDetailVolumesInfoAsync(volume, volumesList);

                    presentation.Initialize(category, "", id, imageId, title, body, String.Empty, false, pickedVolumes.Contains(volume.Number), String.Empty, String.Empty, service.Latitud, service.Longitud);

                    volumes.Add(presentation);
                }
            }

            // Unlike the other blocks, this one passes true as the fourth constructor argument,
            // and it uses order index 4.
            return new DetailGroupItem("GROUPID_VOLUMES", textSource.GetText("Label_Item_Group_ServiceDetails_Volumes"), volumes, true, 4) { IsTitleVisible = true };
        }

        /// <summary>
        /// service is optional. When service is null and online is false, the result is "0".
        /// </summary>
        internal static string GetMainDetailCategory(bool online, ServiceEntity service = null)
        {
            if (online || (service != null && service.IsNonDocumented()))
            {
                return "13";
            }

            return "0";
        }

        private static string GetOtherDataDetailCategory(this ServiceEntity service)
        {
            return "0";
        }

        private static string RemoveLastNewLine(this string value)
        {
            // Removes one trailing character when the last occurrence of Environment.NewLine
            // starts at the final index. Where NewLine is "\n", "A\nB\n" becomes "A\nB". Null or
            // empty input is returned unchanged.
            if (!string.IsNullOrEmpty(value) && value.LastIndexOf(Environment.NewLine) == value.Length - 1)
            {
                value = value.Remove(value.Length - 1, 1);
            }
            return value;
        }


    }
}
