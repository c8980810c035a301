/*
 * Extension methods that read and change the volume state of service detail presentations. Picked
 * volumes live in the "GROUPID_VOLUMES" group, where an item counts as picked when its ImageId is
 * "IMAGEID_VOLUME_PICKED". Toggling flips IsSelected and swaps that image id together, so the two
 * stay in step. Barcodes are turned into volume numbers through ServiceBarcodeLogic before a
 * volume is toggled or recorded. Non-documented services keep their own Volume list and a "n/?"
 * count label instead, and incident permission combines the profile rule with whether any volume
 * is picked.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.UserManagement;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Busines.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
    public static class ServiceDetailsExtensions
    {
        /// <summary>
        /// Returns an empty list when the volumes group is absent. Otherwise it keeps only picked
        /// items whose Category matches the service's volumes detail category and parses each Id as
        /// an integer, so a non-numeric id throws.
        /// </summary>
        public static List<int> GetPickedVolumesIds(this IDetailsPresentation serviceDetails)
        {
            var detailItems = serviceDetails.Presentation.FirstOrDefault(g => g.Id == "GROUPID_VOLUMES");
            if (detailItems == null) return new List<int>();

            return detailItems.ChildrenAsObservable.Where(s => s.Category == serviceDetails.Service.GetVolumesDetailCategory() && s.ImageId == "IMAGEID_VOLUME_PICKED").Select((s) => Convert.ToInt32(s.Id)).ToList();
        }

        /// <summary>
        /// Unlike GetPickedVolumesIds, no category filter is applied here, so a picked item of any
        /// category makes this true.
        /// </summary>
        public static bool HasPickedVolumes(this IDetailsPresentation serviceDetails)
        {
            var detailItems = serviceDetails.Presentation.FirstOrDefault(g => g.Id == "GROUPID_VOLUMES");
            if (detailItems == null) return false;

            return detailItems.ChildrenAsObservable.Any(c => c.ImageId == "IMAGEID_VOLUME_PICKED");
        }

        /// <summary>
        /// Only the first presentation whose service number matches is toggled, and nothing happens
        /// when none matches.
        /// </summary>
        public static async Task ToggleVolumeAsync(this IList<IDetailsPresentation> multipleDetails, string serviceNumber, int volume, ExecutionModeEnum executionMode)
        {
            var serviceDetails = multipleDetails.FirstOrDefault(s => s.Service.Number == serviceNumber);
            if (serviceDetails == null) return;

            await serviceDetails.ToggleVolumeAsync(volume);
        }

        /// <summary>
        /// Acts only when volumes are managed as Collections. The item is matched by category and
        /// numeric id; volume 3, for example, matches the item with Id "3".
        /// </summary>
        public static async Task ToggleVolumeAsync(this IDetailsPresentation serviceDetails, int volume)
        {
            var volumesManagement = await serviceDetails.Service.GetVolumesManagement();
            if (volumesManagement != VolumesManagementEnum.Collections) return;

            var detailItems = serviceDetails.Presentation.FirstOrDefault(g => g.Id == "GROUPID_VOLUMES");
            var detailItem = detailItems.ChildrenAsObservable.FirstOrDefault(s => s.Category == serviceDetails.Service.GetVolumesDetailCategory() && Convert.ToInt32(s.Id) == volume);

            if (detailItem != null)
            {
                detailItem.IsSelected = !detailItem.IsSelected;
                // Picked-state readers above check ImageId, not IsSelected, so the image id must
                // change with the selection.
                detailItem.ImageId = detailItem.IsSelected ? "IMAGEID_VOLUME_PICKED" : "IMAGEID_VOLUME_UNPICKED";
            }
        }

        /// <summary>
        /// An empty barcode, or one from which no volume text can be read, leaves every
        /// presentation unchanged.
        /// </summary>
        internal static async Task ToggleVolumeAsync(this IList<IDetailsPresentation> multipleDetails, string serviceNumber, string barcode, ExecutionModeEnum executionMode)
        {
            if (barcode.IsNullOrEmpty()) return;

            var volume = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
            if (!volume.IsNullOrEmpty()) await multipleDetails.ToggleVolumeAsync(serviceNumber, Convert.ToInt32(volume), executionMode);
        }

        public static List<Volume> GetNonDocumentedVolumes(this IDetailsPresentation serviceDetails)
        {
            // Services that are not non-documented get a new empty list rather than the stored
            // one.
            if (!serviceDetails.IsNonDocumented) return new List<Volume>();

            return serviceDetails.NonDocumentedVolumes;
        }

        internal static void UpdateNonDocumentedVolumes(this IDetailsPresentation servicePresentation, int numberOfVolumes, ITextLanguageBinder textSource)
        {
            // The label is written into the first child of "GROUPID_FIRST", and the update is
            // skipped quietly if the group or child is missing.
            if (!servicePresentation.IsNonDocumented) return;

            var detailItems = servicePresentation.Presentation.FirstOrDefault(s => s.Id == "GROUPID_FIRST");
            if (detailItems != null)
            {
                var detailItem = detailItems.ChildrenAsObservable.FirstOrDefault();
                if (detailItem != null)
                {
                    detailItem.VolumesInfo = GetNonDocumentedVolumesInfo(numberOfVolumes, textSource);
                }
            }
        }

        internal static string GetNonDocumentedVolumesInfo(int numberOfVolumes, ITextLanguageBinder textSource)
        {
            // With 2 volumes, the localized format's placeholder is filled with "2/?", since the
            // total count is not known.
            return string.Format(textSource.GetText("Label_Item_ServiceDetails_Main_Title_Volumes"), $"{numberOfVolumes}/?");
        }

        internal static void AddNonDocumentedVolume(this IDetailsPresentation servicePresentation, ServiceEntity service, string barcode)
        {
            if (!servicePresentation.IsNonDocumented) return;

            // A barcode that yields no volume text records a volume with Number 0. The entry is
            // stamped with the current local time and the service's current franchise and
            // messenger.
            var volumes = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
            var newVolume = new Volume
            {
                Date = DateTimeExtensions.GetCurrentDateTime(DateTime.Now),
                Franchise = service.UpToDateFranchiseID,
                Messenger = service.UpToDateMessengerID,
                Number = Convert.ToInt32(volumes.IsNullOrEmpty() ? "0" : volumes),
                ServiceNumber = service.Number
            };

            servicePresentation.NonDocumentedVolumes.Add(newVolume);
        }

        public static async Task<bool> AllowsIncidentsAsync(this IDetailsPresentation serviceDetails)
        {
            // For Collections management, incidents also require at least one picked volume, so an
            // allowed profile with nothing picked yields false.
            var incidentsAllowed = await ProfileLogic.Instance.AssignIncidentsAllowedAsync(serviceDetails.Service.ServiceType);
            if (await serviceDetails.Service.GetVolumesManagement() == VolumesManagementEnum.Collections)
            {
                incidentsAllowed &= serviceDetails.GetPickedVolumesIds().Count > 0;
            }

            return incidentsAllowed;
        }

        public static int IndexOf(this IList<IDetailsPresentation> multipleDetails, string serviceNumber)
        {
            // The null-conditional lets presentations without a Service be skipped instead of
            // throwing.
            var service = multipleDetails.FirstOrDefault(s => s.Service?.Number == serviceNumber);
            if (serviceNumber == null) return -1;

            return multipleDetails.IndexOf(service);
        }
    }
}
