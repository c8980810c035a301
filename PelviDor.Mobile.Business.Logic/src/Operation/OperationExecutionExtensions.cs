/*
 * Extension helpers that read an OperationExecution's ServicesExecution dictionary to answer
 * questions about it: which services were delivered fully or partially, whether it is a delivery
 * or a picking, what title and caption to show, and whether returns or signer names need handling.
 * The operation kind is taken only from the first entry's Parent. Several helpers build on
 * IsDeliveryType and GetPartialServices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public static class OperationExecutionExtensions
    {
        public static Dictionary<Guid, string> GetOperationIds(this OperationExecution execution)
        {
            // Keys are new GUIDs made on each call, so two calls on the same execution return
            // different keys; the values are the service numbers.
            return execution.ServicesExecution.Values.ToDictionary(k => Guid.NewGuid(), v => v.ServiceNumber);
        }

        public static bool IsPartialDelivery(this OperationExecution execution)
        {
            // Null-safe: a null dictionary or values collection gives false, and any single
            // partial service gives true.
            return execution.ServicesExecution?.Values?.Any(e => e.PartialDelivery) ?? false;
        }


        /// <summary>
        /// Unlike IsPartialDelivery, this and GetPartialServices read ServicesExecution directly,
        /// so it must not be null. The result is the complement of GetPartialServices.
        /// </summary>
        public static List<string> GetCompletedServices(this OperationExecution execution)
        {
            return execution.ServicesExecution.Values
                .Where(e => !e.PartialDelivery)
                .Select(execInfo => execInfo.ServiceNumber)
                .ToList();
        }

        public static Dictionary<string, int> GetPartialServices(this OperationExecution execution)
        {
            // ToDictionary throws if two partial entries share a ServiceNumber.
            return execution.ServicesExecution.Values.Where(e => e.PartialDelivery).ToDictionary(k => k.ServiceNumber,
                v => v.VolumesProcessed);
        }


        public static async Task<string> GetCompletedServicesTitleAsync(this OperationExecution execution, IAsyncLoadableFactory<IAllOperationTypes> allOperationTypesFactory)
        {
            var allOperationTypes = await allOperationTypesFactory.LoadAndGetInstanceAsync();

            // A non-delivery execution falls through to the Picking description, including one
            // with no services.
            if (execution.IsDeliveryType())
            {
                return execution.GetPartialServices().Count > 0
                    ? allOperationTypes.OperationTypes[OperationTypeEnum.DeliveryWithIssue].Description
                    : allOperationTypes.OperationTypes[OperationTypeEnum.DeliveryStandard].Description;
            }

            return allOperationTypes.OperationTypes[OperationTypeEnum.Picking].Description;
        }

        public static string GetServicesImageDescription(this OperationExecution execution, ITextLanguageBinder textSource)
        {
            return GetServicesImageDescription(execution, false, textSource);
        }

        public static string GetServicesImageDescription(this OperationExecution execution, bool showServiceType, ITextLanguageBinder textSource)
        {
            string serviceTypeText = execution.IsDeliveryType() ? textSource.GetText("MainCategory_Deliveries_Title") : textSource.GetText("MainCategory_Pickings_Title");

            // With more than one service the count is shown; otherwise the dictionary key of the
            // only entry is used, so at least one entry is required. Example: three services with
            // 2, 1 and 4 volumes and a non-photo signature give "3 envíos, 7 bultos".
            string servicesText = execution.ServicesExecution.Count > 1
                ? $"{execution.ServicesExecution.Count} {(showServiceType ? serviceTypeText : "envíos")}"
                : execution.ServicesExecution.First().Key;

            // A photo signature always counts as one volume, whatever was processed.
            int volumeCount = execution.SignatureType == SignatureCaptureTypeEnum.Photo
                ? 1
                : execution.ServicesExecution.Values.Sum(s => s.VolumesProcessed);

            return $"{servicesText}, {volumeCount} bultos";
        }

        public static string GetFormattedDate(this DateTime date)
        {
            return $"{date:dd/MM/yyy HH:mm}";
        }

        public static async Task<bool> HasReturnsToPickAsync(this OperationExecution execution, IAsyncLoadableFactory<IServiceReturnTypes> serviceReturnTypesFactory)
        {
            IServiceReturnTypes serviceReturnTypes = await serviceReturnTypesFactory.LoadAndGetInstanceAsync();

            // This is true only for a Delivery-type service whose MustPickReturn value the loaded
            // return types say must be asked.
            return execution.ServicesExecution.Values.Any(s => serviceReturnTypes.MustAskReturn(s.MustPickReturn) && s.ServiceType == ServiceTypeEnum.Delivery);
        }

        public static async Task<bool> MustSetSignerNameManually(this OperationExecution execution)
        {
            // Each parent check is awaited in turn, and the loop stops at the first true. With no
            // services the result is false.
            foreach (var serviceExecution in execution.ServicesExecution.Values)
            {
                if (await serviceExecution.Parent.MustSetSignerNameManually())
                {
                    return true;
                }
            }

            return false;
        }

        public static async Task<bool> MustSetSignerNameManuallyInPhotoSignature(this OperationExecution execution)
        {
            foreach (var serviceExecution in execution.ServicesExecution.Values)
            {
                if (await serviceExecution.Parent.MustSetSignerNameManuallyInPhotoSignature())
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsDeliveryType(this OperationExecution execution)
        {
            if (execution == null || execution.ServicesExecution == null || execution.ServicesExecution.Count == 0)
                return false;

            // Only the first entry is examined. A null or empty execution returns false here and
            // in IsPickingType, so both can be false.
            return execution.ServicesExecution.First().Value.Parent.IsDeliveryType();
        }

        public static bool IsPickingType(this OperationExecution execution)
        {
            if (execution == null || execution.ServicesExecution == null || execution.ServicesExecution.Count == 0)
                return false;

            return execution.ServicesExecution.First().Value.Parent.IsPickingType();
        }

    }
}
