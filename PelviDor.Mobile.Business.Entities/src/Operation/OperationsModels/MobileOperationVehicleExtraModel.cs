
/*
 * Plain data holder made only of auto-properties. No attribute sets the JSON names, so renaming a
 * property changes its key.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    /// <summary>
    /// Extra route requested for a vehicle, with predicted enter and exit dates as strings.
    /// </summary>
    public class MobileOperationVehicleExtraModel : MobileOperationBaseModel
    {
        public string ExtraRouteId { get; set; }

        public string ExtraRouteRecordUid { get; set; }

        public string ExtraRouteName { get; set; }

        public string ExtraRoutePlatformCode { get; set; }

        /// <summary>
        /// Both predicted dates are plain strings; nothing here parses them, checks their format or
        /// checks that exit follows enter.
        /// </summary>
        public string PredictedEnterDate { get; set; }

        public string PredictedExitDate { get; set; }

        public int ExtraRouteVehicleTypeId { get; set; }

        public int ExtraRouteServiceTypeId { get; set; }

        public string ExtraRouteProviderName { get; set; }

        public string ExtraRouteProviderPhone { get; set; }

        public string ExtraRouteProviderLicensePlate { get; set; }

        public string ExtraRouteProviderCode { get; set; }

        public string ExtraRouteVehicleBrand { get; set; }

        /// <summary>
        /// StopType is an int code and ProviderType a string; neither is tied to an enum here, so
        /// any value is accepted.
        /// </summary>
        public int StopType { get; set; }

        public string ProviderType { get; set; }

        public string RouteReason { get; set; }

        public string DeliveryDate { get; set; }

        public string MerchandiseType { get; set; }
    }
}
