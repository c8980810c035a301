/*
 * Data carrier for an add-franchise-vehicle operation. It extends MobileOperationBaseModel with
 * vehicle, route, provider and record fields and has no behavior of its own.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationAddFranchiseVehicleModel : MobileOperationBaseModel
    {
        /// <summary>
        /// EntryDate is a plain string, so its date format is whatever the caller puts in.
        /// </summary>
        public string EntryDate { get; set; }

        public int VehicleType { get; set; }

        public string PlatformId { get; set; }

        public string Observations { get; set; }

        public bool VehicleBadCondition { get; set; }

        public string LicensePlate { get; set; }

        public bool IncorrectCorporateImage { get; set; }

        public string ProviderCode { get; set; }

        public string RouteId { get; set; }

        public string RouteName { get; set; }

        public string UserName { get; set; }

        public string RecordUid { get; set; }
    }
}
